/*
 * Keeps a WPF chat list in step with the history service. It copies a chosen set of history events
 * into one observable collection, publishes it as ListBoxItemsSource, and filters that
 * collection's default view by status flags, media type and search text. Prism events and
 * history-service callbacks refill the collection, and callbacks raised off the UI thread are
 * first re-posted to the shared dispatcher. Two seconds after scrolling stops, it estimates which
 * rows are on screen and asks each active SIP service whose account has presence enabled to
 * subscribe to those rows' numbers. The static IsVisible flag, set by the loaded and unloaded
 * commands, gates that subscription step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using BogheCore;
using BogheCore.Events;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Utils;
using ChatModule.Model;
using Infrastructure;
using Infrastructure.BaseClasses;
using Infrastructure.Events;
using Infrastructure.Events.Model;
using Infrastructure.Global;
using Infrastructure.Services;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using log4net;
using Prism.Commands;
using Prism.Events;

namespace ChatModule.ViewModels
{
    public class ChatMainViewModel : BaseViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ChatMainViewModel));
        private readonly IHistoryService _historyService;
        private readonly List<IAccount> _accountServiceCollection;
        private readonly List<ISipService> _sipServiceCollection;
        private ICollectionView _chatsView;
        private static bool _firstTimeLoaded = false;

        /// <summary>
        /// Debounce timer: each scroll change restarts it, so Tick fires only after two seconds
        /// without scrolling. It reads the last offset stored in verticalOffset.
        /// </summary>
        private DispatcherTimer scrollerTimer;
        private double verticalOffset;

        private bool _imageSearchCriteriaClearVisibility = false;
        public bool ImageSearchCriteriaClearVisibility
        {
            get { return _imageSearchCriteriaClearVisibility; }
            set { SetProperty(ref _imageSearchCriteriaClearVisibility, value); }
        }

        /// <summary>
        /// The filter keeps an event only when every status bit it carries is inside this mask. An
        /// Incoming event passes; an event with any bit outside the mask fails.
        /// </summary>
        private HistoryEvent.StatusType _statusToDisplay =
                            HistoryEvent.StatusType.Missed | HistoryEvent.StatusType.Incoming
                            | HistoryEvent.StatusType.Received | HistoryEvent.StatusType.Outgoing
                            | HistoryEvent.StatusType.OutgoigFailed | HistoryEvent.StatusType.Drafts;

        /// <summary>
        /// Chooses which history list UpdateSource copies. The filter also requires an event's
        /// media bits to be a subset of this value.
        /// </summary>
        private MediaType _mediaTypeToDisplay = MediaType.Messaging;
        /// <summary>
        /// Int32.MinValue means no thread is open. The thread with this id stays listed even when
        /// it has no events.
        /// </summary>
        private int _currentOpenedMessageThreadId = Int32.MinValue;

        /// <summary>
        /// The same instance is used for the whole lifetime. ReplaceRange swaps its contents, so
        /// the bound view and its filter stay attached.
        /// </summary>
        private MyObservableCollection<HistoryEvent> _currentEvents = new MyObservableCollection<HistoryEvent>();

        /// <summary>
        /// Default used until SizeChanged reports a real height. With 52 units per row, 600 gives
        /// 11 rows in ScrollerTimer_Tick.
        /// </summary>
        private double _screenHeight = 600;
        public double ScreenHeight
        {
            get { return _screenHeight; }
            set { SetProperty(ref _screenHeight, value); }
        }

        private IPresenceStorageService _presenceStorageService;

        private IEventAggregator _eventAggregator;

        public ChatMainViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // Refills the messaging list on the UI thread whenever another part of the app
            // publishes a history update.
            _eventAggregator.GetEvent<UpdateMessageHistoryEvent>().Subscribe(() => { UpdateSource(MediaType.Messaging); },
                threadOption: ThreadOption.UIThread);

            // Only records the opened thread id and does not refill the list. The id takes effect
            // on the next UpdateSource, which keeps that thread even while it is empty.
            _eventAggregator.GetEvent<OpenMessagesEvent>().Subscribe(data =>
            {
                _currentOpenedMessageThreadId = data.ThreadId;
            },
                threadOption: ThreadOption.PublisherThread);


            // Reacts only to payload 2. It forgets the open thread and refills, so an empty thread
            // that was open drops out of the list. The subscription is weak and ends once this
            // view model is collected.
            _eventAggregator.GetEvent<ChatDetailsOpenCloseEvent>().Subscribe(eventType =>
            {
                _currentOpenedMessageThreadId = Int32.MinValue;
                UpdateSource(MediaType.Messaging);
            },
    threadOption: ThreadOption.UIThread,
    keepSubscriberReferenceAlive: false, filter: eventType => eventType == 2);

            _presenceStorageService = Win32ServiceManager.SharedManager.PresenceStorageService;

            scrollerTimer = new DispatcherTimer();
            scrollerTimer.Interval = new TimeSpan(0, 0, 0, 2, 0); //2 sec
            scrollerTimer.Tick += ScrollerTimer_Tick;





            _historyService = Win32ServiceManager.SharedManager.HistoryService;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
            _historyService.onHistoryEvent += historyService_onHistoryEvent;

            // The collection is filled before BindList takes its default view. The filter below
            // needs _chatsView, so it has to be attached after BindList.
            UpdateSource(_mediaTypeToDisplay);

            BindList();

            if (_chatsView != null)
                _chatsView.Filter = (@event) =>
                {
                    var historyEvent = @event as HistoryEvent;
                    if (historyEvent == null) return false;

                    string searchItem;
                    // Both tests are subset checks against the masks above. For a messaging
                    // thread, Status must fall inside _statusToDisplay and MediaType inside
                    // _mediaTypeToDisplay.
                    if ((historyEvent.Status & _statusToDisplay) == historyEvent.Status && (historyEvent.MediaType & _mediaTypeToDisplay) == historyEvent.MediaType)
                    {
                        // Matching ignores case: the search text and the display name are both
                        // lowercased.
                        searchItem = TextBoxSearchCriteriaText.ToLower();
                        if ((historyEvent.MediaType & MediaType.Messaging) != 0)
                        {
                            // Messaging threads (each carries its kind: Message, Sms or Chat) with no
                            // display name fall back to the URL-decoded thread name. This writes into
                            // the history event itself.
                            if (string.IsNullOrEmpty(historyEvent.DisplayName.ToLower()))
                            {
                                historyEvent.DisplayName = System.Web.HttpUtility.UrlDecode(historyEvent.ThreadName);
                            }
                            // Overwrites Number with the thread's number list, so search and
                            // presence subscription both work on the thread's numbers.
                            historyEvent.Number = historyEvent.ThreadNumbers;
                        }

                        // An event with neither a number nor a display name is always hidden,
                        // whatever the search text is.
                        if (!string.IsNullOrEmpty(historyEvent.Number) || !string.IsNullOrEmpty(historyEvent.DisplayName.ToLower()))
                        {
                            var regexName = UriUtils.MakeRegexName(searchItem);
                            return regexName.IsMatch(historyEvent.DisplayName.ToLower()) || regexName.IsMatch(historyEvent.Number ?? string.Empty);
                        }
                    }
                    return false;
                };
        }

        private bool _noChatsTextVisibility;
        public bool NoChatsTextVisibility
        {
            get { return _noChatsTextVisibility; }
            set { SetProperty(ref _noChatsTextVisibility, value); }
        }

        private string _textBoxSearchCriteriaText = "";

        public string TextBoxSearchCriteriaText
        {
            get { return _textBoxSearchCriteriaText; }
            set
            {
                SetProperty(ref _textBoxSearchCriteriaText, value);
                textBoxSearchCriteria_TextChanged();
            }
        }

        /// <summary>
        /// Refills _currentEvents from the history list chosen by type. The filter runs on the view
        /// and does not change the contents.
        /// </summary>
        private void UpdateSource(MediaType type)
        {
            switch (type)
            {
                case MediaType.Messaging:

                    // Every item in EventsIm must be a HistoryMessageThread, otherwise the cast
                    // throws. A thread with no events is kept only when it is the open one.
                    var threadsToShow =
                        _historyService.EventsIm.FindAll(
                            e => ((HistoryMessageThread) e).AllEvents.Count > 0 ||
                                 ((HistoryMessageThread) e).ThreadId == _currentOpenedMessageThreadId);
                    _currentEvents.ReplaceRange(threadsToShow);
                    break;
                case MediaType.Sms:
                    _currentEvents.ReplaceRange(_historyService.EventsSms);
                    break;
                case MediaType.Chat:
                    _currentEvents.ReplaceRange(_historyService.EventsChat);
                    break;
                default:
                    _currentEvents.ReplaceRange(_historyService.Events);
                    break;
            }

            // Uses the unfiltered count, so a search that hides every row does not show the
            // no-chats text.
            if (_currentEvents.Count > 0)
            {
                NoChatsTextVisibility = false;
            }
            else
            {
                NoChatsTextVisibility = true;
            }
        }

        private void BindList()
        {
            IEnumerable targetSource = _currentEvents;
            ListBoxItemsSource = targetSource;
            _chatsView = CollectionViewSource.GetDefaultView(ListBoxItemsSource);
        }

        private double _detailColumnActualWidth;

        public double DetailColumnActualWidth
        {
            get { return _detailColumnActualWidth; }
            set { SetProperty(ref _detailColumnActualWidth, value); }
        }

        private IEnumerable _listBoxItemsSource;

        public IEnumerable ListBoxItemsSource
        {
            get { return _listBoxItemsSource; }
            set { SetProperty(ref _listBoxItemsSource, value); }
        }

        public void Refresh()
        {
            if (_chatsView != null)
            {
                
                _chatsView.Refresh();
            }
        }

        /// <summary>
        /// Shows the clear icon only when there is search text, then re-runs the filter against the
        /// new text.
        /// </summary>
        private void textBoxSearchCriteria_TextChanged()
        {
            if (TextBoxSearchCriteriaText == string.Empty)
                ImageSearchCriteriaClearVisibility = false;
            else
                ImageSearchCriteriaClearVisibility = true;

            Refresh();
        }







        public void ListBoxScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            Log.Debug("CHATS SCROLL CHANGED!!!");
            verticalOffset = e.VerticalOffset;
            // Stopping and starting the timer restarts the full two-second interval.
            if (scrollerTimer.IsEnabled) scrollerTimer.Stop();
            scrollerTimer.Start();

        }

        /// <summary>
        /// Static, so every instance shares the same value. The scroll tick skips presence
        /// subscription while it is false.
        /// </summary>
        public static bool IsVisible = false;


        public DelegateCommand ScreenLoadedCommand
        {
            get { return _screenLoadedCommand ?? (_screenLoadedCommand = new DelegateCommand(ScreenLoaded)); }
        }

        public DelegateCommand ScreenUnloadedCommand
        {
            get { return _screenUnloadedCommand ?? (_screenUnloadedCommand = new DelegateCommand(ScreenUnloaded)); }
        }

        
        private DelegateCommand _expandBtClicked;
        public DelegateCommand ExpandBtClicked
        {
            // Forgets the open thread and the global messaging URI, then refills the list so any
            // empty thread that was open disappears.
            get { return _expandBtClicked ?? (_expandBtClicked = new DelegateCommand(() =>
            {
                _currentOpenedMessageThreadId = Int32.MinValue;
                Infrastructure.Global.Global.currentMessagingUri = string.Empty;
                UpdateSource(MediaType.Messaging);
            })); }

        }
        private void ExecuteExpandBtClicked()
        {
            
        }


        private DelegateCommand<object> _sizeChangedCommand;

        public DelegateCommand<object> SizeChangedCommand
        {
            get { return _sizeChangedCommand ?? (_sizeChangedCommand = new DelegateCommand<object>(SizeChanged)); }
        }
        void SizeChanged(object args)
        {
            // The command parameter has to be a boxed Size, otherwise the cast throws.
            var e = (Size)args;
            ScreenHeight = e.Height;
        }

        void ScrollerTimer_Tick(object sender, EventArgs e)
        {
            scrollerTimer.Stop();
            Log.Debug("Scroll stopped at vertical offset: " + verticalOffset + " - subscribe to the visible contacts...");
            if (IsVisible)
            {
                var view = _chatsView as ListCollectionView;
                // Example: ScreenHeight 600 and offset 260 give itemsCount 11 and
                // firstVisibleIndex 5. With 30 rows, 30-5=25>11, so lastVisibleIndex is 16 and
                // rows 5 to 16 are read. With 10 rows, 10-5=5 is not above 11, so the range stops
                // at row 9.
                var itemsCount = (int)(ScreenHeight / 52);
                var firstVisibleIndex = (int)(verticalOffset / 52);
                var lastVisibleIndex = view.Count - firstVisibleIndex > itemsCount
                                     ? firstVisibleIndex + itemsCount : view.Count - 1;
                
                List<string> numbersToSubscribe = new List<string>();
                for (int i = firstVisibleIndex; i <= lastVisibleIndex; i++)
                {
                    var historyEvent = ((HistoryEvent)view.GetItemAt(i));
                    // Rows without a number add nothing; the others are turned into SIP URIs
                    // before subscribing.
                    if (!string.IsNullOrEmpty(historyEvent.Number)) 
                        numbersToSubscribe.Add(UriUtils.GetValidSipUri(historyEvent.Number));
                }
                foreach (string uri in numbersToSubscribe)
                {
                    Log.Info("URI: " + uri);
                }

                // Pairs SIP services with accounts by index, so the account list must have the
                // same order and at least as many entries.
                for (int i = 0; i < _sipServiceCollection.Count; i++)
                {
                    if (_sipServiceCollection[i].IsActive && _accountServiceCollection[i].PresenceEnabled)
                    {
                        _sipServiceCollection[i]
                            .ManageNumbersSubscription(numbersToSubscribe, true);
                    }
                }
            }
        }

        #region UI events

        private DelegateCommand _screenLoadedCommand;
        private DelegateCommand _screenUnloadedCommand;
        /// <summary>
        /// Reloads the presence storage service, reports the screen event and highlights menu 4. It
        /// then marks the screen visible, refills the list and re-runs the filter.
        /// </summary>
        private void ScreenLoaded()
        {
            _presenceStorageService = Win32ServiceManager.SharedManager.PresenceStorageService;
            var dictParams = new Dictionary<string, string>();
            dictParams.Add("screen_name", "ScreenChats");
            HockeyApp.SendEvent(HockeyApp.EVENT_SCREEN, dictParams);
            Log.Debug("Loaded");

            _eventAggregator.GetEvent<SelectedMenu>().Publish(4);
            IsVisible = true;
            UpdateSource(_mediaTypeToDisplay);
            Refresh();
        }

        private void ScreenUnloaded()
        {
            Log.Debug("UnLoaded");
            IsVisible = false;
            Infrastructure.Global.Global.currentMessagingUri = string.Empty;

            // Stops the timer so no presence subscription runs after the screen is gone.
            scrollerTimer.Stop();
        }
        #endregion

        #region HistoryEvents



        //put this method to main thread without wainting
        void historyService_onHistoryEvent(object sender, HistoryEventArgs e)
        {
            // Only complete additions, deletions and clears refill the list; all other history
            // event types are ignored.
            if (e.Type != HistoryEventTypes.HistoryCompleteAdded
                && e.Type != HistoryEventTypes.DELETED
                && e.Type != HistoryEventTypes.CLEARED) return;

            // A call from another thread re-posts this same handler to the dispatcher and returns.
            // The re-posted call passes the thread check and then refills.
            if (Win32ServiceManager.SharedManager.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                Win32ServiceManager.SharedManager.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Normal, new EventHandler<HistoryEventArgs>(historyService_onHistoryEvent),
                    sender, new object[] { e });
                return;
            }
            UpdateSource(_mediaTypeToDisplay);
        }



        #endregion

        #region Navigate

        protected override void Navigate(string path)
        {
        }

        #endregion
    }
}
