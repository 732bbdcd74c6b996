/*
 * Runs the application header: it handles the account selector, the presence selector with its
 * free-text mood note, the avatar, three call-forwarding toggles, a UICC pickup/transfer button,
 * and presence changes on idle or suspend. The constructor takes its services from
 * Win32ServiceManager.SharedManager, fills the account list, builds the presence options from
 * configuration, loads the avatar, starts a five-second idle timer and then applies the selected
 * account. Per-account settings live in configuration sections named "ACCOUNT" + (index + 1);
 * presence and note changes are written there and then published on the active SIP services.
 * Aggregator events refresh presence, forwarding state and services after re-login. Idle ticks and
 * power suspend go through DeclareInactivity and DeclareActivity, which share the _awaySent and
 * _unsubscribed flags so that away is published once and subscriptions are restored once activity
 * returns.
 */
using BogheCore;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Sip;
using BogheCore.Utils;
using HeaderModule.Model;
using Infrastructure.BaseClasses;
using Infrastructure.Events;
using Infrastructure.Events.Model;
using Infrastructure.Global;
using Infrastructure.Networking;
using Infrastructure.Popups;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using log4net;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace HeaderModule.ViewModels
{
    public class HeaderViewModel : BaseViewModel, INavigationAware
    {

        #region Members

        private static readonly ILog Log = LogManager.GetLogger(typeof(HeaderViewModel));

        /// <summary>
        /// Presence options behind the presence combo box. ViewPresenceGraphics rebuilds this list
        /// on every call, with five fixed entries and an optional sixth for on-the-phone.
        /// </summary>
        private ObservableCollection<Status> _statuses;
        /// <summary>
        /// Holds the selected account index used in configuration keys; SetSipAccountNumber is how
        /// a new account selection is stored.
        /// </summary>
        private Infrastructure.Global.SipEvents _sipEvents;
        private IConfigurationService _configurationService;
        /// <summary>
        /// The account services are indexed the same way as _accountServiceCollection, so index x
        /// in one list and index x in the other refer to the same account throughout this class.
        /// </summary>
        private List<ISipService> _sipServiceCollection;
        private readonly IEventAggregator _eventAggregator;
        private List<IAccount> _accountServiceCollection;
        private IRegionManager _regionManager;
        /// <summary>
        /// Replaced by EngageInactivityTimer; every tick chooses between DeclareInactivity and
        /// DeclareActivity.
        /// </summary>
        private DispatcherTimer _activityTimer;
        /// <summary>
        /// Set once an idle or suspend presence has been published, and cleared when
        /// DeclareActivity restores Available. It stops the away state from being republished on
        /// every idle tick.
        /// </summary>
        private bool _awaySent;
        /// <summary>
        /// Set when DeclareInactivity has unsubscribed the services. DeclareActivity clears it only
        /// after resubscribing while the network is available.
        /// </summary>
        private bool _unsubscribed;
        private bool _RCSVisibility = true;
        private bool _uiccVisibility = true;
        private bool _maskFreeTextVisibility = true;
        private string _labelFreeText = "";
        /// <summary>
        /// Holds either a pack path string (the default image) or the image returned by LoadAvatar,
        /// so the view must accept both as an image source.
        /// </summary>
        private object _avatarSource = "/Infrastructure;component/embedded/Images/avatar_48.png";
        private DelegateCommand _uiccCommand = null;
        private DelegateCommand _screenLoadedCommand = null;
        private DelegateCommand _screenUnloadedCommand = null;
        #endregion


        #region Commands

        public DelegateCommand UICCCommand
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance.
                return _uiccCommand ?? (_uiccCommand = new DelegateCommand(UICC));
            }
        }
        public DelegateCommand LabelFreeTextGotFocusCommand { get; set; }
        public DelegateCommand SendMoodMessageCommand { get; set; }
        public DelegateCommand ComboBoxChooseAccountSelectionChangedCommand { get; set; }
        public DelegateCommand PresenceComboBoxClosedCommand { get; set; }
        public DelegateCommand CallForwardingUnconditionalCommand { get; set; }
        public DelegateCommand CallForwardingBusyCommand { get; set; }
        public DelegateCommand CallForwardingNoReplyCommand { get; set; }
        public DelegateCommand ScreenLoadedCommand
        {
            get
            {
                return _screenLoadedCommand ?? (_screenLoadedCommand = new DelegateCommand(ScreenLoaded));
            }
        }

        public DelegateCommand ScreenUnloadedCommand
        {
            get
            {
                return _screenUnloadedCommand ?? (_screenUnloadedCommand = new DelegateCommand(ScreenUnloaded));
            }
        }
        #endregion


        #region Properties


        public bool RCSVisibility
        {
            get { return _RCSVisibility; }
            set { SetProperty(ref _RCSVisibility, value); }
        }

        private bool _comboBoxChooseAccountEnabled;
        public bool ComboBoxChooseAccountEnabled
        {
            get { return _comboBoxChooseAccountEnabled; }
            set { SetProperty(ref _comboBoxChooseAccountEnabled, value); }
        }

        public bool UICCVisibility
        {
            get { return _uiccVisibility; }
            set { SetProperty(ref _uiccVisibility, value); }
        }

        public bool MaskFreeTextVisibility
        {
            get { return _maskFreeTextVisibility; }
            set { SetProperty(ref _maskFreeTextVisibility, value); }
        }

        public string LabelFreeText
        {
            get { return _labelFreeText; }
            set { SetProperty(ref _labelFreeText, value); }
        }

        private SolidColorBrush _presenceBackground;
        public SolidColorBrush PresenceBackground
        {
            get { return _presenceBackground; }
            set { SetProperty(ref _presenceBackground, value); }
        }

        private IList<string> _comboBoxChooseAccountDataSource;
        public IList<string> ComboBoxChooseAccountDataSource
        {
            get { return _comboBoxChooseAccountDataSource; }
            set { SetProperty(ref _comboBoxChooseAccountDataSource, value); }
        }

        private int _comboBoxChooseAccountSelectedIndex;
        /// <summary>
        /// Index into the active-only account list, not into _sipServiceCollection;
        /// comboBoxChooseAccount_SelectionChanged maps it back through the display name.
        /// </summary>
        public int ComboBoxChooseAccountSelectedIndex
        {
            get { return _comboBoxChooseAccountSelectedIndex; }
            set { SetProperty(ref _comboBoxChooseAccountSelectedIndex, value); }
        }

        private IList<Status> _presenceComboBoxDataSource;
        public IList<Status> PresenceComboBoxDataSource
        {
            get { return _presenceComboBoxDataSource; }
            set { SetProperty(ref _presenceComboBoxDataSource, value); }
        }
        private int _presenceComboBoxSelectedIndex;
        /// <summary>
        /// Index into _statuses. When an on-the-phone state is stored, index 5 is the added
        /// on-the-phone entry.
        /// </summary>
        public int PresenceComboBoxSelectedIndex
        {
            get { return _presenceComboBoxSelectedIndex; }
            set { SetProperty(ref _presenceComboBoxSelectedIndex, value); }
        }

        private string _callForwardingUnconditionalTooltip;
        public string CallForwardingUnconditionalTooltip
        {
            get { return _callForwardingUnconditionalTooltip; }
            set { SetProperty(ref _callForwardingUnconditionalTooltip, value); }
        }

        private string _callForwardingBusyTooltip;
        public string CallForwardingBusyTooltip
        {
            get { return _callForwardingBusyTooltip; }
            set { SetProperty(ref _callForwardingBusyTooltip, value); }
        }

        private string _callForwardingNoReplyTooltip;
        public string CallForwardingNoReplyTooltip
        {
            get { return _callForwardingNoReplyTooltip; }
            set { SetProperty(ref _callForwardingNoReplyTooltip, value); }
        }


        private bool _callForwardingUnconditionalChecked;
        public bool CallForwardingUnconditionalChecked
        {
            get { return _callForwardingUnconditionalChecked; }
            set { SetProperty(ref _callForwardingUnconditionalChecked, value); }
        }

        private bool _callForwardingBusyChecked;
        public bool CallForwardingBusyChecked
        {
            get { return _callForwardingBusyChecked; }
            set { SetProperty(ref _callForwardingBusyChecked, value); }
        }

        private bool _callForwardingNoReplyChecked;
        public bool CallForwardingNoReplyChecked
        {
            get { return _callForwardingNoReplyChecked; }
            set { SetProperty(ref _callForwardingNoReplyChecked, value); }
        }

        public object AvatarSource
        {
            get { return _avatarSource; }
            set { SetProperty(ref _avatarSource, value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The order matters here. Services must be taken from the shared manager before
        /// FillComboboxes and ViewPresenceGraphics read them, and the final selection-changed call
        /// reads the account data source that FillComboboxes has just built.
        /// </summary>
        public HeaderViewModel(Infrastructure.Global.SipEvents sipEvents, IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this._eventAggregator = eventAggregator;
            this._sipEvents = sipEvents;
            this._regionManager = regionManager;

            PresenceComboBoxClosedCommand = new DelegateCommand(PresenceClosed);
            LabelFreeTextGotFocusCommand = new DelegateCommand(labelFreeText_GotFocus);
            SendMoodMessageCommand = new DelegateCommand(labelFreeText_LostFocus);
            ComboBoxChooseAccountSelectionChangedCommand = new DelegateCommand(comboBoxChooseAccount_SelectionChanged);
            CallForwardingUnconditionalCommand = new DelegateCommand(CallForwardingUnconditionalClick);
            CallForwardingBusyCommand = new DelegateCommand(CallForwardingBusyClick);
            CallForwardingNoReplyCommand = new DelegateCommand(CallForwardingNoReplyClick);

            // Subscribes before the services are fetched. None of the handlers runs until an event
            // is published, so subscribing first is harmless.
            SubscribeToEvents();

            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;


            FillComboboxes();

            ViewPresenceGraphics();

            LoadAvatar();

            EngageInactivityTimer();

            // Runs the selection handler once at start-up, so the account number, RCS visibility,
            // presence and UICC button all match the initially selected entry.
            comboBoxChooseAccount_SelectionChanged();
        }

        /// <summary>
        /// Takes fresh service references and then rebuilds the account list, presence display and
        /// avatar, in the same order as the constructor.
        /// </summary>
        private void AccountChanged()
        {
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;

            FillComboboxes();

            ViewPresenceGraphics();

            LoadAvatar();
        }

        /// <summary>
        /// Declared async void, so callers do not wait for it and the avatar changes whenever the
        /// download completes. A null result keeps the current avatar; an empty URL resets it to
        /// the built-in image.
        /// </summary>
        private async void LoadAvatar()
        {
            if (!String.IsNullOrEmpty(Constants.avatarUrl))
            {
                var img = await new AsyncImageWeb().MakeAsyncRequest(Constants.avatarUrl);
                if (img != null)
                {
                    AvatarSource = img;
                }
            }
            else
            {
                AvatarSource = "/Infrastructure;component/embedded/Images/avatar_48.png";
            }
        }

        private void FillComboboxes()
        {
            // Creates a new list on each call rather than clearing the old one, so the view's
            // binding receives a fresh collection through SetProperty.
            ComboBoxChooseAccountDataSource = new ObservableCollection<string>();
            foreach (ISipService sipService in _sipServiceCollection)
            {
                if (sipService.IsActive)
                {
                    ComboBoxChooseAccountDataSource.Add(sipService.DisplayName);
                }
            }
            
            // The selector is enabled only when there is more than one active account; this method
            // sets it to true but never sets it back to false.
            if (ComboBoxChooseAccountDataSource.Count > 1)
            {
                this.ComboBoxChooseAccountEnabled = true;
            }
            // The stored account number indexes the full service list; the combo box lists active
            // services only, so its index is the number of active services before that account.
            ComboBoxChooseAccountSelectedIndex = _sipServiceCollection.Take(_sipEvents.SipAccountNumber).Count(s => s.IsActive);

        }
        #endregion

        #region Events manipulation

        private void SubscribeToEvents()
        {
            // The refresh-presence handler runs on the publishing thread and is kept by a strong
            // reference. The forwarding and re-login handlers are dispatched to the UI thread and
            // held by weak references.
            _eventAggregator.GetEvent<RefreshPresenceEvent>().Subscribe(PresenceEventHandler, ThreadOption.PublisherThread, true);
            _eventAggregator.GetEvent<CallForwardingUnconditionalEvent>().Subscribe(this.CallForwardingUnconditionalHandler, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<CallForwardingBusyEvent>().Subscribe(this.CallForwardingBusyHandler, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<CallForwardingNoReplyEvent>().Subscribe(this.CallForwardingNoReplyHandler, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<ReLoginEvent>().Subscribe(this.ReLoginHandler, ThreadOption.UIThread, false);
           
            // A culture change rebuilds the presence list, which re-reads the localized status
            // labels and the default free text.
            _eventAggregator.GetEvent<CultureChangeEvent>().Subscribe(ViewPresenceGraphics);
        }

        /// <summary>
        /// Does the same refresh as AccountChanged once login has replaced the shared services, so
        /// the stale lists captured earlier are dropped.
        /// </summary>
        private void ReLoginHandler()
        {
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;

            FillComboboxes();

            ViewPresenceGraphics();

            LoadAvatar();
        }

        private void PresenceEventHandler()
        {
            ViewPresenceGraphics();
        }

        private void CallForwardingUnconditionalHandler(ForwardingStatus forwardingStatus)
        {
            // The tooltip is the localized forwarding label followed by the status text the event
            // supplies. For example, the unconditional prefix plus a forwarding target.
            CallForwardingUnconditionalChecked = forwardingStatus.Status;
            CallForwardingUnconditionalTooltip = Infrastructure.embedded.Strings.ForwardUnconditional + forwardingStatus.ToolTip;
        }

        private void CallForwardingBusyHandler(ForwardingStatus forwardingStatus)
        {
            CallForwardingBusyChecked = forwardingStatus.Status;
            CallForwardingBusyTooltip = Infrastructure.embedded.Strings.ForwardBusy + forwardingStatus.ToolTip;
        }

        private void CallForwardingNoReplyHandler(ForwardingStatus forwardingStatus)
        {
            CallForwardingNoReplyChecked = forwardingStatus.Status;
            CallForwardingNoReplyTooltip = Infrastructure.embedded.Strings.ForwardNoReply + forwardingStatus.ToolTip;
        }

        #endregion

        #region UI logic

        /// <summary>
        /// Does nothing when there are no SIP services. Otherwise it acts on the account at
        /// Global.SipAccountNumber: with an active audio/video session it sends the transfer
        /// identifier, and without one it places a pickup call.
        /// </summary>
        private void UICC()
        {
            if (_sipServiceCollection != null && _sipServiceCollection.Count > 0)
            {
                //ActiveAVSession->TransferNoConsult
                if (MyAVSessionManager.getNumberOfActiveSessions() > 0)
                {
                    Log.Info("buttonUICC_Click: Transfer");

                    if (!string.IsNullOrEmpty(_accountServiceCollection[Global.SipAccountNumber].UiccIdentifier.Transfer))
                    {
                        Log.Info("buttonUICCT_Click: Transfer: " + _accountServiceCollection[Global.SipAccountNumber].UiccIdentifier.Transfer);
                        try
                        {
                            // Skips sessions on local hold, so only live sessions receive the
                            // transfer identifier. An exception leaves the loop, logs the error
                            // and ends the transfer attempt.
                            foreach (MyAVSession mysession in MyAVSessionManager.getActiveSessions())
                            {
                                if (!mysession.IsLocalHold)
                                {
                                    mysession.SendUICC(_accountServiceCollection[Global.SipAccountNumber].UiccIdentifier.Transfer);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("buttonUICCT_Click: Transfer: Exception: " + ex);
                        }
                    }
                }
                else
                {
                    //CallCommand: UICC.Pickup
                    Log.Info("buttonUICC_Click: Pickup");
                    if (!string.IsNullOrEmpty(_accountServiceCollection[Global.SipAccountNumber].UiccIdentifier.Pickup))
                    {
                        // The configured pickup identifier is first turned into a SIP URI; if that
                        // gives an empty result, no call is placed.
                        string pickUpReceiver = UriUtils.GetValidSipUri(_accountServiceCollection[Global.SipAccountNumber].UiccIdentifier.Pickup);
                        if (!string.IsNullOrEmpty(pickUpReceiver))
                        {
                            Global.MakeAudioCall(pickUpReceiver, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the presence drop-down closes. Any state other than DND is saved for the
        /// current account and published; DND instead toggles do-not-disturb unless
        /// Global._toDndByServices was already set before this call.
        /// </summary>
        private void PresenceClosed()
        {
            // A negative selected index would fail here; the index is normally set by
            // ViewPresenceGraphics or by the user.
            Status status = PresenceComboBoxDataSource[PresenceComboBoxSelectedIndex];

            if (status != null)
            {
                PresenceBackground = status.Color;
                PresenceStatus presenceState = status.Value;

                if (presenceState != PresenceStatus.DND)
                {
                    // Account 0 is stored under "ACCOUNT1", account 1 under "ACCOUNT2", and so on.
                    // The same +1 mapping is used for every per-account key in this class.
                    _configurationService.Set("ACCOUNT" + (_sipEvents.SipAccountNumber + 1), Configuration.ConfEntry.presenceState, presenceState.ToString());
                    // Picking any non-DND state turns off do-not-disturb on every active account
                    // that has it enabled, not just on the selected account.
                    for (int x = 0; x < _sipServiceCollection.Count(); x++)
                    {
                        if (_sipServiceCollection[x].IsActive && _accountServiceCollection[x].IsDoNotDisturbEnabled)
                        {
                            _sipServiceCollection[x].SubscibeToDnd(false, x);
                        }
                    }

                    // Presence is published only on accounts that are active, have publication
                    // enabled and have presence enabled. One status event is sent for each account
                    // published.
                    for (int x = 0; x < _sipServiceCollection.Count(); x++)
                    {
                        if (_sipServiceCollection[x].IsActive && _sipServiceCollection[x].IsPublicationEnabled && _accountServiceCollection[x].PresenceEnabled)
                        {
                            _sipServiceCollection[x].PresencePublish(false);

                            Dictionary<string, string> data = new Dictionary<string, string>();
                            data.Add("status", presenceState.ToString());
                            HockeyApp.SendEvent(HockeyApp.EVENT_PRESENCE_CHANGED, data);
                        }
                    }
                    ViewPresenceGraphics();
                }
                else
                {
                    if (!Global._toDndByServices)
                    {
                        DND();
                    }
                }
                // Cleared at the end of every call with a non-null status. This includes the case
                // where DND() has just set it, so the flag affects only the next call.
                Global._toDndByServices = false;
            }
        }

        /// <summary>
        /// Passes the negation of the account's current do-not-disturb flag, so one call switches
        /// DND on when it is off and off when it is on. A false return shows the error message box.
        /// </summary>
        private void DND()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("status", System.Convert.ToString(true));
            HockeyApp.SendEvent(HockeyApp.EVENT_SET_DND, data);

            if (!_sipServiceCollection[Global.SipAccountNumber].SubscibeToDnd(!_accountServiceCollection[Global.SipAccountNumber].IsDoNotDisturbEnabled, Global.SipAccountNumber))
            {
                MyMessageBox.Show(Infrastructure.embedded.Strings.MessageBox_Confirmation, Infrastructure.embedded.Strings.ErrorDND, MessageBoxButton.OK);
            }

            // Marks the DND change as coming from this view model. PresenceClosed reads the flag
            // and then resets it.
            Global._toDndByServices = true;
        }

        private void labelFreeText_GotFocus()
        {
            MaskFreeTextVisibility = false;
        }

        /// <summary>
        /// Bound to SendMoodMessageCommand. A blank or whitespace-only note is saved as an empty
        /// string and the placeholder mask is shown again.
        /// </summary>
        private void labelFreeText_LostFocus()
        {
            string freeText = LabelFreeText.Trim();

            if (string.IsNullOrEmpty(freeText))
            {
                MaskFreeTextVisibility = true;
                freeText = string.Empty;
            }

            _configurationService.Set("ACCOUNT" + (_sipEvents.SipAccountNumber + 1), Configuration.ConfEntry.pref_freetext, freeText);

            // Each active account republishes its presence so that the new note reaches contacts;
            // publication settings are not checked here.
            foreach (var account in _sipServiceCollection)
            {
                if (account.IsActive)
                {
                    account.PresencePublish(false);
                }
            }
        }

        /// <summary>
        /// Turns the selected display name back into an index in the full service list. If two
        /// services share a display name, the later one wins, because the loop does not stop at the
        /// first match. An empty list leaves everything unchanged.
        /// </summary>
        private void comboBoxChooseAccount_SelectionChanged()
        {
            if (ComboBoxChooseAccountDataSource.Count > 0)
            {
                for (int i = 0; i < _sipServiceCollection.Count; i++)
                {
                    if (_sipServiceCollection[i].DisplayName != null && _sipServiceCollection[i].DisplayName.Equals(ComboBoxChooseAccountDataSource[ComboBoxChooseAccountSelectedIndex]))
                    {
                        _sipEvents.SetSipAccountNumber(i);
                    }
                }

                // Presence controls are shown only when the selected account has presence enabled.
                RCSVisibility = _accountServiceCollection[_sipEvents.SipAccountNumber].PresenceEnabled;
                ViewPresenceGraphics();

                InitializeUICCButton();
            }
        }

        /// <summary>
        /// The button is shown only when both the pickup and the transfer identifiers are set; if
        /// either is empty, it is hidden.
        /// </summary>
        private void InitializeUICCButton()
        {
            if (string.IsNullOrEmpty(_accountServiceCollection[_sipEvents.SipAccountNumber].UiccIdentifier.Pickup) ||
                string.IsNullOrEmpty(_accountServiceCollection[_sipEvents.SipAccountNumber].UiccIdentifier.Transfer))
            {
                UICCVisibility = false;
            }
            else
            {
                UICCVisibility = true;
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// Called when a forwarding subscription fails. It opens the settings main view, then the
        /// services options page, and publishes 1 on SettingsDetailsOpenCloseEvent.
        /// </summary>
        private void OpenServices()
        {
            _regionManager.RequestNavigate("ContentRegion", "SettingsMain");
            _regionManager.RequestNavigate("SettingsContent", "ServicesOptions");
            _eventAggregator.GetEvent<SettingsDetailsOpenCloseEvent>().Publish(1);
        }
        #endregion

        #region Forwarding commands
        /// <summary>
        /// The checked state has already been toggled by the binding when this runs, so the status
        /// sent in the event is the new state. The subscription request passes the negation of the
        /// account's current no-reply flag.
        /// </summary>
        private void CallForwardingNoReplyClick()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("forwarding_type", "no_reply");
            data.Add("status", System.Convert.ToString(CallForwardingNoReplyChecked));
            HockeyApp.SendEvent(HockeyApp.EVENT_SET_FORWARDING, data);

            String target = _configurationService.Get("ACCOUNT" + (_sipEvents.SipAccountNumber + 1), Configuration.ConfEntry.ForwardNoReplyNumber, "");
            // The no-reply target and delay come from the account's configuration section. They
            // default to an empty target and "1" when they are not set.
            String timeout = _configurationService.Get("ACCOUNT" + (_sipEvents.SipAccountNumber + 1), Configuration.ConfEntry.ForwardNoReplyDelay, "1");
            if (!this._sipServiceCollection[Global.SipAccountNumber].SubscibeToPbxNoReply(!_accountServiceCollection[Global.SipAccountNumber].IsPbxNoReplyEnabled, target, timeout))
            {
                // On failure the toggle is unchecked and the services settings page opens, so the
                // user can fill in the forwarding target.
                CallForwardingNoReplyChecked = false;
                OpenServices();
            }
        }

        private void CallForwardingBusyClick()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("forwarding_type", "busy");
            data.Add("status", System.Convert.ToString(CallForwardingBusyChecked));
            HockeyApp.SendEvent(HockeyApp.EVENT_SET_FORWARDING, data);

            String target = _configurationService.Get("ACCOUNT" + (_sipEvents.SipAccountNumber + 1), Configuration.ConfEntry.ForwardBusyNumber, "");
            // Uses the same toggle-and-fallback pattern as no-reply, but with the busy target only
            // and no delay.
            if (!this._sipServiceCollection[Global.SipAccountNumber].SubscibeToPbxBusy(!_accountServiceCollection[Global.SipAccountNumber].IsPbxBusyEnabled, target))
            {
                CallForwardingBusyChecked = false;
                OpenServices();
            }
        }

        private void CallForwardingUnconditionalClick()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("forwarding_type", "unconditional");
            data.Add("status", System.Convert.ToString(CallForwardingUnconditionalChecked));
            HockeyApp.SendEvent(HockeyApp.EVENT_SET_FORWARDING, data);

            String target = _configurationService.Get("ACCOUNT" + (_sipEvents.SipAccountNumber + 1), Configuration.ConfEntry.ForwardUnconditionalNumber, "");
            // The same pattern for unconditional forwarding, with the target read from
            // ForwardUnconditionalNumber.
            if (!_sipServiceCollection[Global.SipAccountNumber].SubscibeToPbxUnconditional(!_accountServiceCollection[Global.SipAccountNumber].IsPbxUnconditionalEnabled, target))
            {
                CallForwardingUnconditionalChecked = false;
                OpenServices();
            }
        }

        #endregion

        #region Screen

        /// <summary>
        /// Takes the current services again, because login may have replaced them since
        /// construction. It also hooks the static power-mode event so that a suspend can declare
        /// the user offline.
        /// </summary>
        private void ScreenLoaded()
        {
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            SystemEvents.PowerModeChanged += OnPowerChange;
        }

        private void ScreenUnloaded()
        {
            // Unhooks the static SystemEvents handler. Without this, the static event would keep
            // this view model alive and it would go on reacting to suspends after the view has
            // gone.
            SystemEvents.PowerModeChanged -= OnPowerChange;
        }
        #endregion

        #region

        /// <summary>
        /// Rebuilds the presence list from configuration and selects the entry that matches.
        /// Example: stored Invisible selects Away at index 1, enabled do-not-disturb selects DND at
        /// index 4, and a stored state with no entry falls back to Hidden at index 3.
        /// </summary>
        internal void ViewPresenceGraphics()
        {
            FillPresenceOptions();
            // The list has just been rebuilt with five entries, so this call only makes sure there
            // is no on-the-phone entry before the stored state is checked.
            FillOnThePhonePresenceOption(false);

            // Enum.Parse throws if the stored text is not a PresenceStatus name; a missing entry
            // uses the configured default status.
            PresenceStatus presence = (PresenceStatus)System.Enum.Parse(typeof(PresenceStatus), _configurationService.Get("ACCOUNT" + (_sipEvents.SipAccountNumber + 1),
                Configuration.ConfEntry.presenceState, Configuration.DEFAULT_RCS_STATUS.ToString()));
            var selectedValueIndex = 0;

            if (presence == PresenceStatus.OnThePhone)
                FillOnThePhonePresenceOption(true);

            if (presence == PresenceStatus.Invisible)
                presence = PresenceStatus.Away;

            try
            {
                // Do-not-disturb overrides the stored state. Any exception while reading the
                // account list leaves the presence as already resolved.
                if (_accountServiceCollection[Global.SipAccountNumber].IsDoNotDisturbEnabled)
                    presence = PresenceStatus.DND;
            }
            catch (Exception)
            {
                
            }
           
                selectedValueIndex = _statuses.ToList().FindIndex(x => x.Value == presence);

            PresenceComboBoxDataSource = _statuses;
            PresenceComboBoxSelectedIndex = (selectedValueIndex >= 0) ? selectedValueIndex : _statuses.ToList().FindIndex(x => x.Value == PresenceStatus.Hidden);

            Status status = PresenceComboBoxDataSource[PresenceComboBoxSelectedIndex];

            if (status != null)
            {
                PresenceBackground = status.Color;
            }

            // A note that was never stored falls back to the localized default free text. The mask
            // is shown only when the note is blank or whitespace.
            this.LabelFreeText = _configurationService.Get("ACCOUNT" + (_sipEvents.SipAccountNumber + 1),
                Configuration.ConfEntry.pref_freetext, Infrastructure.embedded.Strings.DefaultFreeText);

            if (!Infrastructure.Support.Util.IsNullOrWhiteSpace(this.LabelFreeText))
            {
                this.MaskFreeTextVisibility = false;
            }
            else
            {
                this.MaskFreeTextVisibility = true;
            }

            // Publishes the resolved presence, after the Invisible and DND substitutions, so the
            // tray icon shows the same state as the combo box.
            _eventAggregator.GetEvent<UpdateTrayIconPresenceEvent>().Publish(presence);
        }

        private void FillPresenceOptions()
        {
            // Index order matters: Available 0, Away 1, Busy 2, Hidden 3 and DND 4.
            // FillOnThePhonePresenceOption relies on there being exactly five entries.
            _statuses = new ObservableCollection<Status>
            {
                new Status(Infrastructure.embedded.Strings.Available, PresenceStatus.Available, Global.GetPresenceBrush(PresenceStatus.Available)),
                new Status(Infrastructure.embedded.Strings.Away, PresenceStatus.Away, Infrastructure.Global.Global.GetPresenceBrush(PresenceStatus.Away)),
                new Status(Infrastructure.embedded.Strings.Busy, PresenceStatus.Busy, Infrastructure.Global.Global.GetPresenceBrush(PresenceStatus.Busy)),
                new Status(Infrastructure.embedded.Strings.Invisible, PresenceStatus.Hidden, Infrastructure.Global.Global.GetPresenceBrush(PresenceStatus.Hidden)),
                new Status(Infrastructure.embedded.Strings.ScreenHome_MenuServiceDND, PresenceStatus.DND, Infrastructure.Global.Global.GetPresenceBrush(PresenceStatus.DND))
            };
        }

        /// <summary>
        /// With enabled true and five entries, on-the-phone is appended at index 5; in every other
        /// case a sixth entry, if present, is removed.
        /// </summary>
        private void FillOnThePhonePresenceOption(bool enabled)
        {
            BitmapImage b = new BitmapImage(new Uri("pack://application:,,,/Infrastructure;component/embedded/Images/presence_phone.png", UriKind.Absolute));

            if (enabled && _statuses.Count == 5)
            {
                _statuses.Add(new Status(Infrastructure.embedded.Strings.OnThePhone, PresenceStatus.OnThePhone, Infrastructure.Global.Global.GetPresenceBrush(PresenceStatus.OnThePhone)));
            }
            else
            {
                if (_statuses.Count == 6)
                {
                    _statuses.RemoveAt(5);
                }
            }
        }
        private void OnPowerChange(object s, PowerModeChangedEventArgs e)
        {
            // Only Suspend is handled; a resume is picked up later by the idle timer through
            // DeclareActivity.
            switch (e.Mode)
            {
                case PowerModes.Suspend:

                    Log.Info("Machine is going into Suspend power mode... - declaring incativity");
                    DeclareInactivity(true);

                    break;
            }
        }

        /// <summary>
        /// Stops any earlier timer before replacing it, so two timers never tick together. The
        /// timer ticks every five seconds.
        /// </summary>
        public void EngageInactivityTimer()
        {
            if (this._activityTimer != null)
            {
                _activityTimer.Stop();
            }

            this._activityTimer = new DispatcherTimer();

            _activityTimer.Interval = TimeSpan.FromMilliseconds(5000);
            _activityTimer.IsEnabled = true;
            _activityTimer.Tick += OnGlobalInactivity;
        }

        /// <summary>
        /// Idle time is in milliseconds and the timeout is in minutes. Example: a timeout of 10
        /// gives 600000, so 600001 ms of idle time declares inactivity.
        /// </summary>
        void OnGlobalInactivity(object sender, EventArgs e)
        {
            uint idletime = ActivityManager.GetIdleTime();
            var awayTimeout = Win32ServiceManager.SharedManager.ConfigurationService.Get(Configuration.ConfFolder.GUI, Configuration.ConfEntry.AwayTimeoutDelay, Configuration.DEFAULT_AWAY_TIMEOUT_DELAY);
            if ((int)idletime > awayTimeout * 60000)
            {
                DeclareInactivity(false);
            }
            else
            {
                DeclareActivity();
            }
        }

        /// <summary>
        /// With offline true (suspend), the calls are hung up and the active services are
        /// unregistered and their stacks stopped. Then, for each account whose stored state is
        /// Available, Offline is published on suspend or Invisible when idle, and subscriptions are
        /// dropped while the network is available.
        /// </summary>
        private void DeclareInactivity(bool offline)
        {
            for (int x = 0; x < _sipServiceCollection.Count(); x++)
            {
                //0. get user preferred state
                PresenceStatus currentState = (PresenceStatus)System.Enum.Parse(typeof(PresenceStatus), _configurationService.Get("ACCOUNT" + (x + 1),
                    Configuration.ConfEntry.presenceState, Configuration.DEFAULT_RCS_STATUS.ToString()));

                //Application Suspend or Restore from Suspend -OFFLINE
                if (offline)
                {
                    // This inner loop goes over all services again on each pass of the outer
                    // account loop.
                    foreach (ISipService service in _sipServiceCollection)
                    {
                        MyAVSessionManager.hangupCall();
                    if (service != null && service.IsActive)
                    {
                        service.UnRegister();
                        service.StopStack();
                    }
                    Log.Info("DeclareInactivity: Stopping stack.");
                    }
                }

                //1. User is ONLINE
                if (currentState == PresenceStatus.Available)
                {
                    // Once _awaySent is true, no further away publish happens, on any account,
                    // until DeclareActivity clears the flag.
                    if (_awaySent == false)
                    {
                        if (NetworkStatus.IsAvailable)
                        {
                            Log.Debug("DeclareInactivity - PresencePublish -> " + currentState);
                            if (offline)
                            {
                                _sipServiceCollection[x].PresencePublish(PresenceStatus.Offline, LabelFreeText);
                                PresenceBackground = Global.GetPresenceBrush(PresenceStatus.Offline);
                                Dictionary<string, string> data = new Dictionary<string, string>();
                                data.Add("status", PresenceStatus.Offline.ToString());
                                HockeyApp.SendEvent(HockeyApp.EVENT_PRESENCE_CHANGED, data);
                            }
                            else
                            {
                                _sipServiceCollection[x].PresencePublish(PresenceStatus.Invisible, LabelFreeText);
                                PresenceBackground = Global.GetPresenceBrush(PresenceStatus.Invisible);
                                Dictionary<string, string> data = new Dictionary<string, string>();
                                data.Add("status", PresenceStatus.Invisible.ToString());
                                HockeyApp.SendEvent(HockeyApp.EVENT_PRESENCE_CHANGED, data);
                            }
                            _awaySent = true;
                        }
                    }
                }
                // Runs on every idle tick while the network is available, whatever the stored
                // state. It marks _unsubscribed so that DeclareActivity knows to resubscribe.
                if (NetworkStatus.IsAvailable)
                {
                    _unsubscribed = true;
                    _sipServiceCollection[x].UnsubscribeAll();
                    Log.Debug("DeclareInactivity - UnsubscribeAll");
                }
            }
        }

        /// <summary>
        /// Called on every non-idle tick. A stack that is neither STARTED nor STARTING, for example
        /// one stopped by suspend, is stopped and started again with its configuration folder name,
        /// ACCOUNT + (AccNum + 1), the one login started it with.
        /// </summary>
        private void DeclareActivity()
        {
            for (int x = 0; x < _sipServiceCollection.Count; x++)
            {
                if (_sipServiceCollection[x].SipStack.State != MySipStack.STACK_STATE.STARTED && _sipServiceCollection[x].SipStack.State != MySipStack.STACK_STATE.STARTING)
                {
                    Log.Info("DeclareActivity: Restart SIP Stack for account: ACCOUNT" + (x + 1));
                    _sipServiceCollection[x].StopStack();
                    _sipServiceCollection[x].Start("ACCOUNT" + (_sipServiceCollection[x].AccNum + 1));
                    _sipServiceCollection[x].Register("ACCOUNT" + (_sipServiceCollection[x].AccNum + 1));
                }
            }

            //first resubscribe all
            if (_unsubscribed)
            {
                // restore state
                if (_awaySent)
                {
                    // Restores Available by selecting it and running the normal close path, which
                    // saves it, clears do-not-disturb and republishes on each eligible account.
                    PresenceComboBoxSelectedIndex = _statuses.ToList().FindIndex(x => x.Value == PresenceStatus.Available);
                    PresenceClosed();
                    _awaySent = false;
                }

                //now connection is up and if we are not hidden we should resubscribe
                if (NetworkStatus.IsAvailable)
                {
                    //second resubscrbe failed ones
                    for (int x = 0; x < _sipServiceCollection.Count(); x++)
                    {
                        Log.Debug("DeclareActivity - ResubsribeAllUnsubscribed -> " + _sipServiceCollection[x].AccNum);
                        _sipServiceCollection[x].ResubscribeAllUnsubscribed();
                    }
                    _unsubscribed = false;
                }
            }
        }
        #endregion

        #region INavigationAware

        protected override void Navigate(string path)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Returning false tells Prism region navigation not to reuse this instance for a
        /// navigation request.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {

            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        #endregion
    }
}
