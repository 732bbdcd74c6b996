/*
 * Backs the contacts screen's sorting combo box, search box and add-contact action, reaching other
 * views only through Prism events and region navigation. A ComboBoxChangedEvent says which list is
 * active; the view model rebuilds the sorting options for it and records the type, so a later
 * CultureChangeEvent can rebuild them with the new strings. The user's sort choice leaves as
 * SelectionIndexChangedEvent and qualifying search text as TextChangedEvent. A global key hook is
 * attached only while the search box has focus, letting Escape clear the search. The most recently
 * constructed instance is exposed statically.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ContactsModule.Events;
using Infrastructure.BaseClasses;
using Infrastructure.embedded;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Infrastructure.Support.GlobalHooks;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;

namespace ContactsModule.ViewModels {
    public class ContactsMainViewModel : BaseViewModel, INavigationAware {
        private readonly IRegionManager _regionManager;

        private ObservableCollection<string> _sortingOptions;
        /// <summary>
        /// Overwritten by each constructor call, so Instance returns the latest view model, or null
        /// before any is built.
        /// </summary>
        private static ContactsMainViewModel _instance;
        private readonly IEventAggregator _eventAggregator;
        #region commands

        private DelegateCommand _searchBoxGotFocus;
        private DelegateCommand _searchBoxLostFocus;
        private DelegateCommand _comboBoxSortingSelectionChangedCommand;
        private DelegateCommand _addContactCommand;
        private DelegateCommand _screenLoadedDelegateCommand;
        #endregion
        #region Properties

        public static ContactsMainViewModel Instance {
            get { return _instance;}
        }
        public DelegateCommand SearchBoxGotFocus {
            get {
                return _searchBoxGotFocus ?? (_searchBoxGotFocus = new DelegateCommand(ExecuteSearchBoxGotFocus));
            }
        }
        public DelegateCommand SearchBoxLostFocus {
            get {
                return _searchBoxLostFocus ?? (_searchBoxLostFocus = new DelegateCommand(ExecuteSearchBoxLostFocus));
            }
        }
        public DelegateCommand ComboBoxSortingSelectionChangedCommand {
            get {
                return _comboBoxSortingSelectionChangedCommand??(_comboBoxSortingSelectionChangedCommand=new DelegateCommand(ComboBoxSortingSelectionChanged));
            }
        }

        public DelegateCommand AddContactCommand {
            get {
                return _addContactCommand?? (_addContactCommand = new DelegateCommand(AddContact));
            }
        }

        public DelegateCommand ScreenLoadedCommand {
            get {
                return _screenLoadedDelegateCommand?? (_screenLoadedDelegateCommand = new DelegateCommand(ScreenLoaded));
            }
        }

        public bool PersonalVisibility {
            get {
                return _personalVisibility;
            }
            set {
                SetProperty(ref _personalVisibility, value);
            }
        }

        public IList<string> SortingComboBoxDataSource {
            get { return _sortingComboBoxDataSource; }
            set { SetProperty(ref _sortingComboBoxDataSource, value); }
        }

        public int SortingComboBoxSelectedIndex {
            get { return _sortingComboBoxSelectedIndex; }
            set { SetProperty(ref _sortingComboBoxSelectedIndex, value); }
        }
        public string SearchCriteriaText {
            get { return _searchCriteriaText; }
            
            set {
                SetProperty(ref _searchCriteriaText, value);
                // Example: typing "ab" publishes nothing, "abc" publishes; an empty value also
                // publishes, so subscribers react when the box is cleared.
                if (value.Length >= 3 || string.IsNullOrEmpty(value))
                {
                    _eventAggregator.GetEvent<TextChangedEvent>().Publish();
                }
            }
        }

        #endregion
        public ContactsMainViewModel(IRegionManager regionManager, EventAggregator eventAggregator) {
            _instance = this;
            _regionManager = regionManager;

            _eventAggregator = eventAggregator;
            // Delivered on the UI thread because the handler replaces bound properties; the false
            // argument asks Prism to hold the subscriber weakly.
            _eventAggregator.GetEvent<ComboBoxChangedEvent>().Subscribe(ChangeComboBox, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<CultureChangeEvent>().Subscribe(UpdateCombobox);
        }

        /// <summary>
        /// Replays the last list type so option names are rebuilt in the new culture; while
        /// currentType is still -1 the switch matches nothing.
        /// </summary>
        private void UpdateCombobox() {
            ChangeComboBox(currentType);
        }

        private void ScreenLoaded() {


            if (!Constants.AreCorporateContacts) {
                // When corporate contacts are disabled, the corporate tab view is taken out of the
                // tab region each time the screen loads.
                var tab = _regionManager.Regions["ContactsTabControlRegion"];
                // ToList copies the views first, since removing from the region while enumerating
                // it directly would invalidate the enumeration.
                foreach (var view in tab.Views.ToList()) {
                    if (view.GetType() == typeof (Views.CorporateContacts)) {
                        tab.Remove(view);
                    }
                }

            }
            _eventAggregator.GetEvent<SelectedMenu>().Publish(2);

        }

        private void ExecuteSearchBoxLostFocus() {
            // Detaches the handler added on focus; focus and lost-focus must alternate, otherwise
            // the handler would be attached more than once or left attached.
            HookManager.KeyUp-= HookManagerOnKeyUp;
        }
       
        private void ExecuteSearchBoxGotFocus() {
            HookManager.KeyUp+= HookManagerOnKeyUp;
        }

        private void HookManagerOnKeyUp(object sender, System.Windows.Forms.KeyEventArgs keyEventArgs) {

            if (keyEventArgs.KeyCode == System.Windows.Forms.Keys.Escape) {
                // Goes through the property setter, so the empty value also publishes
                // TextChangedEvent.
                SearchCriteriaText = String.Empty;
            }
        }

        /// <summary>
        /// -1 marks that no ComboBoxChangedEvent has arrived yet.
        /// </summary>
        private int currentType=-1;

        private void AddContact() {
            var parameters = new NavigationParameters();
            // Add mode with a null contact tells the ContactEdit view to start an empty contact
            // rather than edit one.
            parameters.Add("type", "AddMode");
            parameters.Add("contact", null);
            _regionManager?.RequestNavigate("ContactsDetailsRegion", "ContactEdit", parameters);
            // After navigation is requested, the details panel is signalled open with the value 1.
            _eventAggregator.GetEvent<ContactsDetailsOpenCloseEvent>().Publish(1);
        }

        private void ChangeComboBox(int type) {
            // Recorded even for values the switch ignores, which then leave the list and
            // visibility unchanged.
            currentType = type;
            switch (type) {
                case ComboBoxChangedEvent.FromPersonalContacts:
                    ConstructComboBoxPersonal();
                    // Visibility is set after the list is built because ConstructComboBoxCorporate
                    // reads it to decide whether to keep the old index.
                    PersonalVisibility = true;
                    break;
                case ComboBoxChangedEvent.FromCorporateContacts:
                    ConstructComboBoxCorporate();
                    PersonalVisibility = false;
                    break;
            }
        }
       
        private void ComboBoxSortingSelectionChanged() {
            // Sends only the raw index; subscribers must read it against whichever list is active,
            // since the same index means different keys in the personal and corporate lists.
            _eventAggregator.GetEvent<SelectionIndexChangedEvent>().Publish(SortingComboBoxSelectedIndex);
        }
        bool _personalVisibility = true;
        IList<string> _sortingComboBoxDataSource;
        int _sortingComboBoxSelectedIndex;
        string _searchCriteriaText;

        /// <summary>
        /// Keeps the selected index when the corporate list is rebuilt (a culture change); coming
        /// from the personal list, whose indices mean other options, it starts at 0.
        /// </summary>
        public void ConstructComboBoxCorporate() {
            var index = PersonalVisibility ? 0 : SortingComboBoxSelectedIndex;
            _sortingOptions = new ObservableCollection<string>(new[] {
                Strings.SortingAlphabet,
                Strings.SortingStatus,
                Strings.SortingTitle,
                Strings.SortingDepartment
            });

            // With presence enabled the status option is offered; without it the corporate list
            // has three entries and status is left out.
            if (
                Win32ServiceManager.SharedManager.AccountServiceCollection[Global.SipAccountNumber]
                    .PresenceEnabled)
            {
                _sortingOptions = new ObservableCollection<string>(new[] {
                Strings.SortingAlphabet,
                Strings.SortingStatus,
                Strings.SortingTitle,
                Strings.SortingDepartment
            });
            }
            else {
                _sortingOptions = new ObservableCollection<string>(new[] {
                Strings.SortingAlphabet,
                Strings.SortingTitle,
                Strings.SortingDepartment
            });
            }

            SortingComboBoxDataSource = _sortingOptions;
            SortingComboBoxSelectedIndex = index;
        }


        public void ConstructComboBoxPersonal() {
            _sortingOptions = new ObservableCollection<string>(new[] {
                Strings.SortingGroup,
                Strings.SortingAlphabet,
                Strings.SortingTitle,
                Strings.SortingEnterprise,
                Strings.SortingDepartment
                
            });

            SortingComboBoxDataSource = _sortingOptions;
            // Always restarts at group sorting, since an index from the corporate list would mean
            // a different option here.
            SortingComboBoxSelectedIndex = 0;
        }

        protected override void Navigate(string path) {
            // Loads the given view into the contacts tab region.
            _regionManager?.RequestNavigate("ContactsTabControlRegion", path);
        }
        public void OnNavigatedTo(NavigationContext navigationContext) {
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) {
            // Returning true makes Prism reuse this existing instance for navigation to its view
            // instead of creating a new one.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext) {
        }
    }
}
