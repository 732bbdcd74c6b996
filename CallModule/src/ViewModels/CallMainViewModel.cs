/*
 * Drives the call history screen. One history list, chosen by media type, is copied into an
 * observable collection, and that collection's default view is filtered by the combo box's status
 * and media masks and a case-insensitive search on name or number. History service events are
 * marshalled to the dispatcher thread and reload the list, and UpdateOngoingCalls events reload
 * the active sessions. Each scroll restarts a two-second timer. When it fires, the rows estimated
 * to be on screen become SIP URIs, which are subscribed on each active SIP service whose account
 * has presence enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using BogheCore;
using BogheCore.Events;
using BogheCore.Model;
using static BogheCore.Model.Configuration;
using static BogheCore.Model.HistoryEvent;
using BogheCore.Services;
using BogheCore.Sip;
using BogheCore.Utils;
using CallModule.Events;
using CallModule.Model;
using Infrastructure;
using Infrastructure.BaseClasses;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Infrastructure.embedded;
using log4net;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Application = System.Windows.Application;

namespace CallModule.ViewModels
{
	public class CallMainViewModel : BaseViewModel
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(CallMainViewModel));

		private IHistoryService _historyService;

		private IConfigurationService _configurationService;

		private List<IAccount> _accountServiceCollection;

		private List<ISipService> _sipServiceCollection;

		private IRegionManager _regionManager;

		private IEventAggregator _eventAggregator;

		private ICollectionView _historyView;

		private List<FilterItem> _filterItems;

		private DispatcherTimer scrollerTimer;

		private double verticalOffset;

		/// <summary>
		/// Static, so every instance shares it. ScreenLoaded sets it, and the scroll timer does
		/// nothing while it is false.
		/// </summary>
		public static bool IsVisible;

		/// <summary>
		/// Starts as the all-calls mask, which is the same mask as the first combo entry.
		/// </summary>
		private StatusType _statusToDisplay = StatusType.EVENT_INCOMING | StatusType.EVENT_OUTGOING | StatusType.EVENT_MISSED | StatusType.EVENT_ANSWERED_ELSEWHERE | StatusType.EVENT_UNPROCESSED;

		/// <summary>
		/// ComboBoxFilterCriteriaSelectionChanged reloads the source only when this value changes.
		/// </summary>
		private MediaType _mediaTypeToDisplay = MediaType.AudioVideo;

		/// <summary>
		/// UpdateSource replaces its contents, but the instance itself stays bound as
		/// ListBoxItemsSource, so the view created in BindList remains valid.
		/// </summary>
		private MyObservableCollection<HistoryEvent> _currentEvents = new MyObservableCollection<HistoryEvent>();

		private bool _noHistoryVisibility;

		private IEnumerable _listBoxOngoingCallsSource;

		private double _screenHeight = 600.0;

		private bool _firstTimeLoaded = true;

		private IEnumerable _comboBoxFilterCriteriaDataSource;

		private bool imageSearchCriteriaClearVisibility;

		private string textBoxSearchCriteriaText = "";

		private IEnumerable _listBoxItemsSource;

		private FilterItem _comboBoxFilterCriteriaSelectedItem;

		private DelegateCommand comboBoxFilterCriteriaSelectionChangedCommand;

		private DelegateCommand<object> _listBoxScrollChangedCommand;

		private DelegateCommand _listBoxLoadedCommand;

		private DelegateCommand<object> _sizeChangedCommand;

		private DelegateCommand _screenLoadedCommand;

		public bool NoHistoryVisibility
		{
			get
			{
				return _noHistoryVisibility;
			}
			set
			{
				SetProperty(ref _noHistoryVisibility, value, "NoHistoryVisibility");
			}
		}

		public IEnumerable ListBoxOngoingCallsSource
		{
			get
			{
				return _listBoxOngoingCallsSource;
			}
			set
			{
				SetProperty(ref _listBoxOngoingCallsSource, value, "ListBoxOngoingCallsSource");
			}
		}

		public double ScreenHeight
		{
			get
			{
				return _screenHeight;
			}
			set
			{
				SetProperty(ref _screenHeight, value, "ScreenHeight");
			}
		}

		public bool FirstTimeLoaded
		{
			get
			{
				return _firstTimeLoaded;
			}
			set
			{
				SetProperty(ref _firstTimeLoaded, value, "FirstTimeLoaded");
			}
		}

		public IEnumerable ComboBoxFilterCriteriaDataSource
		{
			get
			{
				return _comboBoxFilterCriteriaDataSource;
			}
			set
			{
				SetProperty(ref _comboBoxFilterCriteriaDataSource, value, "ComboBoxFilterCriteriaDataSource");
			}
		}

		public bool ImageSearchCriteriaClearVisibility
		{
			get
			{
				return imageSearchCriteriaClearVisibility;
			}
			set
			{
				SetProperty(ref imageSearchCriteriaClearVisibility, value, "ImageSearchCriteriaClearVisibility");
			}
		}

		public string TextBoxSearchCriteriaText
		{
			get
			{
				return textBoxSearchCriteriaText;
			}
			set
			{
				SetProperty(ref textBoxSearchCriteriaText, value, "TextBoxSearchCriteriaText");
				// Runs on every assignment, even when the text is unchanged, because it sits
				// outside SetProperty's change check.
				TextBoxSearchCriteriaTextChanged();
			}
		}

		public IEnumerable ListBoxItemsSource
		{
			get
			{
				return _listBoxItemsSource;
			}
			set
			{
				SetProperty(ref _listBoxItemsSource, value, "ListBoxItemsSource");
			}
		}

		public FilterItem ComboBoxFilterCriteriaSelectedItem
		{
			get
			{
				return _comboBoxFilterCriteriaSelectedItem;
			}
			set
			{
				SetProperty(ref _comboBoxFilterCriteriaSelectedItem, value, "ComboBoxFilterCriteriaSelectedItem");
			}
		}

		public DelegateCommand ComboBoxFilterCriteriaSelectionChangedCommand => comboBoxFilterCriteriaSelectionChangedCommand ?? (comboBoxFilterCriteriaSelectionChangedCommand = new DelegateCommand(ComboBoxFilterCriteriaSelectionChanged));

		public DelegateCommand ListBoxLoadedCommand => _listBoxLoadedCommand ?? (_listBoxLoadedCommand = new DelegateCommand(ListBoxLoaded));

		public DelegateCommand<object> SizeChangedCommand => _sizeChangedCommand ?? (_sizeChangedCommand = new DelegateCommand<object>(SizeChanged));

		public DelegateCommand ScreenLoadedCommand => _screenLoadedCommand ?? (_screenLoadedCommand = new DelegateCommand(ScreenLoaded));

		public CallMainViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
		{
			_historyService = Win32ServiceManager.SharedManager.HistoryService;
			_configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
			_accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
			_sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
			_regionManager = regionManager;
			_eventAggregator = eventAggregator;
			LoadListBox();
			SubscribeToEvents();
			_historyService.onHistoryEvent += historyService_onHistoryEvent;
			scrollerTimer = new DispatcherTimer();
			scrollerTimer.Interval = new TimeSpan(0, 0, 0, 2);
			scrollerTimer.Tick += ScrollerTimer_Tick;
			UpdateSource(_mediaTypeToDisplay);
			// BindList creates _historyView, so it must run before the filter is attached below;
			// otherwise the null check would skip attaching the filter.
			BindList();
			ConstructComboBox();
			if (_historyView != null)
			{
				// An event passes only if its status and media flags lie wholly inside the
				// selected masks (ANDing with the mask leaves them unchanged) and the search regex
				// matches its lowercased display name or its number. Any flag outside a mask hides
				// the event.
				_historyView.Filter = delegate(object @event)
				{
					if (!(@event is HistoryEvent historyEvent))
					{
						return false;
					}
					if ((historyEvent.Status & _statusToDisplay) == historyEvent.Status && (historyEvent.MediaType & _mediaTypeToDisplay) == historyEvent.MediaType)
					{
						// Text equal to the placeholder Strings.Search counts as no search term.
						string searchItem = ((TextBoxSearchCriteriaText == Strings.Search) ? string.Empty : TextBoxSearchCriteriaText.ToLower());
						// An event with an empty display name takes the URL-decoded thread name,
						// and the value is written back into the event itself.
						if (string.IsNullOrEmpty(historyEvent.DisplayName.ToLower()) && !string.IsNullOrEmpty(historyEvent.ThreadName))
						{
							historyEvent.DisplayName = HttpUtility.UrlDecode(historyEvent.ThreadName);
						}
						// Events with neither a number nor a display name never pass.
						if (!string.IsNullOrEmpty(historyEvent.Number) || !string.IsNullOrEmpty(historyEvent.DisplayName.ToLower()))
						{
							Regex regex = UriUtils.MakeRegexName(searchItem);
							return regex.IsMatch(historyEvent.DisplayName.ToLower()) || regex.IsMatch(historyEvent.Number);
						}
					}
					return false;
				};
			}
		}

		internal void ConstructComboBox()
		{
			// Five fixed entries are created. The SMS entry is appended only when the account at
			// Global.SipAccountNumber has SMS enabled.
			_filterItems = new List<FilterItem>(new FilterItem[5]
			{
				new FilterItem(Strings.AllCalls, StatusType.EVENT_INCOMING | StatusType.EVENT_OUTGOING | StatusType.EVENT_MISSED | StatusType.EVENT_ANSWERED_ELSEWHERE | StatusType.EVENT_UNPROCESSED, MediaType.AudioVideo),
				new FilterItem(Strings.OutgoingCalls, StatusType.EVENT_OUTGOING, MediaType.AudioVideo),
				new FilterItem(Strings.IncomingCalls, StatusType.EVENT_INCOMING, MediaType.AudioVideo),
				new FilterItem(Strings.AnsweredElsewhere, StatusType.EVENT_ANSWERED_ELSEWHERE, MediaType.AudioVideo),
				new FilterItem(Strings.MissedCalls, StatusType.EVENT_MISSED, MediaType.AudioVideo)
			});
			if (_accountServiceCollection[Global.SipAccountNumber].SmsEnabled)
			{
				_filterItems.Add(new FilterItem(Strings.SMS, StatusType.EVENT_INCOMING | StatusType.EVENT_OUTGOING | StatusType.EVENT_MISSED | StatusType.EVENT_ANSWERED_ELSEWHERE | StatusType.EVENT_UNPROCESSED, MediaType.Sms));
			}
			// Find returns the first AudioVideo entry, which is the all-calls entry, and enables
			// it.
			_filterItems.Find((FilterItem x) => x.Media.Equals(MediaType.AudioVideo)).IsEnabled = true;
			ComboBoxFilterCriteriaDataSource = _filterItems;
			// This assignment does not change _statusToDisplay or _mediaTypeToDisplay; only
			// ComboBoxFilterCriteriaSelectionChanged updates them.
			ComboBoxFilterCriteriaSelectedItem = _filterItems[0];
		}

		private void BindList()
		{
			ListBoxItemsSource = _currentEvents;
			_historyView = CollectionViewSource.GetDefaultView(ListBoxItemsSource);
		}

		private void SubscribeToEvents()
		{
			_eventAggregator.GetEvent<UpdateOngoingCalls>().Subscribe(LoadListBox);
			// Rebuilding on a culture change recreates the entries with the current Strings
			// labels.
			_eventAggregator.GetEvent<CultureChangeEvent>().Subscribe(ConstructComboBox);
		}

		private void LoadListBox()
		{
			ListBoxOngoingCallsSource = MyAVSessionManager.getActiveSessions();
		}

		protected override void Navigate(string path)
		{
			_regionManager?.RequestNavigate("CallContent", path);
		}

		private void historyService_onHistoryEvent(object sender, HistoryEventArgs e)
		{
			if (e.Type != HistoryEventTypes.RESET && e.Type != HistoryEventTypes.ADDED && e.Type != HistoryEventTypes.REMOVING && e.Type != HistoryEventTypes.UPDATED)
			{
				return;
			}
			// Off the dispatcher thread, the same handler is re-posted with its arguments and this
			// call returns. The reload then runs on the thread that owns the bound collection.
			if (Win32ServiceManager.SharedManager.Dispatcher.Thread != Thread.CurrentThread)
			{
				Win32ServiceManager.SharedManager.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EventHandler<HistoryEventArgs>(historyService_onHistoryEvent), sender, e);
			}
			else
			{
				UpdateSource(_mediaTypeToDisplay);
			}
		}

		private void ScrollerTimer_Tick(object sender, EventArgs e)
		{
			// Stopping first makes the timer fire once per pause in scrolling.
			scrollerTimer.Stop();
			Log.Debug("Scroll stopped at vertical offset: " + verticalOffset + " - subscribe to the visible contacts...");
			if (!IsVisible)
			{
				return;
			}
			ListCollectionView view = _historyView as ListCollectionView;
			// For example, a height of 600 and an offset of 1040 give visibleRows 11 and firstRow
			// 20. With 25 items, 25 - 20 <= 11, so lastRow is 24; with 100 items, lastRow is 31.
			int visibleRows = (int)(ScreenHeight / 52.0);
			int firstRow = (int)(verticalOffset / 52.0);
			int lastRow = ((view.Count - firstRow <= visibleRows) ? (view.Count - 1) : (firstRow + visibleRows));
			List<string> uris = new List<string>();
			for (int i = firstRow; i <= lastRow; i++)
			{
				HistoryEvent historyEvent = (HistoryEvent)view.GetItemAt(i);
				if (!string.IsNullOrEmpty(historyEvent.Number))
				{
					uris.Add(UriUtils.GetValidSipUri(historyEvent.Number));
				}
			}
			foreach (string uri in uris)
			{
				Log.Info("URI: " + uri);
			}
			// The same index j is used in both lists, pairing each SIP service with the account at
			// that position.
			for (int j = 0; j < _sipServiceCollection.Count; j++)
			{
				if (_sipServiceCollection[j].IsActive && _accountServiceCollection[j].PresenceEnabled)
				{
					_sipServiceCollection[j].ManageNumbersSubscription(uris, true);
				}
			}
		}

		/// <summary>
		/// Chat loads EventsIm and FileTransfer loads EventsChat. Any other type, including
		/// AudioVideo, loads the full Events list. NoHistoryVisibility reflects the unfiltered
		/// list, not the filtered view.
		/// </summary>
		private void UpdateSource(MediaType type)
		{
			switch (type)
			{
			case MediaType.Chat:
				_currentEvents.ReplaceRange(_historyService.EventsIm);
				break;
			case MediaType.Sms:
				_currentEvents.ReplaceRange(_historyService.EventsSms);
				break;
			case MediaType.FileTransfer:
				_currentEvents.ReplaceRange(_historyService.EventsChat);
				break;
			default:
				_currentEvents.ReplaceRange(_historyService.Events);
				break;
			}
			if (_currentEvents.Count == 0)
			{
				NoHistoryVisibility = true;
			}
			else
			{
				NoHistoryVisibility = false;
			}
		}

		/// <summary>
		/// Re-reads the services, sends a screen event, publishes menu index 3 and marks the screen
		/// visible.
		/// </summary>
		private void ScreenLoaded()
		{
			_historyService = Win32ServiceManager.SharedManager.HistoryService;
			_configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
			_accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
			_sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
			Dictionary<string, string> data = new Dictionary<string, string>();
			data.Add("screen_name", "ScreenHistory");
			HockeyApp.SendEvent(HockeyApp.EVENT_SCREEN, data);
			_eventAggregator.GetEvent<SelectedMenu>().Publish(3);
			Log.Debug("Loaded");
			IsVisible = true;
			// _firstTimeLoaded is cleared by ListBoxLoaded. Until then, missed-event settings are
			// restored from configuration; afterwards, the missed types are cleared, the now-empty
			// list is saved and the flag is reset.
			if (FirstTimeLoaded)
			{
				_historyService.AreMissedEvents = _configurationService.Get(ConfFolder.GUI, ConfEntry.ARE_MISSED_EVENTS, DEFAULT_ARE_MISSED_EVENTS);
				_historyService.MissedEventTypes = StringUtils.GetMediaTypeListFromString(_configurationService.Get(ConfFolder.GUI, ConfEntry.MISSED_EVENT_TYPES, string.Empty));
			}
			else
			{
				_historyService.MissedEventTypes.Clear();
				_configurationService.Set(ConfFolder.GUI, ConfEntry.MISSED_EVENT_TYPES, StringUtils.GetStringFromMediaTypeList(Win32ServiceManager.SharedManager.HistoryService.MissedEventTypes));
				_historyService.AreMissedEvents = false;
			}
			Global.RefreshMissedCalls();
			// Starting the timer here subscribes the visible rows once even if the user never
			// scrolls.
			scrollerTimer.Start();
		}

		private void SizeChanged(object args)
		{
			// The cast requires args to be a boxed Size; any other argument throws.
			Size size = (Size)args;
			ScreenHeight = size.Height;
		}

		public void ListBoxScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			Log.Debug("HISTORY SCROLL CHANGED!!!");
			verticalOffset = e.VerticalOffset;
			// Restarting makes the two-second wait count from the latest scroll.
			if (scrollerTimer.IsEnabled)
			{
				scrollerTimer.Stop();
			}
			scrollerTimer.Start();
		}

		private void ListBoxLoaded()
		{
			_firstTimeLoaded = false;
		}

		private void ComboBoxFilterCriteriaSelectionChanged()
		{
			if (ComboBoxFilterCriteriaSelectedItem != null)
			{
				_statusToDisplay = ComboBoxFilterCriteriaSelectedItem.Status;
				// Only a change of media reloads the source; a change of status only refreshes the
				// filter.
				if (!_mediaTypeToDisplay.Equals(ComboBoxFilterCriteriaSelectedItem.Media))
				{
					_mediaTypeToDisplay = ComboBoxFilterCriteriaSelectedItem.Media;
					UpdateSource(_mediaTypeToDisplay);
				}
				_historyView?.Refresh();
			}
		}

		private void TextBoxSearchCriteriaTextChanged()
		{
			// The clear icon shows for any non-empty text, including the placeholder.
			if (TextBoxSearchCriteriaText == string.Empty)
			{
				ImageSearchCriteriaClearVisibility = false;
			}
			else
			{
				ImageSearchCriteriaClearVisibility = true;
			}
			_historyView?.Refresh();
		}
	}
}
