/*
 * Backs a settings screen for call forwarding (unconditional, busy and no reply) and for choosing
 * a remote call control terminal for the current SIP account. The constructor takes services from
 * the shared manager and subscribes to forwarding notifications. ScreenLoaded refreshes those
 * services and fills the bound properties from the account object and from configuration. The
 * three toggle commands send a subscription request to the SIP service right away, while SaveClick
 * only writes numbers, delay and terminal to configuration sections named "ACCOUNT" plus a
 * one-based number, then refreshes the accounts. Incoming forwarding notifications overwrite the
 * same bound properties that the user edits.
 */
namespace SettingModule.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using BogheCore.Generated.callcontrol;
    using BogheCore.Generated.parsedPBx;
    using BogheCore.Model;
    using static BogheCore.Model.Configuration;
    using BogheCore.Services;
    using BogheCore.Services.Impl;
    using ContactsModule.Model;
    using Infrastructure;
    using Infrastructure.BaseClasses;
    using Infrastructure.embedded;
    using Infrastructure.Events;
    using Infrastructure.Global;
    using Infrastructure.Popups;
    using Infrastructure.Services.Impl;
    using Infrastructure.Support;
    using Infrastructure.Views;
    using log4net;
    using Model;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Interactivity.InteractionRequest;
    using Prism.Mvvm;

    /// <summary>
    /// Screen state lives in bindable properties that raise change notifications through
    /// SetProperty; every command is created lazily on first read of its property and then reused.
    /// </summary>
    public class ServicesOptionsViewModel : BaseViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ServicesOptionsViewModel));
        /// <summary>
        /// Static, so one flag is shared by every instance. Each new instance resets it to false,
        /// and opening the terminal drop-down sets it to true.
        /// </summary>
        public static bool hasBeenChanged = false;

        private IConfigurationService _configurationService;
        /// <summary>
        /// Indexed by the zero-based account number (Global.SipAccountNumber). ScreenLoaded
        /// re-reads it from the shared manager on every load.
        /// </summary>
        private List<IAccount> _accountServiceCollection;
        /// <summary>
        /// Indexed the same way as the account list. The toggle handlers index it with
        /// _sipEvents.SipAccountNumber, and UpdateRccSubscription indexes it with
        /// Global.SipAccountNumber.
        /// </summary>
        private List<ISipService> _sipServiceCollection;

        /// <summary>
        /// Rebuilt from scratch on each ConstructComboBox call and used directly as the combo box
        /// items source, so its first entry is always the "-" placeholder.
        /// </summary>
        private List<ControlTerminal> _controlTerminals;

        private SipEvents _sipEvents;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// One timer serves all three forwarding error popups; a single tick hides all of them at
        /// once.
        /// </summary>
        private DispatcherTimer errorPopupTimer;

        private DelegateCommand _screenLoadedCommand;
        public DelegateCommand ScreenLoadedCommand
        {
            // Created on first access and cached, so the view always binds to the same command
            // instance.
            get { return _screenLoadedCommand ?? (_screenLoadedCommand = new DelegateCommand(ScreenLoaded)); }
        }

        private DelegateCommand _forwardUnconditionalClickCommand;
        public DelegateCommand ForwardUnconditionalClickCommand
        {
            get { return _forwardUnconditionalClickCommand ?? (_forwardUnconditionalClickCommand = new DelegateCommand(ForwardUnconditionalClick)); }
        }

        private DelegateCommand _forwardBusyClickCommand;
        public DelegateCommand ForwardBusyClickCommand
        {
            get { return _forwardBusyClickCommand ?? (_forwardBusyClickCommand = new DelegateCommand(ForwardBusyClick)); }
        }
        private DelegateCommand _forwardNoReplyClickCommand;
        public DelegateCommand ForwardNoReplyClickCommand
        {
            get { return _forwardNoReplyClickCommand ?? (_forwardNoReplyClickCommand = new DelegateCommand(ForwardNoReplyClick)); }
        }
        private DelegateCommand _comboBoxDropdownOpenedCommand;
        public DelegateCommand ComboBoxDropdownOpenedCommand
        {
            get { return _comboBoxDropdownOpenedCommand ?? (_comboBoxDropdownOpenedCommand = new DelegateCommand(ComboBoxDropdownOpened)); }
        }

        private DelegateCommand _saveClickCommand;
        public DelegateCommand SaveClickCommand
        {
            get { return _saveClickCommand ?? (_saveClickCommand = new DelegateCommand(SaveClick)); }
        }

        private DelegateCommand _callForwardUnconditionalClickCommand;
        public DelegateCommand CallForwardUnconditionalClickCommand
        {
            get { return _callForwardUnconditionalClickCommand ?? (_callForwardUnconditionalClickCommand = new DelegateCommand(CallForwardingUnconditionalClick)); }
        }

        private DelegateCommand callForwardBusyClickCommand;
        public DelegateCommand CallForwardBusyClickCommand
        {
            get { return callForwardBusyClickCommand ?? (callForwardBusyClickCommand = new DelegateCommand(CallForwardingBusyClick)); }
        }

        private DelegateCommand _callForwardNoReplyClickCommand;
        public DelegateCommand CallForwardNoReplyClickCommand
        {
            get { return _callForwardNoReplyClickCommand ?? (_callForwardNoReplyClickCommand = new DelegateCommand(CallForwardingNoReplyClick)); }
        }


        #region properties
        private bool _gridPbxIsEnabled;
        /// <summary>
        /// Set from the account's PbxEnabled flag on each load and never written anywhere else in
        /// this class.
        /// </summary>
        public bool GridPbxIsEnabled
        {
            get { return _gridPbxIsEnabled; }
            set { SetProperty(ref _gridPbxIsEnabled, value); }
        }

        private SolidColorBrush _CFUStatusForeground;
        public SolidColorBrush CFUStatusForeground
        {
            get { return _CFUStatusForeground; }
            set { SetProperty(ref _CFUStatusForeground, value); }
        }

        private SolidColorBrush _CFBStatusForeground;
        public SolidColorBrush CFBStatusForeground
        {
            get { return _CFBStatusForeground; }
            set { SetProperty(ref _CFBStatusForeground, value); }
        }

        private SolidColorBrush _CFNRStatusForeground;
        public SolidColorBrush CFNRStatusForeground
        {
            get { return _CFNRStatusForeground; }
            set { SetProperty(ref _CFNRStatusForeground, value); }
        }

        private IEnumerable _comboBoxRemoteCallControlItemsSource;
        /// <summary>
        /// Holds _controlTerminals after ConstructComboBox; it is the placeholder entry followed by
        /// one entry per RCC terminal of the current account.
        /// </summary>
        public IEnumerable ComboBoxRemoteCallControlItemsSource
        {
            get { return _comboBoxRemoteCallControlItemsSource; }
            set { SetProperty(ref _comboBoxRemoteCallControlItemsSource, value); }
        }

        private object _comboBoxRemoteCallControlSelectedItem;
        /// <summary>
        /// Typed as object for binding. SaveClick casts it back to ControlTerminal and stores that
        /// terminal's Server value.
        /// </summary>
        public object ComboBoxRemoteCallControlSelectedItem
        {
            get { return _comboBoxRemoteCallControlSelectedItem; }
            set { SetProperty(ref _comboBoxRemoteCallControlSelectedItem, value); }
        }

        private Visibility _checkBoxForwardUnconditionalAllVisibility;
        /// <summary>
        /// Visibility's default value is Visible, so these "apply to all accounts" boxes stay shown
        /// unless ConstructComboBox finds exactly one active SIP service.
        /// </summary>
        public Visibility CheckBoxForwardUnconditionalAllVisibility
        {
            get { return _checkBoxForwardUnconditionalAllVisibility; }
            set { SetProperty(ref _checkBoxForwardUnconditionalAllVisibility, value); }
        }
        private Visibility _checkBoxForwardBusyAllVisibility;
        public Visibility CheckBoxForwardBusyAllVisibility
        {
            get { return _checkBoxForwardBusyAllVisibility; }
            set { SetProperty(ref _checkBoxForwardBusyAllVisibility, value); }
        }
        private Visibility _checkBoxForwardNoReplyAllVisibility;
        public Visibility CheckBoxForwardNoReplyAllVisibility
        {
            get { return _checkBoxForwardNoReplyAllVisibility; }
            set { SetProperty(ref _checkBoxForwardNoReplyAllVisibility, value); }
        }

        private string _textBoxForwardUnconditionalNumberText;
        public string TextBoxForwardUnconditionalNumberText
        {
            get { return _textBoxForwardUnconditionalNumberText; }
            set { SetProperty(ref _textBoxForwardUnconditionalNumberText, value); }
        }

        private string _textBoxForwardBusyNumberText;
        public string TextBoxForwardBusyNumberText
        {
            get { return _textBoxForwardBusyNumberText; }
            set { SetProperty(ref _textBoxForwardBusyNumberText, value); }
        }

        private string _textBoxForwardNoReplyNumberText;
        public string TextBoxForwardNoReplyNumberText
        {
            get { return _textBoxForwardNoReplyNumberText; }
            set { SetProperty(ref _textBoxForwardNoReplyNumberText, value); }
        }

        private bool _checkBoxForwardUnconditionalAllIsChecked;
        /// <summary>
        /// When true at save time, SaveClick writes the unconditional number to every account
        /// section instead of only the current one. SetAllNumbers clears it on each load.
        /// </summary>
        public bool CheckBoxForwardUnconditionalAllIsChecked
        {
            get { return _checkBoxForwardUnconditionalAllIsChecked; }
            set { SetProperty(ref _checkBoxForwardUnconditionalAllIsChecked, value); }
        }

        private bool _checkBoxForwardNoReplyAllIsChecked;
        public bool CheckBoxForwardNoReplyAllIsChecked
        {
            get { return _checkBoxForwardNoReplyAllIsChecked; }
            set { SetProperty(ref _checkBoxForwardNoReplyAllIsChecked, value); }
        }

        private bool _checkBoxForwardBusyAllIsChecked;
        public bool CheckBoxForwardBusyAllIsChecked
        {
            get { return _checkBoxForwardBusyAllIsChecked; }
            set { SetProperty(ref _checkBoxForwardBusyAllIsChecked, value); }
        }

        private string _comboBoxForwardNoReplyDelayText;
        /// <summary>
        /// Kept as text for the combo box. SaveClick parses it with int.Parse, the no-reply toggle
        /// passes it on as text, and notifications fill it with a ring count.
        /// </summary>
        public string ComboBoxForwardNoReplyDelayText
        {
            get { return _comboBoxForwardNoReplyDelayText; }
            set { SetProperty(ref _comboBoxForwardNoReplyDelayText, value); }
        }

        private bool _forwardUnconditionalIsChecked;
        /// <summary>
        /// Represents the requested state of the unconditional toggle. It is loaded from the
        /// account, forced to false when the number is empty or the subscription call fails, and
        /// overwritten by notifications.
        /// </summary>
        public bool ForwardUnconditionalIsChecked
        {
            get { return _forwardUnconditionalIsChecked; }
            set { SetProperty(ref _forwardUnconditionalIsChecked, value); }
        }

        private bool _forwardBusyIsChecked;
        public bool ForwardBusyIsChecked
        {
            get { return _forwardBusyIsChecked; }
            set { SetProperty(ref _forwardBusyIsChecked, value); }
        }

        private bool _forwardNoReplyIsChecked;
        public bool ForwardNoReplyIsChecked
        {
            get { return _forwardNoReplyIsChecked; }
            set { SetProperty(ref _forwardNoReplyIsChecked, value); }
        }


        /// <summary>
        /// Display or not popup informing about error.
        /// </summary>
        private Visibility _errorForwardUnconditionalVisibility = Visibility.Collapsed;
        /// <summary>
        /// Made visible by CallForwardingUnconditionalClick when the number box is empty;
        /// errorPopupTimer_Tick collapses it after 20 seconds.
        /// </summary>
        public Visibility ErrorForwardUnconditionalVisibility
        {
            get { return _errorForwardUnconditionalVisibility; }
            set { SetProperty(ref _errorForwardUnconditionalVisibility, value); }
        }

        /// <summary>
        /// Display or not popup informing about error.
        /// </summary>
        private Visibility _errorForwardBusyVisibility = Visibility.Collapsed;
        public Visibility ErrorForwardBusyVisibility
        {
            get { return _errorForwardBusyVisibility; }
            set { SetProperty(ref _errorForwardBusyVisibility, value); }
        }

        /// <summary>
        /// Display or not popup informing about error.
        /// </summary>
        private Visibility _errorForwardNoReplyVisibility = Visibility.Collapsed;
        public Visibility ErrorForwardNoReplyVisibility
        {
            get { return _errorForwardNoReplyVisibility; }
            set { SetProperty(ref _errorForwardNoReplyVisibility, value); }
        }

        /// <summary>
        /// Display or not popup informing about Saved changes.
        /// </summary>
        private Visibility _savedTextVisibility = Visibility.Collapsed;
        /// <summary>
        /// Shown by SaveClick and collapsed by the 30-second timer that each save creates.
        /// </summary>
        public Visibility SavedTextVisibility
        {
            get { return _savedTextVisibility; }
            set { SetProperty(ref _savedTextVisibility, value); }
        }
        #endregion

        public ServicesOptionsViewModel(SipEvents sipEvents, IEventAggregator eventAggregator)
        {
            // Resets the shared flag so a freshly built screen starts out unchanged.
            hasBeenChanged = false;

            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
            _sipEvents = sipEvents;
            _eventAggregator = eventAggregator;
            // With this Prism overload, ParseCallForwardingNotify runs on the thread that
            // publishes the event.
            _eventAggregator.GetEvent<CallForwardingServiceEvent>().Subscribe(ParseCallForwardingNotify);

            /// Set timer for button error visibility
            errorPopupTimer = new DispatcherTimer();
            // Twenty seconds. The timer is configured here but only started by the three toggle
            // handlers when their number is empty.
            errorPopupTimer.Interval = new TimeSpan(0, 0, 20);
            errorPopupTimer.Tick += errorPopupTimer_Tick;

            Log.Debug("ScreenOptions: Initialized");
        }


        /// <summary>
        /// Order matters only in that each step reads the current account at
        /// Global.SipAccountNumber, which must be a valid index into both collections.
        /// </summary>
        private void SetAccountOptions()
        {
            ConstructComboBox();
            SetAllNumbers();
            SetServicesStatuses();

            /// Only PBX services are enabled to setup here.
            GridPbxIsEnabled = _accountServiceCollection[Global.SipAccountNumber].PbxEnabled;
        }

        /// <summary>
        /// OPTIONS - Set Service Statuses
        /// </summary>
        private void SetServicesStatuses()
        {
            /// Forwarding
            ForwardUnconditionalIsChecked = _accountServiceCollection[Global.SipAccountNumber].IsPbxUnconditionalEnabled;
            // Toggle states come from the account object, not from configuration, so they reflect
            // what the account last recorded.
            ForwardBusyIsChecked = _accountServiceCollection[Global.SipAccountNumber].IsPbxBusyEnabled;
            ForwardNoReplyIsChecked = _accountServiceCollection[Global.SipAccountNumber].IsPbxNoReplyEnabled;

        }

        /// <summary>
        /// Builds the terminal list, hides the "all accounts" boxes for a single active service and
        /// preselects the stored terminal.
        /// </summary>
        private void ConstructComboBox()
        {
            _controlTerminals = new List<ControlTerminal>();
            // The placeholder has an empty server, so choosing it makes SaveClick store an empty
            // string and lets a later load reselect it.
            _controlTerminals.Add(new ControlTerminal("", "-", ""));
            foreach (Terminal terminal in _accountServiceCollection[Global.SipAccountNumber].RccTerminals)
            {
                _controlTerminals.Add(new ControlTerminal(terminal.Id, terminal.Label, terminal.Dn));
            }
            ComboBoxRemoteCallControlItemsSource = _controlTerminals;
            // Configuration sections are one-based: account index 0 maps to "ACCOUNT1" and index 2
            // to "ACCOUNT3".
            string accountName = "ACCOUNT" + (Global.SipAccountNumber + 1);
            // The (string)null default fixes the generic type to string; when nothing is stored,
            // the value is null.
            string configRccSelectedServer = _configurationService.Get(accountName, ConfEntry.CallControlTerminal, (string)null);
            // Only an exact count of one hides the boxes. With two or more active services they
            // keep their Visible default.
            if (Global.NumOfActiveSipServices == 1)
            {
                CheckBoxForwardBusyAllVisibility = Visibility.Collapsed;
                CheckBoxForwardNoReplyAllVisibility = Visibility.Collapsed;
                CheckBoxForwardUnconditionalAllVisibility = Visibility.Collapsed;
            }
            // Find returns the first terminal whose Server equals the stored value, or null. With
            // a null stored value nothing matches and no item is selected; with "" the placeholder
            // is selected.
            ComboBoxRemoteCallControlSelectedItem = _controlTerminals.Find((ControlTerminal x) => x.Server.Equals(configRccSelectedServer));
        }

        /// <summary>
        /// Loads the three numbers, defaulting to empty, and the no-reply delay, and unticks every
        /// "all accounts" box so a previous choice never carries into a new visit.
        /// </summary>
        private void SetAllNumbers()
        {
            string AccountName = "ACCOUNT" + (Global.SipAccountNumber + 1);
            int timeDelay;

            TextBoxForwardUnconditionalNumberText = _configurationService.Get<string>(AccountName, ConfEntry.ForwardUnconditionalNumber, string.Empty);
            CheckBoxForwardUnconditionalAllIsChecked = false;

            TextBoxForwardBusyNumberText = _configurationService.Get<string>(AccountName, ConfEntry.ForwardBusyNumber, string.Empty);
            CheckBoxForwardBusyAllIsChecked = false;

            TextBoxForwardNoReplyNumberText = _configurationService.Get<string>(AccountName, ConfEntry.ForwardNoReplyNumber, string.Empty);
            // Any exception while reading the delay falls back to the default constant, so the
            // combo box always shows a number.
            try
            {
                timeDelay = _configurationService.Get<int>(AccountName, ConfEntry.ForwardNoReplyDelay,
                    Configuration.DEFAULT_CALL_FORWARD_NO_REPLY_DELAY);
            }
            catch
            {
                timeDelay = Configuration.DEFAULT_CALL_FORWARD_NO_REPLY_DELAY;
            }
            ComboBoxForwardNoReplyDelayText = timeDelay.ToString();
            CheckBoxForwardNoReplyAllIsChecked = false;
        }


        /// <summary>
        /// Timer for closing popup error.
        /// </summary>
        private void errorPopupTimer_Tick(object sender, EventArgs e)
        {
            ErrorForwardUnconditionalVisibility = Visibility.Collapsed;
            ErrorForwardBusyVisibility = Visibility.Collapsed;
            ErrorForwardNoReplyVisibility = Visibility.Collapsed;

            errorPopupTimer.IsEnabled = false;
        }

        /// <summary>
        /// Re-subscribes to remote call control only when RCC is enabled for the current account;
        /// SaveClick calls it after the accounts are refreshed.
        /// </summary>
        private void UpdateRccSubscription()
        {
            if (_accountServiceCollection[Global.SipAccountNumber].IsRccEnabled == true)
            {
                _sipServiceCollection[Global.SipAccountNumber].SubscibeToRcc(true, Global.SipAccountNumber);
            }
        }

        /// <summary>
        /// Marks the screen as changed as soon as the drop-down opens, even if the selection stays
        /// the same.
        /// </summary>
        public void ComboBoxDropdownOpened()
        {
            hasBeenChanged = true;
        }

        /// <summary>
        /// OPTIONS - Action of clicks
        /// </summary>
        private void CallForwardingNoReplyClick()
        {
            if (string.IsNullOrEmpty(TextBoxForwardNoReplyNumberText))
            {
                ForwardNoReplyIsChecked = false; /// ToggleButton should not be checked
                ErrorForwardNoReplyVisibility = Visibility.Visible;

                errorPopupTimer.Start();
            }

            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("forwarding_type", "no_reply");
            // Convert.ToString on a bool yields "True" or "False".
            eventValue.Add("status", Convert.ToString(ForwardNoReplyIsChecked));
            HockeyApp.SendEvent(HockeyApp.EVENT_SET_FORWARDING, eventValue);

            // Uses the account number from SipEvents rather than Global. The delay is passed as
            // unparsed text. A false return unchecks the toggle and shows the no-destination
            // message box.
            if (!_sipServiceCollection[_sipEvents.SipAccountNumber].SubscibeToPbxNoReply(ForwardNoReplyIsChecked, TextBoxForwardNoReplyNumberText, ComboBoxForwardNoReplyDelayText))
            {
                ForwardNoReplyIsChecked = false; /// ToggleButton should not be checked
                MyMessageBox.Show(Strings.MessageBox_Confirmation, Strings.ErrorNoDestinationNumber, MessageBoxButton.OK, MyMessageBox.MessageBoxImage.None);
            }
        }

        /// <summary>
        /// Same flow as the no-reply handler, using the busy number and without a delay.
        /// </summary>
        private void CallForwardingBusyClick()
        {
            if (string.IsNullOrEmpty(TextBoxForwardBusyNumberText))
            {
                ForwardBusyIsChecked = false; /// ToggleButton should not be checked
                ErrorForwardBusyVisibility = Visibility.Visible;

                errorPopupTimer.Start();
            }

            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("forwarding_type", "busy");
            eventValue.Add("status", Convert.ToString(ForwardBusyIsChecked));
            HockeyApp.SendEvent(HockeyApp.EVENT_SET_FORWARDING, eventValue);

            if (!_sipServiceCollection[_sipEvents.SipAccountNumber].SubscibeToPbxBusy(ForwardBusyIsChecked, TextBoxForwardBusyNumberText))
            {
                ForwardBusyIsChecked = false; /// ToggleButton should not be checked
                MyMessageBox.Show(Strings.MessageBox_Confirmation, Strings.ErrorNoDestinationNumber, MessageBoxButton.OK, MyMessageBox.MessageBoxImage.None);
            }
        }
        /// <summary>
        /// Same flow as the no-reply handler, using the unconditional number and without a delay.
        /// </summary>
        private void CallForwardingUnconditionalClick()
        {
            if (string.IsNullOrEmpty(TextBoxForwardUnconditionalNumberText))
            {
                ForwardUnconditionalIsChecked = false; /// ToggleButton should not be checked
                ErrorForwardUnconditionalVisibility = Visibility.Visible;

                errorPopupTimer.Start();
            }
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("forwarding_type", "unconditional");
            eventValue.Add("status", Convert.ToString(ForwardUnconditionalIsChecked));
            HockeyApp.SendEvent(HockeyApp.EVENT_SET_FORWARDING, eventValue);

            if (!_sipServiceCollection[_sipEvents.SipAccountNumber].SubscibeToPbxUnconditional(ForwardUnconditionalIsChecked, TextBoxForwardUnconditionalNumberText))
            {
                ForwardUnconditionalIsChecked = false; /// ToggleButton should not be checked
                MyMessageBox.Show(Strings.MessageBox_Confirmation, Strings.ErrorNoDestinationNumber, MessageBoxButton.OK, MyMessageBox.MessageBoxImage.None);
            }
        }

        /// <summary>
        /// Open window with contact selection.
        /// </summary>
        private void ForwardUnconditionalClick()
        {
            WindowContactSelection windowContactSelection = new WindowContactSelection(false, true, true);

            if (windowContactSelection.ContactList.Count > 0)
                TextBoxForwardUnconditionalNumberText = windowContactSelection.ContactList[0];
        }

        /// <summary>
        /// Same pattern as ForwardUnconditionalClick, filling the busy number.
        /// </summary>
        private void ForwardBusyClick()
        {
            WindowContactSelection windowContactSelection = new WindowContactSelection(false, true, true);
            if (windowContactSelection.ContactList.Count > 0)
                TextBoxForwardBusyNumberText = windowContactSelection.ContactList[0];
        }
        /// <summary>
        /// Same pattern as ForwardUnconditionalClick, filling the no-reply number.
        /// </summary>
        private void ForwardNoReplyClick()
        {
            WindowContactSelection windowContactSelection = new WindowContactSelection(false, true, true);

            if (windowContactSelection.ContactList.Count > 0)
                TextBoxForwardNoReplyNumberText = windowContactSelection.ContactList[0];
        }


        /// <summary>
        /// Save comboboxes values to global / both emp providers
        /// </summary>
        private void SaveClick()
        {
            Log.Debug("ScreenOptions: Button, Save");

            /// FORWARDING
            string AccountName;

            /// Forward Unconditional
            if (CheckBoxForwardUnconditionalAllIsChecked)
            {
                // Loops from 1 up to the number of SIP services, so with three services it writes
                // ACCOUNT1, ACCOUNT2 and ACCOUNT3.
                for (int i = 1; i <= Win32ServiceManager.SharedManager.SipServiceCollection.Count; i++)
                {
                    AccountName = "ACCOUNT" + i;
                    _configurationService.Set(AccountName, ConfEntry.ForwardUnconditionalNumber, TextBoxForwardUnconditionalNumberText);
                }
            }
            else
            {
                AccountName = "ACCOUNT" + (Global.SipAccountNumber + 1);
                _configurationService.Set(AccountName, ConfEntry.ForwardUnconditionalNumber, TextBoxForwardUnconditionalNumberText);
            }

            /// Forward Busy
            if (CheckBoxForwardBusyAllIsChecked)
            {
                for (int i = 1; i <= Win32ServiceManager.SharedManager.SipServiceCollection.Count; i++)
                {
                    AccountName = "ACCOUNT" + i;
                    _configurationService.Set(AccountName, ConfEntry.ForwardBusyNumber, TextBoxForwardBusyNumberText);
                }
            }
            else
            {
                AccountName = "ACCOUNT" + (Global.SipAccountNumber + 1);
                _configurationService.Set(AccountName, ConfEntry.ForwardBusyNumber, TextBoxForwardBusyNumberText);
            }


            /// Forward No Reply
            int timeDelay = int.Parse(ComboBoxForwardNoReplyDelayText);
            if (CheckBoxForwardNoReplyAllIsChecked)
            {
                for (int i = 1; i <= Win32ServiceManager.SharedManager.SipServiceCollection.Count; i++)
                {
                    AccountName = "ACCOUNT" + i;
                    _configurationService.Set(AccountName, ConfEntry.ForwardNoReplyDelay, timeDelay);
                    _configurationService.Set(AccountName, ConfEntry.ForwardNoReplyNumber, TextBoxForwardNoReplyNumberText);
                }
            }
            else
            {
                AccountName = "ACCOUNT" + (Global.SipAccountNumber + 1);
                _configurationService.Set(AccountName, ConfEntry.ForwardNoReplyDelay, timeDelay);
                _configurationService.Set(AccountName, ConfEntry.ForwardNoReplyNumber, TextBoxForwardNoReplyNumberText);
            }


            /// CALL CONTROL
            AccountName = "ACCOUNT" + (Global.SipAccountNumber + 1);
            // The as-cast gives null when nothing is selected; the ternary then stores an empty
            // string instead of null.
            var item = ComboBoxRemoteCallControlSelectedItem as ControlTerminal;
            _configurationService.Set(AccountName, ConfEntry.CallControlTerminal,
                item == null ? string.Empty : item.Server);


            // Every account is refreshed, not only the current one, because the "all accounts"
            // loops may have changed any section. The cast assumes each entry is the concrete
            // Account type.
            foreach (var account in _accountServiceCollection)
            {
                ((Infrastructure.Support.Account)account).UpdateThisAccount();
            }

            // Runs after the accounts are refreshed, so the RCC subscription uses the updated
            // account state.
            UpdateRccSubscription();
            Log.Debug("ScreenOptions: Button, Saved");

            /// Show popup window
            SavedTextVisibility = Visibility.Visible;
            // A new timer is created for each save, and the lambda captures it so it can stop
            // itself. Saves at 0 s and 10 s hide the text at 30 s, when the first timer fires.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 30);
            timer.Tick += (sender, args) =>
            {
                SavedTextVisibility = Visibility.Collapsed;
                timer.IsEnabled = false;
            };
            timer.Start();
        }

        /// <summary>
        /// Re-reads the services from the shared manager on every load, then sends a screen
        /// analytics event before filling the form.
        /// </summary>
        private void ScreenLoaded()
        {
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;

            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("screen_name", "ScreenOptions");
            HockeyApp.SendEvent(HockeyApp.EVENT_SCREEN, eventValue);

            SetAccountOptions();

        }


        /// <summary>
        /// Parse notify from subscription
        /// </summary>
        /// <param name="subPBx"></param>
        private void ParseCallForwardingNotify(ForwardingEvent subPBx)
        {
            // A null notification is ignored.
            if (subPBx != null)
            {
                string forwardType = subPBx.forwardingType;
                // Lower-casing before the check means "True" and "TRUE" both count as enabled; any
                // text without "true" counts as disabled.
                bool forwardStatus = subPBx.forwardStatus.ToLower().Contains("true");
                string forwardTo = subPBx.forwardTo;
                // An empty ring count defaults to "1"; for example, a "forwardNoAns" notification
                // with ringCount "" sets the delay box to "1".
                string ringCount = string.IsNullOrEmpty(subPBx.ringCount) ? "1" : subPBx.ringCount;

                // string.Equals compares ordinally and case-sensitively. A type that matches none
                // of the three names changes nothing.
                if (string.Equals(forwardType, "forwardImmediate"))
                {
                    TextBoxForwardUnconditionalNumberText = forwardTo;
                    ForwardUnconditionalIsChecked = forwardStatus;
                }
                else if (string.Equals(forwardType, "forwardBusy"))
                {
                    TextBoxForwardBusyNumberText = forwardTo;
                    ForwardBusyIsChecked = forwardStatus;
                }
                else if (string.Equals(forwardType, "forwardNoAns"))
                {
                    TextBoxForwardNoReplyNumberText = forwardTo;
                    ForwardNoReplyIsChecked = forwardStatus;
                    ComboBoxForwardNoReplyDelayText = ringCount;
                }
            }
        }

        /// <summary>
        /// Empty override: this screen performs no navigation of its own.
        /// </summary>
        protected override void Navigate(string path)
        {
        }

    }
}
