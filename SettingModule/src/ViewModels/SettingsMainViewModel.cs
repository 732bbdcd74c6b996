/*
 * Backs the settings main screen with commands for logout, do-not-disturb, the About window, the
 * web portal and external links, plus bindable widths and visibility flags. Service lists come
 * from Win32ServiceManager.SharedManager in the constructor and are read again on every
 * ScreenLoaded. DND state moves both ways. User commands send the checkbox value to the SIP
 * service at Global.SipAccountNumber and copy the result into Global._toDndByServices and the
 * account. DoNotDisturbServiceEvent notifications overwrite the checkbox. Logout releases the VPN
 * tunnel when configured, unregisters SIP services and publishes events for the tray icon and the
 * login screen.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows;
using BogheCore;
using BogheCore.Services;
using static BogheCore.Model.Configuration;
using BogheCore.Generated.parsedPBx;
using BogheCore.Services.Impl;
using Infrastructure.BaseClasses;
using Infrastructure.Events;
using Prism.Regions;
using Prism.Events;
using Prism.Commands;
using Infrastructure.Global;
using Infrastructure.Support;
using log4net;
using Infrastructure.Popups;
using Infrastructure.Services.Impl;
using System.Linq;
using SettingModule.Views;
using LoginModule.ViewModels;
using Infrastructure.embedded;

namespace SettingModule.ViewModels
{
    public class SettingsMainViewModel : BaseViewModel
    {
        private IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;
        private List<ISipService> _sipServiceCollection;

        private readonly ILog Log = LogManager.GetLogger(typeof(SettingsMainViewModel));
        private IConfigurationService _configurationService;
        private List<IAccount> _accountServiceCollection;

        #region Commands
        private DelegateCommand _logoutCommand;
        /// <summary>
        /// Each command is created on its first read and the same instance is returned afterwards.
        /// </summary>
        public DelegateCommand LogoutCommand => _logoutCommand ?? (_logoutCommand = new DelegateCommand(Logout));

        private DelegateCommand _checkDNDCommand;
        public DelegateCommand CheckDNDCommand => _checkDNDCommand ?? (_checkDNDCommand = new DelegateCommand(CheckDND));

        private DelegateCommand _checkDNDChangedCommand;
        public DelegateCommand CheckDNDChangedCommand => _checkDNDChangedCommand ?? (_checkDNDChangedCommand = new DelegateCommand(TurnOnOffDnd));

        private DelegateCommand _openAboutCommand;
        public DelegateCommand OpenAboutCommand => _openAboutCommand ?? (_openAboutCommand = new DelegateCommand(OpenAbout));

        private DelegateCommand _openWebPortalCommand;
        public DelegateCommand OpenWebPortalCommand => _openWebPortalCommand ?? (_openWebPortalCommand = new DelegateCommand(OpenWebPortal));

        private DelegateCommand _screenLoadedCommand;
        public DelegateCommand ScreenLoadedCommand => _screenLoadedCommand ?? (_screenLoadedCommand = new DelegateCommand(ScreenLoaded));

        private DelegateCommand<string> _openLinkCommand;
        public DelegateCommand<string> OpenLinkCommand => _openLinkCommand ?? (_openLinkCommand = new DelegateCommand<string>(OpenLink));
        #endregion

        /// <summary>
        /// GridLength(double) makes a pixel-unit length, so the start width is 50 pixels and the
        /// end width is 350.
        /// </summary>
        private GridLength _startAnimationWidth = new GridLength(50);
        public GridLength StartAnimationWidth
        {
            get => _startAnimationWidth;
            set => SetProperty(ref _startAnimationWidth, value);
        }

        private GridLength _endAnimationWidth = new GridLength(350);
        public GridLength EndAnimationWidth
        {
            get => _endAnimationWidth;
            set => SetProperty(ref _endAnimationWidth, value);
        }

        /// <summary>
        /// Set in ScreenLoaded to true only when Constants.wacUrl is non-empty.
        /// </summary>
        private bool _wacVisibility;
        public bool WacVisibility
        {
            get => _wacVisibility;
            set => SetProperty(ref _wacVisibility, value);
        }

        // DND
        private bool _DNDCheckBoxIsChecked;
        /// <summary>
        /// Changed by CheckDND, by the rollback in TurnOnOffDnd and by server notifications in
        /// ParseDoNotDisturbServiceNotify.
        /// </summary>
        public bool DNDCheckBoxIsChecked
        {
            get => _DNDCheckBoxIsChecked;
            set => SetProperty(ref _DNDCheckBoxIsChecked, value);
        }
        private bool _DNDCheckBoxVisibility;
        /// <summary>
        /// True only when presence is disabled on the current SIP account, as computed in
        /// ScreenLoaded.
        /// </summary>
        public bool DNDCheckBoxVisibility
        {
            get => _DNDCheckBoxVisibility;
            set => SetProperty(ref _DNDCheckBoxVisibility, value);
        }

        public SettingsMainViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;

            // The subscription is made at construction, so server DND notifications update the
            // checkbox even before the screen has loaded.
            _eventAggregator.GetEvent<DoNotDisturbServiceEvent>().Subscribe(ParseDoNotDisturbServiceNotify);
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
        }

        private void ScreenLoaded()
        {
            // Publishes the value 5 to SelectedMenu subscribers each time the screen loads.
            _eventAggregator.GetEvent<SelectedMenu>().Publish(5);
            DNDCheckBoxVisibility = !Win32ServiceManager.SharedManager.AccountServiceCollection[Global.SipAccountNumber].PresenceEnabled;

            WacVisibility = !string.IsNullOrEmpty(Constants.wacUrl);

            // Later commands then use the collections the manager holds at load time rather than
            // those captured in the constructor.
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
        }

        private void OpenAbout()
        {
            try
            {
                // Any exception from creating the window is logged and not rethrown.
                WindowAbout aboutDialog = new WindowAbout();
            }
            catch (Exception err)
            {
                Log.Error(err);
            }
        }

        private void OpenLink(string option)
        {
            string toOpen = string.Empty;
            // option must be numeric text, because int.Parse runs outside the try block. Only "0"
            // selects the WAC URL; any other number leaves toOpen empty and the method returns.
            if (int.Parse(option) == 0)
            {
                toOpen = Constants.wacUrl;
            }

            if (string.IsNullOrEmpty(toOpen))
            {
                return;
            }
            try
            {
                // Any failure to start the link is caught and ignored.
                Process.Start(toOpen);
            }
            catch (Exception)
            {
                // nothing here
            }
        }

        /// <summary>
        /// Opens the web portal in an external browser
        /// </summary>
        private void OpenWebPortal()
        {
            // Web portal credentials are read from the ACCOUNT folder, with empty strings as
            // defaults. They are exchanged for a temporary token, and a null token leads to the
            // warning box.
            string username = _configurationService.Get(ConfFolder.ACCOUNT, ConfEntry.wpUsername, string.Empty);
            string password = _configurationService.Get(ConfFolder.ACCOUNT, ConfEntry.wpPassword, string.Empty);
            string temporaryAuthToken = WPClient.ObtainWPToken(username, password);
            if (temporaryAuthToken != null) //if a token is returned
            {
                WPClient.openWPLink(temporaryAuthToken);
            }
            else
            {
                MyMessageBox.Show(Strings.MessageBox_Confirmation, Strings.ErrorServiceCannotBePerformed, MessageBoxButton.OK, MyMessageBox.MessageBoxImage.Warning);
            }
        }

        // DND
        private void CheckDND()
        {
            // The value is flipped before applying it, so TurnOnOffDnd sends the new state.
            // CheckDNDChangedCommand calls TurnOnOffDnd directly, without flipping.
            DNDCheckBoxIsChecked = !DNDCheckBoxIsChecked;

            TurnOnOffDnd();
        }

        /// <summary>
        /// Activates or deactivates DND
        /// </summary>
        private void TurnOnOffDnd()
        {
            var additionalData = new Dictionary<string, string>();
            // Convert.ToString(bool) gives "True" or "False" for the analytics event.
            additionalData.Add("status", Convert.ToString(DNDCheckBoxIsChecked));
            HockeyApp.SendEvent(HockeyApp.EVENT_SET_DND, additionalData);

            // If the server refuses the change, the checkbox goes back to the state the server
            // still has, and that state is then stored below.
            if (!_sipServiceCollection[Global.SipAccountNumber].SubscibeToDnd(DNDCheckBoxIsChecked, Global.SipAccountNumber))
            {
                MyMessageBox.Show(Strings.MessageBox_Confirmation, Strings.ErrorDND, MessageBoxButton.OK);
                DNDCheckBoxIsChecked = !DNDCheckBoxIsChecked;
            }

            // These writes come after any rollback, so the global flag and the account always
            // match the final checkbox value.
            Global._toDndByServices = DNDCheckBoxIsChecked;

            _accountServiceCollection[Global.SipAccountNumber].IsDoNotDisturbEnabled = DNDCheckBoxIsChecked;
        }

        /// <summary>
        /// Starts the process for logout
        /// </summary>
        private void Logout()
        {
            // The tunnel is released only when the VPN tunnelEnabled setting is true, falling back
            // to DEFAULT_VPN_TUNNEL_ENABLED if it is absent.
            if (_configurationService.Get<bool>(ConfFolder.VPN, ConfEntry.tunnelEnabled, BogheCore.Model.Configuration.DEFAULT_VPN_TUNNEL_ENABLED))
            {
                Infrastructure.Support.Openvpn.OpenVpnManager.Instance.ReleaseTunnel();
            }
            foreach (ISipService sipService in _sipServiceCollection)
            {
                // Only services that are both registered and active are unregistered; the others
                // are left alone.
                if (sipService.IsRegistered && sipService.IsActive)
                {
                    sipService.UnRegister();
                }
            }
            // The manual-logout flag is set before the events go out, so login screen handlers can
            // already see it.
            LoginScreenViewModel.ManualLogout = true;
            _eventAggregator.GetEvent<UpdateTrayIconPresenceEvent>().Publish(PresenceStatus.LoggedOut);
            // Publishing an empty string sends the login screen an empty error message.
            _eventAggregator.GetEvent<LoginErrorMessageEvent>().Publish("");
        }

        /// <summary>
        /// Notifies of any change in the DND server state
        /// </summary>
        /// <param name="subDnd">object containing the DND state</param>
        private void ParseDoNotDisturbServiceNotify(DoNotDisturbEvent subDnd)
        {
            // The check ignores case and looks for a substring, so "True" and "TRUE" both give
            // true, and any text without "true" gives false. A null doNotDisturbOn throws.
            DNDCheckBoxIsChecked = subDnd.doNotDisturbOn.ToLower().Contains("true");
        }

        protected override void Navigate(string path)
        {
            // Navigation to the "SettingsContent" region is skipped when the region manager is
            // null. The open/close event with value 1 is published in either case.
            _regionManager?.RequestNavigate("SettingsContent", path);
            _eventAggregator.GetEvent<SettingsDetailsOpenCloseEvent>().Publish(1);
        }
    }
}
