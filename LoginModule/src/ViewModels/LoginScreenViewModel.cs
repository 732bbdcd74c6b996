/*
 * Drives the login screen: it loads stored credentials and the provisioning server from the
 * configuration service, then turns a login request into a call on the registration helper. The
 * constructor fills the bound properties, may start an automatic or restart-recovery login, and
 * subscribes to aggregator events that toggle the progress and error display. Login validates the
 * inputs, saves them back to configuration, resolves the provisioning server URL, connects, and
 * then hands over to PrepareDataAndEstablishConnection. Static flags shared by every instance
 * (LoginDone, ManualLogout, WatchdogRecover) decide whether a login starts without user action.
 */
#region

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using BogheCore.Events;
using static BogheCore.Model.Configuration;
using BogheCore;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Services.Impl;
using Infrastructure.BaseClasses;
using Infrastructure.Events;
using Infrastructure.Events.Model;
using Infrastructure.Global;
using Infrastructure.Networking;
using Infrastructure.Popups;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Infrastructure.embedded;
using log4net;
using LoginModule.Events;
using LoginModule.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

#endregion

namespace LoginModule.ViewModels
{
	public class LoginScreenViewModel : BaseViewModel, INavigationAware
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(LoginScreenViewModel));

		#region Fields

		/// <summary>
		/// Cancellation source created with the instance; nothing in this class reads or cancels
		/// it.
		/// </summary>
		private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

		private string _username = "";
		private string _password = "";
		private string _userIDMS = "";
		private bool _cellularDataVisibility = true;
		private bool _cellularDataEnabled = true;
		private readonly Win32ServiceManager _serviceManager;
		/// <summary>
		/// Static, so its value is shared by every instance; the constructor skips auto-login and
		/// restart recovery while it is true.
		/// </summary>
		public static bool LoginDone = false;
		private bool _loginEnabled = true;
		private string _errorText = string.Empty;
		private bool _labelForgottenPasswordVisibility = true;

		private Task loginCancellationTask;
		/// <summary>
		/// Created in the constructor with a callback that hides the spinner and re-enables the
		/// button; Login cancels and reruns it on every attempt.
		/// </summary>
		private CancellableTask loginCancellableTask;

		private DelegateCommand<object> _loginDelegateCommand;
		private readonly RegistrationHelper _registrationHelper;
		/// <summary>
		/// Set only by DoAutoLogin, and read by the restart check and passed to
		/// PrepareDataAndEstablishConnection.
		/// </summary>
		private bool AutoLogin;
		/// <summary>
		/// When true, a successful Login publishes ReLoginEvent once and then clears it.
		/// </summary>
		public static bool ManualLogout = false;
		public static bool WatchdogRecover = false;

		/// <summary>
		/// Start and end sizes for the server-field animation: height goes from 0 to 44 and width
		/// from 0 to 315.
		/// </summary>
		private GridLength _startAnimationHeightIDMS = new GridLength( 0.0 );
		private GridLength _endAnimationHeightIDMS = new GridLength( 44.0 );
		private GridLength _startAnimationWidthIDMS = new GridLength( 0.0 );
		private GridLength _endAnimationWidthIDMS = new GridLength( 315.0 );

		private readonly IConfigurationService _configurationService;
		private readonly IEventAggregator _eventAggregator;


		private bool _textBoxUserIDMSVisibility;
		private bool _cellularData;
		private bool _labelDisplayNameVisibility;
		private bool _labelPasswordVisibility;
		private bool _errorVisibility;
		private bool _loadingVisibility;
		private bool _advancedOptionsVisibility;
		private List<ISipService> _sipServiceCollection;

		private double _IDMSsectionOpacity;

		private DelegateCommand _advancedOptionsClicked;

		private DelegateCommand _forgottenPasswordClickCmd;

		#endregion

		#region Properties

		public string Username
		{
			// Reads come back trimmed while the stored value keeps its spaces, so the value saved
			// to configuration has no leading or trailing spaces.
			get { return _username.Trim(); }
			set { SetProperty( ref _username, value ); }
		}

		public string Password
		{
			// The getter is private, so a binding cannot read the password back; the view receives
			// it only through SetPasswordEvent in SendPasswordToView.
			private get { return _password; }
			set { SetProperty( ref _password, value ); }
		}

		public string UserIDMS
		{
			get { return _userIDMS.Trim(); }
			set { SetProperty( ref _userIDMS, value ); }
		}


		public bool TextBoxUserIDMSVisibility
		{
			get { return _textBoxUserIDMSVisibility; }
			set { SetProperty( ref _textBoxUserIDMSVisibility, value ); }
		}

		public bool CellularData
		{
			get { return _cellularData; }
			set { SetProperty( ref _cellularData, value ); }
		}

		public bool CellularDataVisibility
		{
			get { return _cellularDataVisibility; }
			set { SetProperty( ref _cellularDataVisibility, value ); }
		}

		public bool CellularDataEnabled
		{
			get { return _cellularDataEnabled; }
			set { SetProperty( ref _cellularDataEnabled, value ); }
		}


		public bool LabelDisplayNameVisibility
		{
			get { return _labelDisplayNameVisibility; }
			set { SetProperty( ref _labelDisplayNameVisibility, value ); }
		}

		public bool LabelPasswordVisibility
		{
			get { return _labelPasswordVisibility; }
			set { SetProperty( ref _labelPasswordVisibility, value ); }
		}

		public bool ErrorVisibility
		{
			get { return _errorVisibility; }
			set { SetProperty( ref _errorVisibility, value ); }
		}


		public bool LoadingVisibility
		{
			get { return _loadingVisibility; }
			set { SetProperty( ref _loadingVisibility, value ); }
		}

		public bool LoginEnabled
		{
			get { return _loginEnabled; }
			set { SetProperty( ref _loginEnabled, value ); }
		}

		public string ErrorText
		{
			get { return _errorText; }
			set { SetProperty( ref _errorText, value ); }
		}

		public DelegateCommand<object> LoginDelegateCommand
		{
			get { return _loginDelegateCommand; }
			set { _loginDelegateCommand = value; }
		}


		public DelegateCommand ScreenLoadedDelegateCommand { get; set; }

		public bool AdvancedOptionsVisibility
		{
			get { return _advancedOptionsVisibility; }
			set { SetProperty( ref _advancedOptionsVisibility, value ); }
		}

		public bool LabelForgottenPasswordVisibility
		{
			get { return _labelForgottenPasswordVisibility; }
			set { SetProperty( ref _labelForgottenPasswordVisibility, value ); }
		}


		public GridLength StartAnimationHeightIDMS
		{
			get { return _startAnimationHeightIDMS; }
			set { SetProperty( ref _startAnimationHeightIDMS, value ); }
		}

		public GridLength EndAnimationHeightIDMS
		{
			get { return _endAnimationHeightIDMS; }
			set { SetProperty( ref _endAnimationHeightIDMS, value ); }
		}

		public GridLength StartAnimationWidthIDMS
		{
			get { return _startAnimationWidthIDMS; }
			set { SetProperty( ref _startAnimationWidthIDMS, value ); }
		}

		public GridLength EndAnimationWidthIDMS
		{
			get { return _endAnimationWidthIDMS; }
			set { SetProperty( ref _endAnimationWidthIDMS, value ); }
		}

		public double IDMSsectionOpacity
		{
			get { return _IDMSsectionOpacity; }
			set { SetProperty( ref _IDMSsectionOpacity, value ); }
		}

		public DelegateCommand AdvancedOptionsClicked
		{
			// Created on first read and then reused, so bindings always see the same command
			// instance.
			get { return _advancedOptionsClicked ?? (_advancedOptionsClicked = new DelegateCommand( AdvancedOptions )); }
		}

		public DelegateCommand ForgottenPasswordClickCmd
		{
			get { return _forgottenPasswordClickCmd ?? (_forgottenPasswordClickCmd = new DelegateCommand( ForgottenPasswordClick )); }
		}

		#endregion


		#region Constructors

		/// <summary>
		/// Order matters: Username and Password must be loaded before DoAutoLogin, which needs
		/// both, and DoAutoLogin must run before the restart check because it sets AutoLogin.
		/// </summary>
		public LoginScreenViewModel( RegistrationHelper regHelper, IEventAggregator eventAggregator )
		{
			_registrationHelper = regHelper;
			_serviceManager = Win32ServiceManager.SharedManager;
			_eventAggregator = eventAggregator;
			_configurationService = _serviceManager.ConfigurationService;
			_sipServiceCollection = _serviceManager.SipServiceCollection;

			LoginDelegateCommand = new DelegateCommand<object>( Login );
			ScreenLoadedDelegateCommand = new DelegateCommand( ScreenLoaded );

			// Loaded first so LabelPasswordVisibility can be worked out further down.
			Password = _configurationService.Get( ConfFolder.GENERAL, ConfEntry.ACCOUNT_PASSWORD, string.Empty );
			Username = _configurationService.Get( ConfFolder.GENERAL, ConfEntry.DISPLAY_NAME, string.Empty );
			CellularData = _configurationService.Get( ConfFolder.GENERAL, ConfEntry.CELLULAR_DATA, Configuration.DEFAULT_CELLULAR_DATA );

			AdvancedOptionsVisibility = true;

			// if the idmsprovision is defined then dont use the widget
			if ( String.IsNullOrEmpty( Constants.IdmsServerProvision ) )
			{
				UserIDMS = _configurationService.Get( ConfFolder.GENERAL, ConfEntry.IDMS_DISPLAY_NAME, string.Empty );
				if ( _configurationService.Get( ConfFolder.GENERAL, ConfEntry.IDMS_SERVER_SIP_PREFIX, true ) )
				{
					// With the prefix flag set, the value saved by Login had the scheme and
					// provisioning path added, so both are stripped off to show just the host; a
					// full URL typed by the user is stored with the flag false and shown as is.
					UserIDMS = UserIDMS.Replace( "/sa/dms/itphonew/provision", string.Empty ).Replace( "http://", string.Empty ).Replace( "https://", string.Empty );
				}
				if ( string.IsNullOrEmpty( UserIDMS ) )
				{
					TextBoxUserIDMSVisibility = true;
				}
			}
			else
			{
				AdvancedOptionsVisibility = false;
			}

			_configurationService.onConfigurationEvent += configurationService_onConfigurationEvent;

			// The password label shows only when no password is stored.
			LabelPasswordVisibility = Password == string.Empty;

			if ( Global.IsSplashScreenOpen )
			{
				CloseSplashScreen();
			}

			// When the user may not choose, the checkbox is hidden and disabled, and CellularData
			// is forced to the build constant, overriding the stored value.
			if ( !Constants.CellularSelectionPossible )
			{
				CellularDataVisibility = false;
				CellularDataEnabled = false;
				CellularData = Constants.CellularEnabled;
			}

			_configurationService.Set( ConfFolder.GENERAL, ConfEntry.APPLICATION_USER_AGENT, Constants.AppName + " (" + Assembly.GetEntryAssembly().GetName().Version + ")" );

			if ( string.IsNullOrEmpty( Constants.ForgottenPasswordLink ) )
			{
				LabelForgottenPasswordVisibility = false;
			}

			// Any exception passed to this callback is ignored; it always resets the progress
			// state to idle.
			loginCancellableTask = new CancellableTask( e => { ChangeProgressVisibility( false ); } );
			if ( !LoginDone )
			{
				DoAutoLogin();
			}

			// A restart recovers the login only where the auto-login has not already started it.
			if ( RestartManager.IsRestart() && !LoginDone && !AutoLogin && !WatchdogRecover )
			{
				// WatchdogRecover is excluded here because DoAutoLogin already logs in when that
				// flag is set.
				DoRecover();
			}

			// Each construction publishes the logged-out tray state before any login finishes.
			_eventAggregator.GetEvent<UpdateTrayIconPresenceEvent>().Publish( PresenceStatus.LoggedOut );
			_eventAggregator.GetEvent<LoginProgressVisibilityEvent>().Subscribe( ChangeProgressVisibility );
			_eventAggregator.GetEvent<HideLoadingEvent>().Subscribe( HideLoading );
			SubscribeToEvents();
		}


		/// <summary>
		/// LoginEnabled and LoadingVisibility are always set to opposite values, so the button is
		/// disabled exactly while the spinner shows.
		/// </summary>
		private void ChangeProgressVisibility( bool show )
		{
			if ( show )
			{
				LoginEnabled = false;
				LoadingVisibility = true;
			}
			else
			{
				LoginEnabled = true;
				LoadingVisibility = false;
			}
		}

		#endregion

		#region commands

		private void ForgottenPasswordClick()
		{
			try
			{
				string lang = _configurationService.Get( ConfFolder.GENERAL, ConfEntry.DISPLAY_LANGUAGE, "en-US" );

				// The Cyrillic Serbian culture name is reduced to "sr-RS" before it is sent as the
				// l query value.
				if ( lang == "sr-Cyrl-RS" )
				{
					lang = "sr-RS";
				}

				// For one specific application name, the link is built from the server the user
				// entered and not from the configured constant.
				if ( Constants.AppName == "Drarator Phone W10" )
				{
					if ( !string.IsNullOrWhiteSpace( UserIDMS ) )
					{
						// Everything from the first "/sa/" on is dropped, and the scheme is
						// stripped, so a bare host and a full provisioning URL both give the same
						// host before the fixed page path is added.
						string url = "https://" + UserIDMS.Split( new string[] { "/sa/" }, StringSplitOptions.None )[0]
							.Replace( "http://", string.Empty ).Replace( "https://", string.Empty ) + "/sa/wp/mobile/user-forgot-password.xhtml";

						System.Diagnostics.Process.Start( string.Format( "{0}?l={1}", url, lang ) );
					}
					else
					{
						MyMessageBox.Show( Strings.MissingIdmsError, Strings.MissingIdmsErrorLong );
					}
				}
				else
				{
					System.Diagnostics.Process.Start( string.Format( "{0}?l={1}", Constants.ForgottenPasswordLink, lang ) );
				}
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Each click flips the server text box between shown and hidden.
		/// </summary>
		private void AdvancedOptions()
		{
			TextBoxUserIDMSVisibility = !TextBoxUserIDMSVisibility;
		}

		#endregion

		#region Events etc

		private void SubscribeToEvents()
		{
			_eventAggregator.GetEvent<LoginErrorMessageEvent>().Subscribe( ShowErrorMessage );
		}

		/// <summary>
		/// Error messages published by other modules go through the same path as local errors, so
		/// the spinner stops and the button is re-enabled.
		/// </summary>
		private void ShowErrorMessage( string error )
		{
			HideLoading( error );
		}

		private void CloseSplashScreen()
		{
			_eventAggregator.GetEvent<CloseSplashScreenEvent>().Publish();
		}

		protected override void Navigate( string path )
		{
		}

		#endregion

		#region private methods

		/// <summary>
		/// The parameter is the view when called from the command, or null for auto-login and
		/// recovery, in which case the password already in the field is used.
		/// </summary>
		private async void Login( object parameter )
		{
			LoginEnabled = false;
			LoadingVisibility = true;
			ErrorVisibility = false;

			if ( parameter is IHavePassword )
			{
				var passwordContainer = parameter as IHavePassword;
				SecureString pwd = passwordContainer.Password;
				Password = Util.ConvertToUnsecureString( pwd );
			}

			// Saved before validation, so even a failed attempt stores what the user typed.
			SaveEntries();

			if ( string.IsNullOrEmpty( Constants.IdmsServerProvision ) )
			{
				if ( string.IsNullOrEmpty( UserIDMS ) )
				{
					HideLoading( Strings.ErrorMissingCredentials );
					return;
				}

				// A value that already has a scheme is used as the full server URL; a bare host is
				// wrapped with the https scheme and the provisioning path. The prefix flag records
				// which case happened so that the constructor and OnNavigatedTo can show the host
				// again.
				string pattern = @"^(http|https)://";
				if ( Regex.IsMatch( UserIDMS, pattern ) )
				{
					Constants.IdmsServer = UserIDMS;
					_configurationService.Set( ConfFolder.GENERAL, ConfEntry.IDMS_SERVER_SIP_PREFIX, false );
				}
				else
				{
					Constants.IdmsServer = "https://" + UserIDMS + "/sa/dms/itphonew/provision";
					_configurationService.Set( ConfFolder.GENERAL, ConfEntry.IDMS_SERVER_SIP_PREFIX, true );
				}
			}

			if ( string.IsNullOrEmpty( Password ) || string.IsNullOrEmpty( Username ) )
			{
				Log.Error( "Can not login - missing credentials" );
				HideLoading( Strings.ErrorMissingCredentials );
				return;
			}

			// With cellular data turned off, login is refused while a dongle is detected.
			if ( !CellularData && NetworkStatus.IsThereADongle() )
			{
				HideLoading( Strings.ErrorDisconnectDongle );
				return;
			}

			if ( Constants.ConnectToServerAtStart )
			{
				// An empty string from ConnectToIdms clears ErrorVisibility, and any other value
				// shows it, which controls the check below.
				HideLoading( await _registrationHelper.ConnectToIdms( Username, Password ) );
			}
			else
			{
				_registrationHelper.ConnectWithoutIdms();
			}

			// On the ConnectWithoutIdms path ErrorVisibility is still false from the start of the
			// method, so that path always continues.
			if ( !ErrorVisibility )
			{
				try
				{
					// Any earlier run is cancelled before a new one starts with 20000.
					loginCancellableTask.Cancel();
					loginCancellableTask.Run( 20000 );
				}
				catch ( Exception ex )
				{
					Log.Error( ex.StackTrace );
				}

				_registrationHelper.PrepareDataAndEstablishConnection( AutoLogin, LoginDone );

				if ( ManualLogout )
				{
					_eventAggregator.GetEvent<ReLoginEvent>().Publish();
					ManualLogout = false;
				}
			}
		}

		/// <summary>
		/// Any value other than the empty string, including null, is shown as an error and resets
		/// the controls; an empty string only hides the error and leaves the spinner as it is.
		/// </summary>
		private void HideLoading( string error )
		{
			if ( error != string.Empty )
			{
				ErrorText = error;
				ErrorVisibility = true;
				LoadingVisibility = false;
				LoginEnabled = true;
			}
			else
			{
				ErrorVisibility = false;
			}
		}

		private void SendPasswordToView()
		{
			if ( _eventAggregator != null )
			{
				_eventAggregator.GetEvent<SetPasswordEvent>().Publish( Password );
			}
		}

		/// <summary>
		/// Runs when the view has loaded: it sends a screen event with the screen name, then pushes
		/// the stored password into the password box.
		/// </summary>
		private void ScreenLoaded()
		{
			Dictionary<string, string> attributes = new Dictionary<string, string>();
			attributes.Add( "screen_name", "ScreenAuthentication" );

			HockeyApp.SendEvent( HockeyApp.EVENT_SCREEN, attributes );
			SendPasswordToView();
		}

		/// <summary>
		/// Recovery tries a login only when a username and a password are both stored.
		/// </summary>
		private void DoRecover()
		{
			if ( !string.IsNullOrEmpty( Username ) && !string.IsNullOrEmpty( Password ) )
			{
				Login( null );
			}
		}

		private void DoAutoLogin()
		{
			// The password is read again here, even though the constructor already loaded it.
			AutoLogin = _configurationService.Get( ConfFolder.GUI, ConfEntry.AutoLogin, Configuration.DEFAULT_AUTO_LOGIN );
			Password = _configurationService.Get( ConfFolder.GENERAL, ConfEntry.ACCOUNT_PASSWORD, string.Empty );

			// WatchdogRecover triggers a login even when auto-login is turned off in the settings.
			if ( AutoLogin || WatchdogRecover )
			{
				if ( !string.IsNullOrEmpty( Username ) && !string.IsNullOrEmpty( Password ) )
				{
					Login( null );
				}
			}
		}

		private void SaveEntries()
		{
			// The handler is detached during the writes so that a configuration event raised for
			// them is not applied back to these properties.
			_configurationService.onConfigurationEvent -= configurationService_onConfigurationEvent;

			_configurationService.Set( ConfFolder.GENERAL, ConfEntry.DISPLAY_NAME, Username );
			_configurationService.Set( ConfFolder.GENERAL, ConfEntry.ACCOUNT_PASSWORD, Password );
			_configurationService.Set( ConfFolder.GENERAL, ConfEntry.CELLULAR_DATA, CellularData );

			if ( string.IsNullOrEmpty( Constants.IdmsServerProvision ) )
			{
				_configurationService.Set( ConfFolder.GENERAL, ConfEntry.IDMS_DISPLAY_NAME, UserIDMS );
			}

			_configurationService.onConfigurationEvent += configurationService_onConfigurationEvent;
		}

		private void configurationService_onConfigurationEvent( object sender, ConfigurationEventArgs e )
		{
			// Events with a null value are ignored, so a cleared entry leaves the current field
			// contents in place.
			if ( e.Value == null )
			{
				return;
			}

			switch ( e.Folder )
			{
				case ConfFolder.GENERAL:
				{
					switch ( e.Entry )
					{
						case ConfEntry.DISPLAY_NAME:
						{
							Username = e.Value.ToString();
							break;
						}
						case ConfEntry.ACCOUNT_PASSWORD:
						{
							Password = e.Value.ToString();
							break;
						}
						case ConfEntry.CELLULAR_DATA:
						{
							// Only a value whose text is exactly "True", such as a boolean true,
							// turns cellular data on; any other text turns it off.
							CellularData = e.Value.ToString().Equals( "True" );
							break;
						}
					}

					break;
				}
			}
		}

		#endregion

		/// <summary>
		/// Reloads the server field each time the screen is shown, as the constructor does, but
		/// here the text box is also hidden when a server is already stored.
		/// </summary>
		public void OnNavigatedTo( NavigationContext navigationContext )
		{
			if ( string.IsNullOrEmpty( Constants.IdmsServerProvision ) )
			{
				UserIDMS = _configurationService.Get( ConfFolder.GENERAL, ConfEntry.IDMS_DISPLAY_NAME, string.Empty );
				if ( _configurationService.Get( ConfFolder.GENERAL, ConfEntry.IDMS_SERVER_SIP_PREFIX, true ) )
				{
					UserIDMS = UserIDMS.Replace( "/sa/dms/itphonew/provision", string.Empty ).Replace( "http://", string.Empty ).Replace( "https://", string.Empty );
				}
				TextBoxUserIDMSVisibility = string.IsNullOrEmpty( UserIDMS );
			}
			else
			{
				TextBoxUserIDMSVisibility = false;
				AdvancedOptionsVisibility = false;
			}
		}

		/// <summary>
		/// Always true, so navigation reuses this instance and its static flags and fields carry
		/// over.
		/// </summary>
		public bool IsNavigationTarget( NavigationContext navigationContext )
		{
			return true;
		}

		public void OnNavigatedFrom( NavigationContext navigationContext )
		{
		}
	}
}
