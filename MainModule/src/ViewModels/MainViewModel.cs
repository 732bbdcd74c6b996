using BogheCore.Events;
using BogheCore.Model;
using Infrastructure.BaseClasses;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Services;
using Infrastructure.Services.Impl;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;

namespace MainModule.ViewModels
{
    /// <summary>
    /// The main view's menu: opens the module screens in ContentRegion, marks the entry each
    /// screen reports through SelectedMenu, and opens or closes the side list (MasterOpenCloseEvent:
    /// 1 opens, 2 closes). The History entry is marked while there are missed calls not yet looked at; the Chats
    /// entry shows how many incoming messages are unseen.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private int _selectedMenu;
        private bool _masterOpen = true;
        private bool _hasMissedCalls;
        private int _unseenMessages;

        public MainViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, MessagesHelper messagesHelper)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            MenuCommand = new DelegateCommand<string>(path => Navigate(path));
            MasterOpenCloseCommand = new DelegateCommand(ToggleMaster);
            _eventAggregator.GetEvent<SelectedMenu>().Subscribe(menu => SelectedMenu = menu, ThreadOption.UIThread, true);
            Global.MissedCallsChanged += missed => HasMissedCalls = missed;
            MessagesHelper.MessageCountChanged += count => UnseenMessages = count;
            messagesHelper.RefreshMessageCountBubble();
            Win32ServiceManager.SharedManager.HistoryService.onHistoryEvent += (s, e) =>
            {
                if (e.Type == HistoryEventTypes.ADDED && (e.Item as HistoryEvent)?.Status == HistoryEvent.StatusType.Missed)
                {
                    Global.RefreshMissedCalls();
                }
            };
        }

        public DelegateCommand<string> MenuCommand { get; }
        public DelegateCommand MasterOpenCloseCommand { get; }

        /// <summary>
        /// The marked menu entry, 1 to 5 (0: none).
        /// </summary>
        public int SelectedMenu
        {
            get { return _selectedMenu; }
            set { SetProperty(ref _selectedMenu, value); }
        }

        public bool HasMissedCalls
        {
            get { return _hasMissedCalls; }
            set { SetProperty(ref _hasMissedCalls, value); }
        }

        public int UnseenMessages
        {
            get { return _unseenMessages; }
            set { SetProperty(ref _unseenMessages, value); }
        }

        protected override void Navigate(string path)
        {
            _regionManager.RequestNavigate("ContentRegion", path);
        }

        private void ToggleMaster()
        {
            _masterOpen = !_masterOpen;
            _eventAggregator.GetEvent<MasterOpenCloseEvent>().Publish(_masterOpen ? 1 : 2);
        }
    }
}
