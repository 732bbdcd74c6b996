/*
 * Drives the corporate contacts list screen. When the shared search text is blank it shows the
 * contact service's corporate contacts; once the text reaches three characters it runs an LDAP
 * directory search on a background thread and posts the results back through the dispatcher. Every
 * result set replaces the contents of one observable collection, and that collection's default
 * view carries the sort chosen in the combo box. Scrolling restarts a two-second timer; when it
 * fires, the contacts on screen get presence subscriptions on each active, presence-enabled SIP
 * account. The IsActive setter subscribes to search and sort events and restores the saved search
 * text, and deactivation undoes both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using log4net;
using Prism;
using Prism.Commands;
using Prism.Events;
using BogheCore;
using BogheCore.Model;
using BogheCore.Services;
using Prism.Regions;
using Infrastructure.ApplicationEvents.ScreenEvents;
using Infrastructure.ApplicationEvents.ScreenEvents.Payloads;
using Infrastructure.BaseClasses;
using ContactsModule.Events;
using ContactsModule.Model;
using Infrastructure.Events;
using System.Windows.Controls;
using BogheCore.Events;
using System.Linq;
using System.Windows.Threading;
using BogheCore.Model.SipProvisioning;
using Infrastructure.Services;
using Infrastructure.Services.GalleryService;
using Infrastructure.Services.Impl;
using Infrastructure.Support;

namespace ContactsModule.ViewModels
{
    public class CorporateContactsViewModel : BaseViewModel, IActiveAware
    {
        #region Events & Properties
        /// <summary>
        /// Trimmed, lowercased text of the latest search, or empty while local contacts are shown.
        /// Background LDAP lookups compare their captured text against it to drop stale results.
        /// </summary>
        private string _searchItem;
        /// <summary>
        /// Default view over _dataSource, created once in the constructor. Sorting and the row
        /// lookups in the scroller timer both go through it.
        /// </summary>
        private readonly ICollectionView _contactsView;
        /// <summary>
        /// The single collection bound to the list. Local and LDAP results are swapped in with
        /// ReplaceRange rather than by assigning a new collection, so the view in _contactsView
        /// keeps pointing at the bound data.
        /// </summary>
        private readonly MyObservableCollection<Contact> _dataSource;
        private List<string> _sortingMode;
        /// <summary>
        /// Static, so the chosen sort position is shared by all instances; the constructor resets
        /// it to 0.
        /// </summary>
        private static int _sortingIndex;
        private EventAggregator _eventAggregator;
        private IContactService _contactService;
        private List<ISipService> _sipServiceCollection;
        private List<IAccount> _accountServiceCollection;
        private IHistoryService _historyService;
        private SubscriptionToken indexSubToken;
        private SubscriptionToken textChangedSubToken;
        private LdapConnect _ldapClient;
        /// <summary>
        /// Search text saved when the tab is deactivated and written back to the shared search box
        /// when it is activated again.
        /// </summary>
        private string tempSearch = string.Empty;
        private DispatcherTimer scrollerTimer;
        /// <summary>
        /// Last vertical scroll offset in pixels, set by ListBoxScrollChanged and read when the
        /// scroller timer fires.
        /// </summary>
        public double verticalOffset;
        private IPresenceStorageService _presenceStorageService;

        /// <summary>
        /// True until the list box reports Loaded. While it is true, ScreenLoaded opens the LDAP
        /// connection and sends the corporate presence subscription.
        /// </summary>
        private bool _firstTimeLoaded;

        public bool FirstTimeLoaded
        {
            get { return _firstTimeLoaded; }
            set
            {
                SetProperty(ref _firstTimeLoaded, value);
            }
        }

        /// <summary>
        /// Set once the corporate presence subscription has been sent, so later loads of the screen
        /// do not send it again.
        /// </summary>
        private bool _corporateSubscribed;

        public bool CorporateSubscribed
        {
            get { return _corporateSubscribed; }
            set
            {
                SetProperty(ref _corporateSubscribed, value);
            }
        }

        private int _comboBoxSelectedIndex;

        public int ComboBoxSelectedIndex
        {
            get { return _comboBoxSelectedIndex; }
            set
            {
                SetProperty(ref _comboBoxSelectedIndex, value);
            }
        }

        private IEnumerable _comboBoxItemsSource;

        public IEnumerable ComboBoxItemsSource
        {
            get { return _comboBoxItemsSource; }
            set
            {
                SetProperty(ref _comboBoxItemsSource, value);
            }
        }

        private string _textBoxSearchCriteriaText;

        /// <summary>
        /// The getter reads the search text held by ContactsMainViewModel.Instance, with null read
        /// as empty, rather than the backing field the setter writes.
        /// </summary>
        public string TextBoxSearchCriteriaText
        {
            get { return ContactsMainViewModel.Instance.SearchCriteriaText ?? string.Empty; }
            set
            {
                SetProperty(ref _textBoxSearchCriteriaText, value);
            }
        }

        private Visibility _emptyListBoxLabelVisibility;

        public Visibility EmptyListBoxLabelVisibility
        {
            get { return _emptyListBoxLabelVisibility; }
            set
            {
                SetProperty(ref _emptyListBoxLabelVisibility, value);
            }
        }

        private MyObservableCollection<Contact> _listBoxItemsSource;

        public MyObservableCollection<Contact> ListBoxItemsSource
        {
            get { return _listBoxItemsSource; }
            set
            {
                SetProperty(ref _listBoxItemsSource, value);
            }
        }

        /// <summary>
        /// Visible height of the list in pixels, updated by SizeChanged and 600 until the first
        /// size change arrives. Used to count how many rows fit on screen.
        /// </summary>
        private double _screenHeight = 600f;

        public double ScreenHeight
        {
            get { return _screenHeight; }
            set
            {
                SetProperty(ref _screenHeight, value);
            }
        }

        /// <summary>
        /// Bound to the loading indicator. It is set when an LDAP search starts and cleared on the
        /// UI thread when the search ends or cannot connect.
        /// </summary>
        private bool _loadingVisibility;

        public bool LoadingVisibility
        {
            get { return _loadingVisibility; }
            set
            {
                SetProperty(ref _loadingVisibility, value);
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(typeof(CorporateContactsViewModel));
        /// <summary>
        /// Static flag set on screen load and cleared on unload; the scroller timer only subscribes
        /// to presence while it is true.
        /// </summary>
        public static bool IsVisible = false;

        #endregion

        #region Commands

        private DelegateCommand _screenLoadedCommand;

        public DelegateCommand ScreenLoadedCommand
        {
            get
            {
                return _screenLoadedCommand ??
                       (_screenLoadedCommand = new DelegateCommand(ScreenLoaded));
            }
        }

        private DelegateCommand _screenUnloadedCommand;

        public DelegateCommand ScreenUnloadedCommand
        {
            get
            {
                return _screenUnloadedCommand ??
                       (_screenUnloadedCommand = new DelegateCommand(ScreenUnloaded));
            }
        }

        private DelegateCommand _comboBoxSortingCriteriaSelectionChangedCommand;

        

        private DelegateCommand _searchCriteriaBoxTextChanged;

        /// <summary>
        /// Runs the search on every text-change command; ShowContacts itself ignores text shorter
        /// than three characters.
        /// </summary>
        public DelegateCommand SearchCriteriaBoxTextChangedCommand
        {
            get
            {
                return _searchCriteriaBoxTextChanged ??
                       (_searchCriteriaBoxTextChanged = new DelegateCommand(SearchTimer_Tick));
            }
        }

        private DelegateCommand _searchCriteriaBoxGotFocusCommand;

        public DelegateCommand SearchCriteriaBoxGotFocusCommand
        {
            get
            {
                return _searchCriteriaBoxGotFocusCommand ?? (_searchCriteriaBoxGotFocusCommand = new DelegateCommand(SearchCriteriaBoxGotFocus));
            }
        }

        private DelegateCommand _searchCriteriaBoxLostFocusCommand;

        public DelegateCommand SearchCriteriaBoxLostFocusCommand
        {
            get
            {
                return _searchCriteriaBoxLostFocusCommand ?? (_searchCriteriaBoxLostFocusCommand = new DelegateCommand(SearchCriteriaBoxLostFocus));
            }
        }

        private DelegateCommand _imageSearchCriteriaClearMouseUpCommand;

        public DelegateCommand ImageSearchCriteriaClearMouseUpCommand
        {
            get
            {
                return _imageSearchCriteriaClearMouseUpCommand ?? (_imageSearchCriteriaClearMouseUpCommand = new DelegateCommand(ImageSearchCriteriaClearMouseUp));
            }
        }

        private DelegateCommand _listBoxLoadedCommand;

        public DelegateCommand ListBoxLoadedCommand
        {
            get
            {
                return _listBoxLoadedCommand ?? (_listBoxLoadedCommand = new DelegateCommand(ListBoxLoaded));
            }
        }

        private DelegateCommand<object> _sizeChangedCommand;

        public DelegateCommand<object> SizeChangedCommand
        {
            get
            {
                return _sizeChangedCommand ?? (_sizeChangedCommand = new DelegateCommand<object>(SizeChanged));
            }
        }
        #endregion


        /// <summary>
        /// Order matters here. _dataSource is filled from the corporate contacts, with the URI host
        /// rewrite, before it is bound and wrapped in its default view, and the combo box is built
        /// last with the sort index reset to 0. The contact service handler is attached in the
        /// constructor, so contact changes update the list even before the screen loads.
        /// </summary>
        public CorporateContactsViewModel(EventAggregator eventAggregator)
        {
            Title = Infrastructure.embedded.Strings.CorporateContacts;

            _eventAggregator = eventAggregator;
            _presenceStorageService = Win32ServiceManager.SharedManager.PresenceStorageService;

            // Debounce for scrolling: each scroll change restarts this two-second timer, so
            // presence subscription happens only after scrolling has paused for two seconds.
            scrollerTimer = new DispatcherTimer();
            scrollerTimer.Interval = new TimeSpan(0, 0, 0, 2);
            scrollerTimer.Tick += ScrollerTimer_Tick;

            FirstTimeLoaded = true;
            _dataSource = new MyObservableCollection<Contact>();
            _contactService = Win32ServiceManager.SharedManager.ContactService;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            _historyService = Win32ServiceManager.SharedManager.HistoryService;
            _contactService.onCorporateContactEvent += corporateContactService_onContactEvent;

            LoadLocalContacts(false);

            ListBoxItemsSource = _dataSource;
            _contactsView = CollectionViewSource.GetDefaultView(ListBoxItemsSource);
            _sortingIndex = 0; ConstructComboBox();

            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            // Re-login is handled on a background thread and only refreshes the SIP and account
            // collections, which the scroll and load paths index in parallel.
            _eventAggregator.GetEvent<ReLoginEvent>().Subscribe(ReLoginHandler, ThreadOption.BackgroundThread, false);
            _eventAggregator.GetEvent<CultureChangeEvent>().Subscribe(UpdateTitle);
        }

        private void UpdateTitle()
        {
            Title = Infrastructure.embedded.Strings.CorporateContacts;
        }

        private void ReLoginHandler()
        {
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
        }

        /// <summary>
        /// Shows the empty-list label when the list has no items or is null, because the
        /// null-conditional comparison is false for null.
        /// </summary>
        private void UpdateSearchHintPosition()
        {
            if ((ListBoxItemsSource?.Count > 0))
                EmptyListBoxLabelVisibility = Visibility.Collapsed;
            else
                EmptyListBoxLabelVisibility = Visibility.Visible;
        }
       
        private void ImageSearchCriteriaClearMouseUp()
        {
            ContactsMainViewModel.Instance.SearchCriteriaText = string.Empty;
        }

        private void SearchTimer_Tick()
        {
            ShowContacts(false);
        }

        /// <summary>
        /// Picks one of three cases from the shared search text. Blank text with corporate contacts
        /// present reloads them; blank text with none clears the list and shows the empty label;
        /// any other text starts an LDAP search. wasContactUpdated is passed on so
        /// LoadLocalContacts skips the URI host rewrite when reacting to a contact event.
        /// </summary>
        private void ShowContacts(bool wasContactUpdated)
        {
            if (Util.IsNullOrWhiteSpace(TextBoxSearchCriteriaText) &&
                (_contactService.CorporateContacts.Count > 0))
            {
                _searchItem = string.Empty;
                LoadLocalContacts(wasContactUpdated);
            }

            else if (Util.IsNullOrWhiteSpace(TextBoxSearchCriteriaText) &&
                (_contactService.CorporateContacts.Count == 0))
            {
                EmptyListBoxLabelVisibility = Visibility.Visible;

                _dataSource.Clear();
            }

            else
            {
                // Searches of one or two characters do nothing and leave the current list in
                // place. The length is taken before trimming, so for example "ab " (three
                // characters) passes and searches for "ab".
                if (TextBoxSearchCriteriaText.Length < 3) return;

                _searchItem = TextBoxSearchCriteriaText.Trim().ToLower();
                // _searchItem is set before the thread starts, so the thread's snapshot and the
                // later staleness checks both see this search.
                LoadingVisibility = true;

                // Each search gets its own thread and searches may overlap; the newest _searchItem
                // decides which results are shown.
                var th = new Thread(new ThreadStart(GetLdapContacts));
                th.Start();

            }
        }

        /// <summary>
        /// Runs once after scrolling pauses. It works out which rows are on screen from the pixel
        /// offset and subscribes to presence for them.
        /// </summary>
        private void ScrollerTimer_Tick(object sender, EventArgs e)
        {
            scrollerTimer.Stop();
            Log.Debug("Scroll stopped at vertical offset: " + verticalOffset + " - subscribe to the visible contacts...");

            if (IsVisible)
            {
                ListCollectionView listItemView = _contactsView as ListCollectionView;
                int listItemsOnScreen = (int)(ScreenHeight / 52); // 52px is the height of a single item in the listview.
                int listItemOnTop = (int)(verticalOffset / 52);
                // Example: with ScreenHeight 600 and offset 1040, 11 rows fit and the top row is
                // 20. With 100 items, 100 - 20 = 80 > 11, so the last row is 31 and rows 20 to 31
                // are taken; with 25 items the last row becomes 24.
                int lastVisibleItem = listItemView != null && listItemView.Count - listItemOnTop > listItemsOnScreen ? listItemOnTop + listItemsOnScreen : listItemView.Count - 1;

                List<string> visibleContacts = new List<string>();
                // Each contact contributes at most one URI, the first non-empty one in the order
                // work, work short, mobile, mobile short. Contacts with none of these are skipped.
                for (int i = listItemOnTop; i <= lastVisibleItem; i++)
                {
                    Contact c = (Contact)listItemView.GetItemAt(i);

                    if (!string.IsNullOrEmpty(c.UriStringWork))
                    {
                        visibleContacts.Add(c.UriStringWork);
                    }
                    else if (!string.IsNullOrEmpty(c.UriStringWorkShort))
                    {
                        visibleContacts.Add(c.UriStringWorkShort);
                    }
                    else if (!string.IsNullOrEmpty(c.UriStringMobile))
                    {
                        visibleContacts.Add(c.UriStringMobile);
                    }
                    else if (!string.IsNullOrEmpty(c.UriStringMobileShort))
                    {
                        visibleContacts.Add(c.UriStringMobileShort);
                    }
                }
                foreach (string s in visibleContacts)
                {
                    Log.Info("URI: " + s);
                }

                // The SIP service and account collections are indexed together, so entry i of each
                // must describe the same account.
                for (int i = 0; i < _sipServiceCollection.Count; i++)
                {
                    if (_sipServiceCollection[i].IsActive && _accountServiceCollection[i].PresenceEnabled)
                    {
                        _sipServiceCollection[i].ManageNumbersSubscription(visibleContacts, true);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the sort choices from whether the account at Global.SipAccountNumber has presence
        /// enabled: four entries with Status, three without. The stored sort index is then
        /// reselected, but the sorter on the view is not changed here.
        /// </summary>
        internal void ConstructComboBox()
        {
            bool hasPresence = Win32ServiceManager.SharedManager
                .AccountServiceCollection[Infrastructure.Global.Global.SipAccountNumber]
                .PresenceEnabled;

            _sortingMode = hasPresence
                ? new List<string> { Infrastructure.embedded.Strings.SortingAlphabet,
                    Infrastructure.embedded.Strings.SortingStatus,
                    Infrastructure.embedded.Strings.SortingTitle,
                    Infrastructure.embedded.Strings.SortingDepartment }
                : new List<string> { Infrastructure.embedded.Strings.SortingAlphabet,
                    Infrastructure.embedded.Strings.SortingTitle,
                    Infrastructure.embedded.Strings.SortingDepartment };

            ComboBoxItemsSource = _sortingMode;
            ComboBoxSelectedIndex = _sortingIndex;
        }

        /// <summary>
        /// Handles SelectionIndexChangedEvent while the tab is active. A negative index, as when
        /// nothing is selected, is stored as 0, the first entry.
        /// </summary>
        private void ComboBoxSortingCriteriaSelectionChanged(int index)
        {
            ComboBoxSelectedIndex = index;

            _sortingIndex = ComboBoxSelectedIndex >= 0 ? ComboBoxSelectedIndex : 0;
            ListCollectionView listItemView = _contactsView as ListCollectionView;
            // For example, without presence, choosing Department (index 2) builds the sorter with
            // 3; with presence, index 2 is Title and stays 2.
            if (listItemView != null)
            {
                // Without presence the list lacks "Status", so Title and Department sit one index below the sorter's.
                listItemView.CustomSort = new ContactsSorterCorporate(_sortingMode.Count == 3 && _sortingIndex > 0 ? _sortingIndex + 1 : _sortingIndex);
            }
        }

        /// <summary>
        /// Copies the corporate contacts into the bound collection and updates the empty label.
        /// Only a false argument rewrites the URI hosts first. The event paths pass true, so a
        /// contact event does not start another round of host rewrites and ContactUpdate calls.
        /// </summary>
        public void LoadLocalContacts(bool wasContactUpdated)
        {
            if (!wasContactUpdated)
            {
                UpdateRegistrarHost();
            }

            _dataSource.ReplaceRange(_contactService.CorporateContacts);
            UpdateSearchHintPosition();
        }

        /// <summary>
        /// Rewrites the host of all ten URI fields of each non-null corporate contact through
        /// Global.ChangeRemoteUriHost, then stores each contact with ContactUpdate.
        /// </summary>
        private void UpdateRegistrarHost()
        {
            // create a copy of the contact list because it will change by contact update
            List<Contact> contactList = _contactService.CorporateContacts.ToList();

            foreach (Contact c in contactList)
            {
                if (c != null)
                {
                    c.UriStringWork = Infrastructure.Global.Global.ChangeRemoteUriHost(c.UriStringWork);
                    c.UriStringWorkShort = Infrastructure.Global.Global.ChangeRemoteUriHost(c.UriStringWorkShort);
                    c.UriStringMobile = Infrastructure.Global.Global.ChangeRemoteUriHost(c.UriStringMobile);
                    c.UriStringMobileShort = Infrastructure.Global.Global.ChangeRemoteUriHost(c.UriStringMobileShort);
                    c.UriStringHome = Infrastructure.Global.Global.ChangeRemoteUriHost(c.UriStringHome);
                    c.UriStringAdditional1 = Infrastructure.Global.Global.ChangeRemoteUriHost(c.UriStringAdditional1);
                    c.UriStringAdditional2 = Infrastructure.Global.Global.ChangeRemoteUriHost(c.UriStringAdditional2);
                    c.UriStringAdditional3 = Infrastructure.Global.Global.ChangeRemoteUriHost(c.UriStringAdditional3);
                    c.UriStringAdditional4 = Infrastructure.Global.Global.ChangeRemoteUriHost(c.UriStringAdditional4);
                    c.UriStringAdditional5 = Infrastructure.Global.Global.ChangeRemoteUriHost(c.UriStringAdditional5);

                    _contactService.ContactUpdate(c);
                }
            }
        }

        /// <summary>
        /// Keeps a client that is still connected and otherwise creates a new one. If the
        /// constructor throws, the error is logged and _ldapClient keeps its previous value, so
        /// callers check IsConnected afterwards.
        /// </summary>
        private void ConnectLdap()
        {
            if (_ldapClient != null && _ldapClient.IsConnected())
                return;

            try
            {
                _ldapClient = new LdapConnect();
            }
            catch (Exception ex)
            {
                Log.Error("ScreenCorporateContacts: ConnectLdap: " + ex);
            }
        }

        /// <summary>
        /// Runs on a worker thread. The search text is captured before connecting, because
        /// _searchItem can change while the connection is being made.
        /// </summary>
        private void GetLdapContacts()
        {
            string thisSearch = _searchItem;
            ConnectLdap();
            if (_ldapClient != null && _ldapClient.IsConnected())
            {
                PresentContacts(thisSearch);
            }
            else
            {
                // No directory to search: the loading indicator set by ShowContacts is cleared.
                Application.Current.Dispatcher.BeginInvoke(new ThreadStart(delegate { LoadingVisibility = false; }));
            }
        }

        private void PresentContacts(string thisSearch)
        {
            // Results are fetched only if no newer search started while connecting, and shown only
            // if none started while fetching.
            if (thisSearch == _searchItem)
            {
                // The directory lookup runs on the worker thread. Only the list update below is
                // posted to the UI thread, since the bound collection and properties belong to
                // that thread.
                MyObservableCollection<Contact> ldapContacts = _ldapClient.GetContactsList(thisSearch);

                Application.Current.Dispatcher.BeginInvoke(new ThreadStart(delegate
                {
                    // A newer search started while these results were fetched; its own results
                    // will be shown instead.
                    if (thisSearch != _searchItem)
                    {
                        return;
                    }
                    _dataSource.ReplaceRange(ldapContacts);
                    UpdateSearchHintPosition();
                    EmptyListBoxLabelVisibility = ListBoxItemsSource.Count > 0 ? Visibility.Collapsed : Visibility.Visible;

                    // The loading indicator is cleared whether or not any contacts came back.
                    if (_dataSource != null)
                    {
                        if (_dataSource.Count < 1)
                        {
                            LoadingVisibility = false;
                        }
                        else
                        {
                            LoadingVisibility = false;
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Updates the empty label and re-applies the view's sorting to the current items.
        /// </summary>
        public void Refresh()
        {
            EmptyListBoxLabelVisibility = ListBoxItemsSource.Count > 0 ? Visibility.Collapsed : Visibility.Visible;

            _contactsView?.Refresh();
        }

        /// <summary>
        /// Called on every screen load. Rebuilding the combo box picks up the current values of the
        /// sort name strings.
        /// </summary>
        public void UpdateStrings()
        {
            ConstructComboBox();
            Refresh();
        }

        /// <summary>
        /// Reacts only to added, updated and deleted contacts. With no search, or with the search
        /// equal to the lowercased localized Search text, the list is rebuilt from local contacts;
        /// otherwise the current LDAP search is repeated on a new thread. Both ShowContacts and
        /// LoadLocalContacts are given true here, so the URI host rewrite is skipped.
        /// </summary>
        private void corporateContactService_onContactEvent(object sender, ContactEventArgs e)
        {
            if (e.Type != ContactEventTypes.CONTACT_ADDED &&
                e.Type != ContactEventTypes.CONTACT_UPDATED &&
                e.Type != ContactEventTypes.CONTACT_DELETED)
            {
                return;
            }

            if (string.IsNullOrEmpty(_searchItem) || _searchItem.Equals(Infrastructure.embedded.Strings.Search.ToLower()))
            {
                ShowContacts(true);
            }
            else
            {
                var th = new Thread(new ThreadStart(GetLdapContacts));
                th.Start();
            }

            if (string.IsNullOrEmpty(_searchItem))
            {
                LoadLocalContacts(true);
            }
        }

        /// <summary>
        /// Re-reads the service references so they match the shared manager's current objects. It
        /// also reports the screen view to HockeyApp and marks the screen visible for the scroller
        /// timer.
        /// </summary>
        private void ScreenLoaded()
        {
            _contactService = Win32ServiceManager.SharedManager.ContactService;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            _historyService = Win32ServiceManager.SharedManager.HistoryService;
            _presenceStorageService = Win32ServiceManager.SharedManager.PresenceStorageService;

            var dict = new Dictionary<string, string>
            {
                { "screen_name", "ScreenCorporateContacts" }
            };
            HockeyApp.SendEvent(HockeyApp.EVENT_SCREEN, dict);

            Log.Debug("Loaded");
            IsVisible = true;

            // Until the list box reports Loaded, each load opens the LDAP connection on a worker
            // thread ahead of the first search. The corporate presence subscription is sent once
            // per instance, to each active, presence-enabled account.
            if (FirstTimeLoaded)
            {
                ThreadStart start = delegate () { ConnectLdap(); };
                var th = new Thread(start);
                th.Start();

                if (!CorporateSubscribed)
                {
                    // The loop is bounded by the account count and indexes the SIP collection with
                    // the same i.
                    for (int i = 0; i < _accountServiceCollection.Count; i++)
                    {
                        if (_sipServiceCollection[i].IsActive && _accountServiceCollection[i].PresenceEnabled)
                        {
                            _sipServiceCollection[i].SubscribeToCorporate(true);
                        }
                    }
                    CorporateSubscribed = true;
                }
            }

            SearchCriteriaBoxLostFocus();
            UpdateStrings();
        }

        /// <summary>
        /// Clears the visible flag, so a pending scroller tick does not subscribe, and closes the
        /// directory connection. When no client exists the call throws and the exception is only
        /// logged.
        /// </summary>
        private void ScreenUnloaded()
        {
            Log.Debug("UnLoaded");
            IsVisible = false;

            try
            {
                _ldapClient.CloseConnection();
            }
            catch (Exception ex)
            {
                Log.Error("No LDAP Connection to close then unloading corporate contact screen" + ex);
            }
        }

        private void SearchCriteriaBoxGotFocus()
        {
        }

        private void SearchCriteriaBoxLostFocus()
        {
        }

        /// <summary>
        /// Called from the view for every scroll change. Stopping and restarting the timer resets
        /// its two-second interval, so only the last offset of a scroll burst is used.
        /// </summary>
        public void ListBoxScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            Log.Debug("CORPORATE CONTACTS SCROLL CHANGED!!!");
            verticalOffset = e.VerticalOffset;

            if (scrollerTimer.IsEnabled)
            {
                scrollerTimer.Stop();
            }
            scrollerTimer.Start();
        }

        /// <summary>
        /// Ends the first-load phase, so later ScreenLoaded calls skip the LDAP pre-connect and
        /// subscription block.
        /// </summary>
        private void ListBoxLoaded()
        {
            FirstTimeLoaded = false;
        }

        /// <summary>
        /// The argument must be a boxed Size; any other type throws InvalidCastException. Only the
        /// height is kept, for the visible-row count.
        /// </summary>
        private void SizeChanged(object args)
        {
            Size size = (Size)args;
            ScreenHeight = size.Height;
        }

        protected override void Navigate(String path)
        {
        }

        public event EventHandler IsActiveChanged;
        private bool _isActive;

        /// <summary>
        /// Prism sets this when the tab becomes active or inactive. Activation subscribes to sort
        /// and search events on the UI thread, announces the corporate tab through
        /// ComboBoxChangedEvent and restores the saved search text. Deactivation removes both
        /// subscriptions and saves the current text.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {

                SetProperty(ref _isActive, value);
                if(value == true)
                {
                    // Tokens are kept so deactivation can unsubscribe exactly these handlers; the
                    // false argument keeps only weak references to them.
                    indexSubToken = _eventAggregator.GetEvent<SelectionIndexChangedEvent>().Subscribe(ComboBoxSortingCriteriaSelectionChanged, ThreadOption.UIThread, false);
                    textChangedSubToken = _eventAggregator.GetEvent<TextChangedEvent>().Subscribe(SearchTimer_Tick, ThreadOption.UIThread, false);

                    _eventAggregator.GetEvent<ComboBoxChangedEvent>().Publish(ComboBoxChangedEvent.FromCorporateContacts);

                    // tempSearch starts empty and takes the shared text on each deactivation, so
                    // the first activation writes an empty search and a null saved text is written
                    // as empty.
                    if (tempSearch != null) 
                    {
                        ContactsMainViewModel.Instance.SearchCriteriaText = tempSearch;
                    }
                    else
                    {
                        ContactsMainViewModel.Instance.SearchCriteriaText = string.Empty;
                    }

                    return;
                }

                if (indexSubToken != null) { _eventAggregator.GetEvent<SelectionIndexChangedEvent>().Unsubscribe(indexSubToken); }
                if (textChangedSubToken != null) { _eventAggregator.GetEvent<TextChangedEvent>().Unsubscribe(textChangedSubToken); }
                // Saved after unsubscribing, so text typed on other tabs does not run this tab's
                // search and is replaced by the saved text on return.
                tempSearch = ContactsMainViewModel.Instance.SearchCriteriaText;
            }
        }
    }
}
