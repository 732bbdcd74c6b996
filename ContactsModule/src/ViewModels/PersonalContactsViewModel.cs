/*
 * Backs the personal contacts list by showing the contact service's collection through one
 * collection view that is filtered by search text and either grouped or sorted. It also exposes
 * lazily created commands for view events and progress properties for an Exchange contact sync.
 * The constructor hooks the contact service's change and sync events and several aggregator
 * events. Contact changes and sync progress are moved onto the UI dispatcher and end in
 * UpdateSource, which rebinds the list and reinstalls the search filter. IsActive decides when the
 * sort and search-text events are subscribed, and it saves or restores the search text, which
 * lives on the shared ContactsMainViewModel instance.
 */
using System;
using Prism;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using BogheCore;
using BogheCore.Events;
using BogheCore.Events.Contact;
using BogheCore.Model;
using static BogheCore.Model.Configuration;
using BogheCore.Services;
using BogheCore.Utils;
using ContactsModule.Events;
using ContactsModule.Model;
using ContactsModule.Views;
using Infrastructure;
using Infrastructure.BaseClasses;
using Infrastructure.Events;
using Infrastructure.Events.Model;
using Infrastructure.Exchange;
using Infrastructure.Docman;
using Infrastructure.Support;
using Infrastructure.Services.Impl;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using log4net;

namespace ContactsModule.ViewModels{
    public class PersonalContactsViewModel: BaseViewModel, IActiveAware
	{
		#region Default

        readonly private ILog Log = LogManager.GetLogger(typeof(PersonalContactsViewModel));
        private IRegionManager _regionManager;

		/// <summary>
		/// Holds the search text while this view is inactive; IsActive copies it out on
		/// deactivation and writes it back on activation.
		/// </summary>
		private string tempSearch = string.Empty;

		private string _searchCriteriaText = string.Empty;
		/// <summary>
		/// Each command below is created on first read and then reused, so bindings that read the
		/// property more than once get the same instance.
		/// </summary>
		public DelegateCommand ScreenLoadedCommand {
			get {
				if (_screenLoadedCommand == null) {
					_screenLoadedCommand = new DelegateCommand(ScreenLoadedCmd);
				}
				return _screenLoadedCommand;
			}
		}
		private DelegateCommand _screenLoadedCommand;

		public DelegateCommand ScreenUnloadedCommand {
			get {
				if (_screenUnloadedCommand == null) {
					_screenUnloadedCommand = new DelegateCommand(ScreenUnloaded);
				}
				return _screenUnloadedCommand;
			}
		}
		private DelegateCommand _screenUnloadedCommand;

		public DelegateCommand ListBoxLoadedCommand {
			get {
				if (_listBoxLoadedCommand == null) {
					_listBoxLoadedCommand = new DelegateCommand(ListBoxLoaded);
				}
				return _listBoxLoadedCommand;
			}
		}
		private DelegateCommand _listBoxLoadedCommand;

		public DelegateCommand SearchCriteriaTextChangedCommand {
			get {
				if (_searchCriteriaTextChangedCommand == null) {
					_searchCriteriaTextChangedCommand = new DelegateCommand(SearchCriteriaTextChanged);
				}
				return _searchCriteriaTextChangedCommand;
			}
		}
		private DelegateCommand _searchCriteriaTextChangedCommand;

		private DelegateCommand _comboBoxSelectionChangedCommand;

		public DelegateCommand ScreenContactsFocusedCommand {
			get {
				if (_screenContactsFocusedCommand == null) {
					_screenContactsFocusedCommand = new DelegateCommand(ScreenContactsFocused);
				}
				return _screenContactsFocusedCommand;
			}
		}
		private DelegateCommand _screenContactsFocusedCommand;

		public DelegateCommand ScreenContactsNotFocusedCommand {
			get {
				if (_screenContactsNotFocusedCommand == null) {
					_screenContactsNotFocusedCommand = new DelegateCommand(ScreenContactsNotFocused);
				}
				return _screenContactsNotFocusedCommand;
			}
		}
		private DelegateCommand _screenContactsNotFocusedCommand;

		public DelegateCommand ImageSearchMouseUpCommand {
			get {
				if (_imageSearchMouseUpCommand == null) {
					_imageSearchMouseUpCommand = new DelegateCommand(ImageSearchMouseUp);
				}
				return _imageSearchMouseUpCommand;
			}
		}
		private DelegateCommand _imageSearchMouseUpCommand;

		public DelegateCommand ClearSearchTextCommand {
			get {
				if (_clearSearchTextCommand == null) {
					_clearSearchTextCommand = new DelegateCommand(ClearSearchText);
				}
				return _clearSearchTextCommand;
			}
		}
		private DelegateCommand _clearSearchTextCommand;

		private EventAggregator _eventAggregator;

		private Visibility _emptyListBoxLabelVisibility;
		private bool _syncProgressBarVisibility;
		private int _syncProgressBarValue;
		private string _syncProgressBarText;
		private Thickness _listBoxBorder;
		private int _comboBoxSelectedIndex;
		private IEnumerable _comboBoxItemsSource;
		private MyObservableCollection<Contact> _listBoxItemSource;
		private ICollectionView _contactsView;
		private MyObservableCollection<Contact> _dataSource;
		private DataTemplate _listBoxItemTemplate;

		public Visibility EmptyListBoxLabelVisibility {
			get { return _emptyListBoxLabelVisibility; }
			set { SetProperty(ref _emptyListBoxLabelVisibility, value); }
		}

		public bool SyncProgressBarVisibility {
			get { return _syncProgressBarVisibility; }
			set { SetProperty(ref _syncProgressBarVisibility, value); }
		}
		public int SyncProgressBarValue {
			get { return _syncProgressBarValue; }
			set { SetProperty(ref _syncProgressBarValue, value); }
		}
		public string SyncProgressBarText {
			get { return _syncProgressBarText; }
			set { SetProperty(ref _syncProgressBarText, value); }
		}

		public Thickness ListBoxBorder {
			get { return _listBoxBorder; }
			set { SetProperty(ref _listBoxBorder, value); }
		}
		
		public int ComboBoxSelectedIndex {
			get { return _comboBoxSelectedIndex; }
			set { SetProperty(ref _comboBoxSelectedIndex, value); }
		}
		public IEnumerable ComboBoxItemsSource {
			get { return _comboBoxItemsSource; }
			set { SetProperty(ref _comboBoxItemsSource, value); }
		}

		/// <summary>
		/// The getter reads the search text from the shared ContactsMainViewModel instance, never
		/// from the backing field; null comes back as an empty string so the filter can call
		/// ToLower on it.
		/// </summary>
		public string SearchCriteriaText {
			get { return ContactsMainViewModel.Instance.SearchCriteriaText ?? string.Empty; }
			set { SetProperty(ref _searchCriteriaText, value); }
		}
		
		
		public MyObservableCollection<Contact> ListBoxItemSource {
			get { return _listBoxItemSource; }
			set { SetProperty(ref _listBoxItemSource, value); }
		}
		public ICollectionView ContactsView {
			get { return _contactsView; }
			set { SetProperty(ref _contactsView, value); }
		}
		public MyObservableCollection<Contact> DataSource {
			get { return _dataSource; }
			set { SetProperty(ref _dataSource, value); }
		}
		
		public DataTemplate ListBoxItemTemplate {
			get { return _listBoxItemTemplate; }
			set { SetProperty(ref _listBoxItemTemplate, value); }
		}
		
		private List<string> _sortingMode;
		/// <summary>
		/// Static, so the sort choice is shared by every instance of this view model; the
		/// constructor resets it to 0 before building the combo box.
		/// </summary>
		private static int _sortingIndex;

		private IContactService _contactService;
		private IConfigurationService _configurationService;

		#endregion
		
		private SubscriptionToken indexSubToken;
		private SubscriptionToken textChangedSubToken;

		public PersonalContactsViewModel(EventAggregator eventAggregator)
		{
			_firstTimeLoaded = true;
			Title = BogheCore.Utils.ResourceUtils.GetString("Strings", "PersonalContacts");
			_eventAggregator = eventAggregator;
			_contactService = Win32ServiceManager.SharedManager.ContactService;
			_configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
			_contactService.onContactEvent += new EventHandler<ContactEventArgs>(contactService_onContactEvent);
			_contactService.onExchangeSyncEvent += ContactServiceOnOnExchangeSyncEvent;
			
			// UpdateSource must run before Refresh, because Refresh reads ListBoxItemSource.Count
			// and the list is only assigned there.
			UpdateSource();
			_eventAggregator.GetEvent<RefreshPersonalContactsEvent>().Subscribe(Refresh);
			_eventAggregator?.GetEvent<MasterOpenCloseEvent>().Subscribe(ShowHideErrorLabel);
			_eventAggregator?.GetEvent<ContactsDetailsOpenCloseEvent>().Subscribe(ShowHideErrorLabel);
	        _eventAggregator.GetEvent<CultureChangeEvent>().Subscribe(UpdateTitle);

			Refresh();
			_sortingIndex = 0;
			ConstructComboBox();
		}

		private void UpdateTitle()
		{
			Title = Infrastructure.embedded.Strings.PersonalContacts;
		}
		/// <summary>
		/// The empty-list label is hidden only when there is at least one contact and
		/// ContactsMain.windowStatus is not 3; otherwise it is shown.
		/// </summary>
		public void Refresh() {
			EmptyListBoxLabelVisibility = ListBoxItemSource.Count > 0 && ContactsMain.windowStatus != 3 ? Visibility.Collapsed : Visibility.Visible;
			_contactsView?.Refresh();
		}
		public void ShowHideErrorLabel(int type) {
			// A value of 1 for type hides the empty label even when the list is empty.
			EmptyListBoxLabelVisibility = ListBoxItemSource.Count > 0 || 1 == type ? Visibility.Collapsed : Visibility.Visible;
		}

		protected override void Navigate(string path) {
		}

		internal void ConstructComboBox() {
			_sortingMode = new List<string>(new string[] {
				Infrastructure.embedded.Strings.SortingGroup,
				Infrastructure.embedded.Strings.SortingAlphabet,
				Infrastructure.embedded.Strings.SortingTitle,
				Infrastructure.embedded.Strings.SortingEnterprise,
				Infrastructure.embedded.Strings.SortingDepartment
			});
			ComboBoxItemsSource = _sortingMode;
			ComboBoxSelectedIndex = _sortingIndex;
		}

		/// <summary>
		/// A negative index, such as -1 when the combo box has no selection, is treated as 0. Index
		/// 0 groups the view by GroupSortingIndex; any other index drops grouping and sorts by
		/// DisplayName ascending.
		/// </summary>
		private void ComboBoxSelectionChanged(int index) {
			ComboBoxSelectedIndex = index;
			_sortingIndex = ComboBoxSelectedIndex >= 0 ? ComboBoxSelectedIndex : 0;
			var listCollectionView = _contactsView as ListCollectionView;
			if (_sortingIndex == 0) {
				_contactsView.SortDescriptions.Clear();
				_contactsView.GroupDescriptions.Clear();
				_contactsView.GroupDescriptions.Add(new PropertyGroupDescription("GroupSortingIndex"));
			} else {
				_contactsView.SortDescriptions.Clear();
				_contactsView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
				_contactsView.GroupDescriptions.Clear();
			}

			// When the view is a ListCollectionView, ContactsSorter with the chosen index takes
			// over ordering; setting CustomSort clears the SortDescriptions that were just added.
			if (listCollectionView != null) {
				listCollectionView.CustomSort = new ContactsSorter(_sortingIndex);
			}
		}

		private void SearchCriteriaTextChanged() {
			_contactsView.Refresh();
		}

		private void ImageSearchMouseUp() {

		}

		
		private void contactService_onContactEvent(object sender, ContactEventArgs e) {
			// Contact events can be raised off the UI thread, so the handler queues itself on the
			// dispatcher with the same arguments and returns. Only the dispatcher pass touches the
			// view.
			if (Application.Current.Dispatcher.Thread != Thread.CurrentThread) {
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EventHandler<ContactEventArgs>(contactService_onContactEvent), sender, e);
				return;
			}
			// The current sort is applied again for every contact event. The source is rebuilt
			// only for Created, Modified and Deleted events.
			ComboBoxSelectionChanged(_sortingIndex);
			if(e.Type != ContactEventTypes.Created && e.Type != ContactEventTypes.Modified && e.Type != ContactEventTypes.Deleted){return;}
			UpdateSource();
		}
		
		/// <summary>
		/// The handler is removed from the old collection before the swap, so each refresh leaves
		/// at most one handler on the current collection. Removal with a new delegate works because
		/// delegates with the same method and target compare equal.
		/// </summary>
		private void UpdateSource() {
			if (DataSource != null) {
				DataSource.onItemPropChanged -= new EventHandler<StringEventArgs>(dataSource_onItemPropChanged);
			}
			DataSource = _contactService.Contacts;
			DataSource.onItemPropChanged += new EventHandler<StringEventArgs>(dataSource_onItemPropChanged);
			
			ListBoxItemSource = DataSource;
			// GetDefaultView returns the same view for the same collection, so this filter and the
			// sort set in ComboBoxSelectionChanged apply to every binding that uses the default
			// view.
			_contactsView = CollectionViewSource.GetDefaultView(ListBoxItemSource);
			_contactsView.Filter = (c) => {
				var contact = c as Contact;
				// The search term is read again for each contact on every refresh. The localized
				// Search placeholder counts as no search, and text is lowercased so name, company
				// and department match regardless of case. Phone numbers are checked with a plain
				// Contains on the term.
				_searchItem = SearchCriteriaText == Infrastructure.embedded.Strings.Search ? string.Empty : SearchCriteriaText.ToLower();
				var regex = UriUtils.MakeRegexName(_searchItem);
				try {
					return contact != null &&
					       (regex.IsMatch(contact.DisplayName.ToLower()) ||
					        regex.IsMatch(contact.Company.ToLower()) ||
					        regex.IsMatch(contact.Department.ToLower()) ||
					        contact.MobilePhone.Contains(_searchItem) ||
					        contact.Work1Phone.Contains(_searchItem) ||
					        contact.HomePhone.Contains(_searchItem));
				} catch {
					// Any exception hides the contact. For example, a null DisplayName throws on
					// ToLower and lands here instead of breaking the whole view.
					return false;
				}
			};
			Refresh();
		}
		
		private void dataSource_onItemPropChanged(object sender, StringEventArgs e) {
			if (_contactsView != null) {
				_contactsView.Refresh();
			}
		}

		/// <summary>
		/// True until ListBoxLoaded has run once; only later loads reset ListBoxBorder to zero
		/// thickness.
		/// </summary>
		private bool _firstTimeLoaded;
		private string _searchItem;

		private void ClearSearchText() {
			ContactsMainViewModel.Instance.SearchCriteriaText = string.Empty;
		}

		private void ScreenContactsFocused() {

		}

		private void ScreenContactsNotFocused() {

		}

		private void ListBoxLoaded() {
			if (!_firstTimeLoaded) {
				try {
					ListBoxBorder = new Thickness(0);
				} catch (Exception ex) {
					Console.WriteLine(ex.ToString());
				}
			}
			_firstTimeLoaded = false;
		}

		private void ScreenUnloaded()
		{
			// Saves the current Exchange sync state under EXCHANGE_SYNC_HASH, so the next
			// SyncExchangeContacts takes the incremental branch and seeds ExchangeWebService with
			// it.
			_configurationService.Set(ConfFolder.General, ConfEntry.EXCHANGE_SYNC_HASH,ExchangeWebService.Instance.SyncState);
		}

		private void ScreenLoadedCmd() {
			// The services are fetched again from the shared manager on every load, replacing the
			// ones taken in the constructor.
			_contactService = Win32ServiceManager.SharedManager.ContactService;
			_configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
			Dictionary<string, string> screen = new Dictionary<string, string>();
			screen.Add("screen_name", "ScreenContacts");
			HockeyApp.SendEvent(HockeyApp.EVENT_SCREEN, screen);
			
			Log.Debug("Loaded");

			// After a screen event is sent and logged, the load may start an Exchange sync.
			SyncExchangeIfPossible();
		}

		private void SyncExchangeIfPossible() {
			var hasToSync =_configurationService.Get(ConfFolder.GUI, ConfEntry.SyncWithExchangeIsChecked, Constants.SyncWithMicrosoftExchange);
			// Syncs only when the SyncWithMicrosoftExchange constant is true and the stored GUI
			// setting, which defaults to that constant, is also true.
			if(!Constants.SyncWithMicrosoftExchange || !hasToSync){return;}
			SyncExchangeContacts();
		}

		private void ShowExchangeCredsPopup()
		{
			// The popup is created once and reused on later calls.
			if (exchangeCreds == null) {
				exchangeCreds = new ExchangeCredentialsPopup();
			}
			string savedUserName = _configurationService.Get(ConfFolder.GUI, ConfEntry.SavedUserNameExchange, string.Empty);
			if (exchangeCreds == null || exchangeCreds.IsLoaded || savedUserName.Equals(ExchangeCredentialsPopup.NeverAsk) || !savedUserName.Equals(string.Empty)) {
				//Si ya está siendo visualizada o si no se necesita no la mostramos de nuevo.
				return;
			}
			try {
				exchangeCreds.ShowDialog();
			} catch (Exception ex) {
				//IGNORAR
			}
		}

		ExchangeCredentialsPopup exchangeCreds;

		/// <summary>
		/// Set while SyncExchangeContacts is inside its body; a call made while it is set skips
		/// straight to refreshing the view.
		/// </summary>
		private bool syncing;

		/// <summary>
		/// Returns early when the saved mail or password is empty or equals the NeverAsk marker.
		/// With no stored sync hash, it fetches all Exchange contacts and stores an empty hash. Any
		/// stored value, even an empty one, takes the incremental branch on the next call.
		/// </summary>
		private void SyncExchangeContacts() {
			if (!syncing) {
				syncing = true;
				var hashSync = _configurationService.Get(ConfFolder.General, ConfEntry.EXCHANGE_SYNC_HASH, (string) null);
				var mail = _configurationService.Get(ConfFolder.GUI, ConfEntry.SavedUserNameExchange, (string) null);
				var password = _configurationService.Get(ConfFolder.USER, ConfEntry.exchangePass, (string) null);
				if (string.IsNullOrEmpty(mail) || string.IsNullOrEmpty(password) || mail.Equals(ExchangeCredentialsPopup.NeverAsk) || password.Equals(ExchangeCredentialsPopup.NeverAsk)) {
					syncing = false;
					return;
				}
				if (hashSync == null) {
					_contactService.GetExchangeContacts(mail, mail, password);
					if (!_configurationService.Set(ConfFolder.General, ConfEntry.EXCHANGE_SYNC_HASH, "")) {
						Log.Error("Error writing to GENERAL - EXCHANGE_SYNC_HASH");
					}
				} else {
					// Seeds ExchangeWebService with the saved state before the incremental sync,
					// and ScreenUnloaded writes the updated state back.
					ExchangeWebService.Instance.SyncState = _configurationService.Get(ConfFolder.General, ConfEntry.EXCHANGE_SYNC_HASH, (string) null);
					_contactService.SyncExchangeContacts(mail, mail, password);
				}
			}
			// The view is refreshed on every path that reaches here, and the flag is cleared at
			// the end.
			_contactsView.Refresh();
			syncing = false;
		}

		private void ContactServiceOnOnExchangeSyncEvent(object sender, ContactSyncEventArgs data)
		{
			Application.Current.Dispatcher.Invoke(() => {
				// For example, 37 of 148 contacts processed gives 37/148*100 = 25, and the text
				// reads "37/148". With AllContacts at 0 the bar shows 0, which avoids a division
				// by zero.
				SyncProgressBarValue = data.AllContacts > 0 ? Convert.ToInt32((float) data.ProcessedContacts/(float) data.AllContacts*100f) : 0;
				// Rebuilding the source costs a full rebind, so it runs only on every fifth
				// processed contact (5, 10, 15, ...) and once more when the sync finishes. The bar
				// hides once Finished is true.
				if ((data.ProcessedContacts%5) == 0 || data.Finished) {
					UpdateSource();
				}
				SyncProgressBarText = $"{data.ProcessedContacts}/{data.AllContacts}";
				SyncProgressBarVisibility = !data.Finished;
			});
		}

		#region IActiveAware

		bool _isActive;
		
		public event EventHandler IsActiveChanged;
		public bool IsActive {
			get {
				return _isActive;
			}
			set {
				SetProperty(ref _isActive, value);
				if (value) {
					// Both handlers run on the UI thread and are held without keeping this view
					// model alive. Their tokens are kept so deactivation can unsubscribe them.
					indexSubToken = _eventAggregator.GetEvent<SelectionIndexChangedEvent>().Subscribe(ComboBoxSelectionChanged, ThreadOption.UIThread, false);
					textChangedSubToken =_eventAggregator.GetEvent<TextChangedEvent>().Subscribe(UpdateSource, ThreadOption.UIThread, false);
					_eventAggregator.GetEvent<ComboBoxChangedEvent>().Publish(ComboBoxChangedEvent.FromPersonalContacts);
					// The shared search text is restored from the value saved on the last
					// deactivation; a null saved value becomes an empty string.
					if (tempSearch != null) {
						ContactsMainViewModel.Instance.SearchCriteriaText = tempSearch;
					} else {
						ContactsMainViewModel.Instance.SearchCriteriaText = string.Empty;
					}
				} else {
					if (indexSubToken != null) {
					_eventAggregator.GetEvent<SelectionIndexChangedEvent>().Unsubscribe(indexSubToken);
					}
					if (textChangedSubToken != null) {
						_eventAggregator.GetEvent<TextChangedEvent>().Unsubscribe(textChangedSubToken);
					}
					
					// Saves the shared search text before another view changes it, then rebuilds
					// the source so the list is left with a fresh filter.
					tempSearch = ContactsMainViewModel.Instance.SearchCriteriaText;
					UpdateSource();
				}
			}
		}

		#endregion
	}
}
