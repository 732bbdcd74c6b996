/*
 * Drives one messaging conversation screen: it loads a thread's history, resolves who the
 * participants are, and sends text or files over chat (MSRP), pager messages or SMS. Prism events
 * feed it: OpenMessages sets the thread and participant URIs, and AddEvent appends arriving
 * history entries. The shared history service fills the visible list, and participant contacts
 * come from the corporate directory or, failing that, a background LDAP lookup. Two dispatcher
 * timers poll presence and reload history. SIP invite and MSRP callbacks may arrive on other
 * threads and are marshalled onto the dispatcher thread before they touch view state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using log4net;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Infrastructure.BaseClasses;
using Infrastructure.Global;
using Infrastructure.Services.Impl;
using Microsoft.Win32;
using Infrastructure.Popups;
using BogheCore.Model;
using BogheCore;
using BogheCore.Services;
using BogheCore.Sip;
using System.Windows.Threading;
using System.Threading.Tasks;
using ChatModule.Model;
using ChatModule.Views;
using Infrastructure.Events.Model;
using BogheCore.Sip.Events;
using BogheCore.Services.Impl;
using Infrastructure.Services;
using System.Linq;
using System.Threading;
using System.IO;
using Infrastructure;
using Infrastructure.Support;
using Infrastructure.embedded;
using Infrastructure.Events;
using BogheCore.Events;
using BogheCore.Utils;
using Infrastructure.Enums;

namespace ChatModule.ViewModels
{
	public class ChatViewModel : BaseViewModel
	{
		public static bool isInFocus = false;
		private int _threadId;
		private string _threadName;
		private List<string> _remotePartyUris;
		private bool _prevMessageIncoming;
		private int _numParticipants;
		private bool _isGroup;
		private bool currentlyOpen;
		private MessagesHelper _messagesHelper;
		private IContactService _contactService;
		private IConfigurationService _configurationService;
		/// <summary>
		/// SIP services indexed by account; AccountNumber picks the one used to build sessions and
		/// send messages.
		/// </summary>
		private List<ISipService> _sipServiceCollection;
		/// <summary>
		/// Index into _sipServiceCollection used for every outgoing session; it keeps its default
		/// of zero unless set from inside the assembly.
		/// </summary>
		internal int AccountNumber;
		private List<string> _isTypingContactsUri = new List<string>();
		/// <summary>
		/// Kept index-aligned with _participantContacts and _remotePartyUris, so GetLdapData can
		/// replace entry i in both lists.
		/// </summary>
		private List<string> _participantNames = new List<string>();
		private List<Contact> _participantContacts = new List<Contact>();
		private bool _buttonSendTextEnabled = true;
		private string _textBlockNumberOfCharacters = "";
		private IHistoryService _historyService;
		private MyMsrpSession _chatSession;
		/// <summary>
		/// Outgoing file transfers still open; every access is locked because MSRP callbacks and
		/// the UI thread both touch it.
		/// </summary>
		private List<MyMsrpSession> _fileTransferSessions;
		private IPresenceStorageService _presenceStorageService;
		private IRegionManager _regionManager;
		private IEventAggregator _eventAggregator;
		private bool anonymous;
		private bool _fileTransferVisibility;
		private string _participantName;
		private MediaType _messagingType;
		private string _participantString = string.Empty;
		private MyObservableCollection<HistoryEvent> _historyDataSource = new MyObservableCollection<HistoryEvent>();
		private bool _emoticonsBoxVisibility;
		private string _textBoxInput = "";
		private string _isTypingText;
		private static readonly ILog Log = LogManager.GetLogger(typeof(ChatViewModel));
		private DelegateCommand _screenLoadedCommand;
		private DelegateCommand _screenUnloadedCommand;
		private DelegateCommand _textBoxInputTextChangedCommand;
		private DelegateCommand _emoticonsCommand;
		private DelegateCommand _emoticonsBoxLostFocusCommand;
		private DelegateCommand _emoticonsBoxGotFocusCommand;
		private DelegateCommand _callCommand;
		private DelegateCommand _sendFileCommand;
		private DelegateCommand<string> _emoticonClickCommand;
		private DelegateCommand _sendTextCommand;
		private List<IAccount> _accountServiceCollection;

		public bool FileTransferVisibility
		{
			get
			{
				return this._fileTransferVisibility;
			}
			set
			{
				base.SetProperty<bool>(ref this._fileTransferVisibility, value, "FileTransferVisibility");
			}
		}

		public bool ButtonSendTextEnabled
		{
			get
			{
				return this._buttonSendTextEnabled;
			}
			set
			{
				base.SetProperty<bool>(ref this._buttonSendTextEnabled, value, "ButtonSendTextEnabled");
			}
		}

		public string TextBlockNumberOfCharacters
		{
			get
			{
				return this._textBlockNumberOfCharacters;
			}
			set
			{
				base.SetProperty<string>(ref this._textBlockNumberOfCharacters, value, "TextBlockNumberOfCharacters");
			}
		}

		public string ParticipantName
		{
			get
			{
				return this._participantName;
			}
			set
			{
				base.SetProperty<string>(ref this._participantName, value, "ParticipantName");
			}
		}

		private MyMsrpSession ChatSession
		{
			get
			{
				return this._chatSession;
			}
			// Moves the MSRP event subscription from the old session to the new one, so a replaced
			// or cleared session stops reaching ChatSession_onMsrpEvent.
			set
			{
				if (this._chatSession != null)
				{
					this._chatSession.mOnMsrpEvent -= new EventHandler<MsrpEventArgs>(this.ChatSession_onMsrpEvent);
				}
				if ((this._chatSession = value) != null)
				{
					this._chatSession.mOnMsrpEvent += new EventHandler<MsrpEventArgs>(this.ChatSession_onMsrpEvent);
				}
			}
		}

		public string ParticipantString
		{
			get
			{
				return this._participantString;
			}
			set
			{
				// The value is unescaped before it is shown, so an encoded party string like
				// "a%20b" displays as "a b" and a number's leading plus stays.
				this._participantString = System.Uri.UnescapeDataString(value);
				// ParticipantName is what the view binds to, so this raises its change
				// notification with the unescaped text.
				this.ParticipantName = this._participantString;
				// Only an exact, case-sensitive match of "anonymous" sets the flag, and SendText
				// refuses to send while it is set.
				this.anonymous = this._participantString.Equals("anonymous");
			}
		}

		public MyObservableCollection<HistoryEvent> HistoryDataSource
		{
			get
			{
				return this._historyDataSource;
			}
			set
			{
				this._historyDataSource = value;
			}
		}

		private MediaType MessagingType
		{
			get
			{
				return this._messagingType;
			}
			set
			{
				this._messagingType = value;
			}
		}

		public string TextBoxInput
		{
			get
			{
				return this._textBoxInput;
			}
			set
			{
				base.SetProperty<string>(ref this._textBoxInput, value, "TextBoxInput");
			}
		}

		public bool EmoticonsBoxVisibility
		{
			get
			{
				return this._emoticonsBoxVisibility;
			}
			set
			{
				base.SetProperty<bool>(ref this._emoticonsBoxVisibility, value, "EmoticonsBoxVisibility");
			}
		}

		private int NumParticipants
		{
			get
			{
				return this._numParticipants;
			}
			// Switching to group mode happens at most once: the thread id is recomputed from the
			// current participant string and media type, and history is reloaded. Participants are
			// resolved again on every set, even with one participant.
			set
			{
				this._numParticipants = value;
				if (this._numParticipants > 1)
				{
					if (!this._isGroup)
					{
						this._isGroup = true;
						this._threadId = MessageThreadHelper.GetThreadId(this._participantString, this.MessagingType);
						this.FillData();
					}
				}
				this.ResolveAllParticipants();
			}
		}

		public string IsTypingText
		{
			get
			{
				return this._isTypingText;
			}
			set
			{
				base.SetProperty<string>(ref this._isTypingText, value, "IsTypingText");
			}
		}

		public DelegateCommand ScreenLoadedCommand
		{
			get
			{
				return this._screenLoadedCommand ?? (this._screenLoadedCommand = new DelegateCommand(new Action(this.ScreenLoaded)));
			}
		}

		public DelegateCommand ScreenUnloadedCommand
		{
			get
			{
				return this._screenUnloadedCommand ?? (this._screenUnloadedCommand = new DelegateCommand(new Action(this.ScreenUnloaded)));
			}
		}

		public DelegateCommand TextBoxInputTextChangedCommand
		{
			get
			{
				return this._textBoxInputTextChangedCommand ?? (this._textBoxInputTextChangedCommand = new DelegateCommand(new Action(this.TextBoxInputTextChanged)));
			}
		}

		public DelegateCommand EmoticonsCommand
		{
			get
			{
				return this._emoticonsCommand ?? (this._emoticonsCommand = new DelegateCommand(new Action(this.EmoticonsBoxClick)));
			}
		}

		public DelegateCommand EmoticonsBoxLostFocusCommand
		{
			get
			{
				return this._emoticonsBoxLostFocusCommand ?? (this._emoticonsBoxLostFocusCommand = new DelegateCommand(new Action(this.EmoticonsBoxLostFocus)));
			}
		}

		public DelegateCommand EmoticonsBoxGotFocusCommand
		{
			get
			{
				return this._emoticonsBoxGotFocusCommand ?? (this._emoticonsBoxGotFocusCommand = new DelegateCommand(new Action(this.EmoticonsBoxGotFocus)));
			}
		}

		public DelegateCommand CallCommand
		{
			get
			{
				return this._callCommand ?? (this._callCommand = new DelegateCommand(new Action(this.Call)));
			}
		}

		public DelegateCommand SendFileCommand
		{
			get
			{
				return this._sendFileCommand ?? (this._sendFileCommand = new DelegateCommand(new Action(this.SendFile)));
			}
		}

		public DelegateCommand<string> EmoticonClickCommand
		{
			get
			{
				return this._emoticonClickCommand ?? (this._emoticonClickCommand = new DelegateCommand<string>(new Action<string>(this.EmoticonClick)));
			}
		}

		public DelegateCommand SendTextCommand
		{
			get
			{
				return this._sendTextCommand ?? (this._sendTextCommand = new DelegateCommand(new Action(this.SendText)));
			}
		}

		/// <summary>
		/// Services come from the shared manager; ScreenLoaded fetches them again each time the
		/// view loads.
		/// </summary>
		public ChatViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, MessagesHelper messagesHelper)
		{
			this._eventAggregator = eventAggregator;
			this._regionManager = regionManager;
			this._messagesHelper = messagesHelper;
			this._contactService = Win32ServiceManager.SharedManager.ContactService;
			this._configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
			this._sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
			this._historyService = Win32ServiceManager.SharedManager.HistoryService;
			this._accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
			this._presenceStorageService = Win32ServiceManager.SharedManager.PresenceStorageService;
			this.SubscribeToEvents();
			this._fileTransferSessions = new List<MyMsrpSession>();
			// Only services active at construction get the invite handler; services activated
			// later are not watched by this instance.
			using (List<ISipService>.Enumerator enumerator = this._sipServiceCollection.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ISipService sipService = enumerator.Current;
					if (sipService.IsActive)
					{
						sipService.onInviteEvent += new EventHandler<InviteEventArgs>(this.sipService_onInviteEvent);
					}
				}
			}
			// Presence is polled every 5 seconds, and the direct call below gives an immediate
			// first update without waiting for the first tick.
			DispatcherTimer presenceTimer = new DispatcherTimer();
			presenceTimer.Tick += new EventHandler(this.presenceTimer_Tick);
			presenceTimer.Interval = new TimeSpan(0, 0, 5);
			presenceTimer.Start();
			this.presenceTimer_Tick(null, null);
			// History is reloaded once a minute, which picks up events that did not arrive through
			// RefreshMessage.
			DispatcherTimer historyTimer = new DispatcherTimer();
			historyTimer.Tick += new EventHandler(this.historyTimer_Tick);
			historyTimer.Interval = new TimeSpan(0, 1, 0);
			historyTimer.Start();
			// File transfer visibility follows the account at the global SIP account index, not
			// AccountNumber.
			this.FileTransferVisibility = this._accountServiceCollection[Infrastructure.Global.Global.SipAccountNumber].FileTransferEnabled;
		}

		private void presenceTimer_Tick(object sender, EventArgs e)
		{
			// Presence is shown only for a one-to-one conversation; group or unresolved
			// conversations are skipped.
			if (this._participantContacts == null || this._participantContacts.Count != 1)
			{
				return;
			}
			this.SetPresenceStuff(this._participantContacts[0]);
		}

		private void historyTimer_Tick(object sender, EventArgs e)
		{
			this.FillData();
		}

		/// <summary>
		/// Rebuilds HistoryDataSource from the history service's thread record for _threadId. The
		/// event list is chosen by media type: Sms uses EventsSms, Message and FileTransfer use
		/// EventsIm, and every other type uses EventsChat.
		/// </summary>
		private void FillData()
		{
			HistoryEvent historyEvent;
			switch (this.MessagingType)
			{
			case MediaType.Sms:
				historyEvent = this._historyService.EventsSms.Find((HistoryEvent x) => x != null && x.ThreadId == this._threadId);
				break;
			case MediaType.Message:
			case MediaType.FileTransfer:
				historyEvent = this._historyService.EventsIm.Find((HistoryEvent x) => x != null && x.ThreadId == this._threadId);
				break;
			default:
				historyEvent = this._historyService.EventsChat.Find((HistoryEvent x) => x != null && x.ThreadId == this._threadId);
				break;
			}
			// Starts with an empty thread, so if no matching record exists or the cast fails, the
			// list below is simply cleared.
			HistoryMessageThread historyMessageThread = new HistoryMessageThread();
			if (historyEvent != null)
			{
				try
				{
					// The thread record must really be a HistoryMessageThread; if the cast throws,
					// the error is logged and the empty thread is kept.
					historyMessageThread = (HistoryMessageThread)historyEvent;
					this._isGroup = historyEvent.IsGroup;
				}
				catch (Exception ex)
				{
					ChatViewModel.Log.Error("ScreenCHat, fill data: " + ex);
				}
			}
			this.HistoryDataSource.Clear();
			int shownCount = 0;
			using (List<HistoryEvent>.Enumerator enumerator = historyMessageThread.AllEvents.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					HistoryEvent threadEvent = enumerator.Current;
					// The check runs before the insert, so at most 31 events are shown (shownCount 0
					// through 30).
					if (shownCount > 30)
					{
						break;
					}
					// Inserting at index 0 reverses the order: AllEvents A, B, C shows as C, B, A,
					// so AllEvents[0] ends up last in the view.
					this.HistoryDataSource.Insert(0, threadEvent);
					shownCount++;
				}
			}
			// The incoming flag is taken from AllEvents[0] only, the same event that ends up last
			// in the view.
			if (historyMessageThread.AllEvents.Count > 0 && historyMessageThread.AllEvents[0].Status == HistoryEvent.StatusType.Incoming)
			{
				this._prevMessageIncoming = true;
				return;
			}
			this._prevMessageIncoming = false;
		}

		/// <summary>
		/// Marks every loaded event as seen. The unread bubble refresh and ParticipantChangedEvent
		/// run after about one second on a continuation, without blocking the caller.
		/// </summary>
		public void UpdateData()
		{
			foreach (HistoryEvent historyEvent in this.HistoryDataSource)
			{
				if (!historyEvent.Seen)
				{
					historyEvent.Seen = true;
				}
			}
			Task.Delay(1000).ContinueWith(delegate(Task _)
			{
				this._messagesHelper.RefreshMessageCountBubble();
				this._eventAggregator.GetEvent<ParticipantChangedEvent>().Publish();
			});
		}

		/// <summary>
		/// Fills the names and contacts lists in the same order as _remotePartyUris. An unmatched
		/// URI gets its number as the name and an empty Contact as a placeholder, which keeps the
		/// positions aligned.
		/// </summary>
		private void ResolveAllParticipants()
		{
			bool allInDirectory = true;
			this._participantNames = new List<string>();
			this._participantContacts = new List<Contact>();
			foreach (string remotePartyUri in this._remotePartyUris)
			{
				Contact contact = this._contactService.CorporateContactFindUris(remotePartyUri);
				if (contact != null)
				{
					this._participantNames.Add(contact.DisplayName);
					this._participantContacts.Add(contact);
					MessageThreadHelper.UpdateMessagingThreadDisplayName(contact.DisplayName, contact.Avatar, MediaType.Message, this._threadId);
				}
				else
				{
					this._participantNames.Add(UriUtils.GetNumberFromUri(remotePartyUri));
					this._participantContacts.Add(new Contact());
					allInDirectory = false;
				}
			}
			// Setting ParticipantString also updates ParticipantName and the anonymous flag.
			this.ParticipantString = StringUtils.GetStringFromList(this._participantNames);
			if (!allInDirectory)
			{
				// If any URI was not in the corporate directory, LDAP is queried on a new thread
				// so the UI does not wait on it.
				new Thread(new ThreadStart(this.GetLdapData)).Start();
			}
		}

		/// <summary>
		/// Runs on a worker thread. It looks up each current participant name in LDAP and writes
		/// any hit back at the same index in both lists, then refreshes presence and the
		/// participant string.
		/// </summary>
		private void GetLdapData()
		{
			LdapConnect ldapConnect = new LdapConnect();
			if (ldapConnect.IsConnected())
			{
				int index = 0;
				try
				{
					List<string> names = new List<string>();
					// Iterates over a copy, because the loop writes into _participantNames while
					// it runs.
					names.AddRange(this._participantNames);
					foreach (string name in names)
					{
						// The lookup key is whatever name is stored: a number for a placeholder
						// entry, or a display name for an entry already resolved from the
						// directory.
						Contact contact = ldapConnect.GetContact(name);
						if (contact != null)
						{
							this._participantContacts[index] = contact;
							MessageThreadHelper.UpdateMessagingThreadDisplayName(contact.DisplayName, contact.Avatar, MediaType.Message, this._threadId);
							string displayName = contact.DisplayName;
							try
							{
								this._participantNames[index] = displayName;
							}
							catch (Exception ex)
							{
								ChatViewModel.Log.Error("ScreenChat, GetLdapName, insert name: " + ex);
							}
						}
						index++;
					}
					this.presenceTimer_Tick(null, null);
				}
				catch (Exception ex)
				{
					ChatViewModel.Log.Error("ScreenChat, GetLdapName: " + ex);
				}
			}
			// The connection is closed and the participant string rebuilt whether or not the
			// connect succeeded.
			ldapConnect.CloseConnection();
			this.ParticipantString = StringUtils.GetStringFromList(this._participantNames);
		}

		private void SubscribeToEvents()
		{
			// Subscription tokens go into the global token list rather than being kept by this
			// instance.
			Infrastructure.Global.Global.tokens.Add(this._eventAggregator.GetEvent<OpenMessagesEvent>().Subscribe(new Action<MessagesData>(this.OpenMessages)));
			Infrastructure.Global.Global.tokens.Add(this._eventAggregator.GetEvent<RefreshMessage>().Subscribe(new Action<HistoryEvent>(this.AddEvent)));
		}

		/// <summary>
		/// Appends a history entry pushed through RefreshMessage to the end of the list, the newest
		/// position in the view.
		/// </summary>
		private void AddEvent(HistoryEvent historyEvent)
		{
			this.HistoryDataSource.Add(historyEvent);
			// UpdateMessageHistoryEvent is published only when the list now holds one or two
			// events, e.g. for the first message of a new thread.
			if (this.HistoryDataSource.Count > 0 && this.HistoryDataSource.Count < 3)
			{
				this._eventAggregator.GetEvent<UpdateMessageHistoryEvent>().Publish();
			}
		}

		/// <summary>
		/// Opens a conversation. The order matters: URIs are rewritten first so the thread lookup,
		/// participant resolution and currentMessagingUri all use the rewritten hosts. The thread
		/// is then loaded, the view navigated to, and its events marked seen.
		/// </summary>
		private void OpenMessages(MessagesData messagesData)
		{
			this._threadId = messagesData.ThreadId;
			this._threadName = messagesData.ThreadName;
			this._remotePartyUris = messagesData.RemotePartyUris;
			// The URI list from messagesData is rewritten in place, so the caller's list changes
			// too.
			this.UpdateRemotePartyUrisRegHost();
			// _isGroup is already set here when there is more than one URI, so the group branch in
			// the NumParticipants setter is skipped and only participant resolution runs.
			this._isGroup = (this._remotePartyUris.Count > 1);
			this.MessagingType = messagesData.Type;
			// Gets the thread record for this conversation, passing the joined URIs and numbers
			// and the group flag.
			MessageThreadHelper.GetMessagingThread(this._threadId, this._threadName, StringUtils.GetStringFromList(this._remotePartyUris), StringUtils.GetStringFromList(StringUtils.GetNumbersFromUris(this._remotePartyUris)), this._isGroup, this.MessagingType);
			// Setting this resolves the participant names and contacts.
			this.NumParticipants = this._remotePartyUris.Count;
			Infrastructure.Global.Global.currentMessagingUri = StringUtils.GetStringFromList(this._remotePartyUris);
			this.FillData();
			this._regionManager.RequestNavigate("ContentRegion", "ChatMain");
			this.UpdateData();
		}

		private void UpdateRemotePartyUrisRegHost()
		{
			if (this._remotePartyUris == null)
			{
				return;
			}
			for (int i = 0; i < this._remotePartyUris.Count; i++)
			{
				// Each URI is passed through Global.ChangeRemoteUriHost and replaced with the
				// result.
				this._remotePartyUris[i] = Infrastructure.Global.Global.ChangeRemoteUriHost(this._remotePartyUris[i]);
			}
		}

		/// <summary>
		/// Starts one outgoing file transfer to a single URI. The session is tracked and subscribed
		/// before SendFile so its progress and close events are handled, then an outgoing history
		/// entry tied to the session id is added.
		/// </summary>
		private void SendFile(string filePath, string remoteUri)
		{
			MyMsrpSession myMsrpSession = this.CreateOutgoingSession(MediaType.FileTransfer, remoteUri);
			lock (this._fileTransferSessions)
			{
				this._fileTransferSessions.Add(myMsrpSession);
			}
			myMsrpSession.mOnMsrpEvent += new EventHandler<MsrpEventArgs>(this.FileTransfer_onMsrpEvent);
			myMsrpSession.SendFile(filePath);
			HistoryFileTransferEvent historyFileTransferEvent = new HistoryFileTransferEvent(this._threadId, filePath, remoteUri, TransferStatus.Outgoing)
			{
				Status = HistoryEvent.StatusType.Outgoing,
				SipSessionId = myMsrpSession.Id,
				MsrpSession = myMsrpSession,
				IsGroup = this._isGroup,
				ThreadName = this._threadName,
				Seen = true
			};
			this._messagesHelper.AddMessagingEvent(historyFileTransferEvent, remoteUri);
		}

		private MyMsrpSession CreateOutgoingSession(MediaType mediaType, string remoteUri)
		{
			// Sessions are built on the SIP stack of the AccountNumber account and take their
			// report settings from MessagesHelper.
			MyMsrpSession myMsrpSession = MyMsrpSession.CreateOutgoingSession(this._sipServiceCollection[this.AccountNumber].SipStack, mediaType, remoteUri);
			myMsrpSession.SuccessReport = this._messagesHelper.MsrpSuccessReport;
			myMsrpSession.FailureReport = this._messagesHelper.MsrpFailureReport;
			myMsrpSession.OmaFinalDeliveryReport = this._messagesHelper.MsrpOmaFinalDeliveryReport;
			return myMsrpSession;
		}

		private void FileTransfer_onMsrpEvent(object sender, MsrpEventArgs e)
		{
			// MSRP callbacks can come from the stack's thread; they are reposted to the dispatcher
			// so the list and session handling run on the UI thread.
			if (Win32ServiceManager.SharedManager.Dispatcher.Thread != Thread.CurrentThread)
			{
				Win32ServiceManager.SharedManager.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler<MsrpEventArgs>(this.FileTransfer_onMsrpEvent), sender, new object[]
				{
					e
				});
				return;
			}
			MyMsrpSession myMsrpSession = e.GetExtra("session") as MyMsrpSession;
			if (myMsrpSession == null)
			{
				ChatViewModel.Log.Error("No matching MSRP session could be found");
				return;
			}
			MsrpEventTypes type = e.Type;
			// Closed removes the session from tracking; ErrorResponse logs the code and hangs up;
			// DataTransfer hangs up once the transfer is complete; any other type is ignored.
			if (type != MsrpEventTypes.Closed)
			{
				if (type != MsrpEventTypes.ErrorResponse)
				{
					if (type == MsrpEventTypes.DataTransfer)
					{
						long? byteEnd = e.GetExtra("byte-end") as long?;
						long? byteTotal = e.GetExtra("byte-total") as long?;
						// Both range values must be present and non-negative; otherwise the range
						// is only logged.
						if (byteEnd.HasValue && byteTotal.HasValue && byteEnd.Value >= 0L && byteTotal.Value >= 0L)
						{
							// A byte-end that reaches byte-total means the whole file has gone,
							// e.g. 1000 of 1000, so the session is hung up.
							if (byteEnd.Value >= byteTotal.Value)
							{
								myMsrpSession.HangUp();
								return;
							}
						}
						else
						{
							ChatViewModel.Log.Error(string.Format("Invalid MSRP byte-range: {0}-{1}", byteEnd, byteTotal));
						}
					}
				}
				else
				{
					ChatViewModel.Log.Error(string.Format("MSRP session error code={0}", e.GetExtra("response-code")));
					myMsrpSession.HangUp();
				}
			}
			else
			{
				lock (this._fileTransferSessions)
				{
					this._fileTransferSessions.Remove(myMsrpSession);
				}
			}
		}

		private void sipService_onInviteEvent(object sender, InviteEventArgs e)
		{
			// Only terminations matter. The chat session is cleared only if the session id belongs
			// to the current ChatSession and matches no file-transfer entry in the visible
			// history.
			if (e.Type == InviteEventTypes.Terminated)
			{
				if (this.HistoryDataSource.FirstOrDefault((HistoryEvent x) => x.MediaType == MediaType.FileTransfer && x.SipSessionId == e.SessionId) == null && this.ChatSession != null && this.ChatSession.Id == e.SessionId)
				{
					// Invoke runs synchronously on the dispatcher, and the ChatSession setter
					// unsubscribes the old session from MSRP events.
					Win32ServiceManager.SharedManager.Dispatcher.Invoke(new ThreadStart(() =>
					{
						this.ChatSession = null;
					}), new object[0]);
				}
				// The message popup is closed on every termination, whether or not the chat
				// session was cleared.
				this._messagesHelper.CloseMessagePopup();
			}
		}

		private void ChatSession_onMsrpEvent(object sender, MsrpEventArgs e)
		{
			// The session id is checked before marshalling, so events from other sessions never
			// reach the dispatcher.
			if (this.ChatSession == null || this.ChatSession.Id != e.SessionId)
			{
				ChatViewModel.Log.Error("Invalid chat session");
				return;
			}
			if (Win32ServiceManager.SharedManager.Dispatcher.Thread != Thread.CurrentThread)
			{
				Win32ServiceManager.SharedManager.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler<MsrpEventArgs>(this.ChatSession_onMsrpEvent), sender, new object[]
				{
					e
				});
				return;
			}
			MsrpEventTypes type = e.Type;
			if (type != MsrpEventTypes.Closed)
			{
				if (type == MsrpEventTypes.Data)
				{
					byte[] data = e.GetExtra("data") as byte[];
					if (data != null)
					{
						string contentType = e.GetExtra("content-type") as string;
						if (contentType != null)
						{
							// Only the media type before the first ';' is kept, e.g. "text/plain;
							// charset=UTF-8" becomes "text/plain".
							contentType = contentType.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[0];
							// A CPIM wrapper is replaced by its inner type taken from
							// w-content-type, so a wrapped text/plain is treated as plain text.
							if (contentType.Equals("message/CPIM", StringComparison.InvariantCultureIgnoreCase))
							{
                                object extra = e.GetExtra("w-content-type");
								contentType = ((extra == null) ? "UnknowWrappedType" : (extra as string));
							}
						}
						// Is-composing notifications are dropped, not stored as messages.
						if ("application/im-iscomposing+xml".Equals(contentType, StringComparison.InvariantCultureIgnoreCase))
						{
							return;
						}
						string receiveParty = UriUtils.GetNumberFromUri(e.GetExtra("to") as string);
						string remoteParty = UriUtils.GetNumberFromUri(e.GetExtra("from") as string);
						ChatViewModel.Log.Info("receiveParty: " + receiveParty + ". remoteParty: " + remoteParty);
						// The incoming entry is filed under this screen's thread and participant
						// list, not under the sender's own thread.
						HistoryShortMessageEvent historyShortMessageEvent = new HistoryShortMessageEvent(this._threadId, StringUtils.GetStringFromList(this._remotePartyUris), MediaType.Chat)
						{
							Status = HistoryEvent.StatusType.Incoming
						};
						if (contentType != null && contentType.Equals("text/plain", StringComparison.InvariantCultureIgnoreCase))
						{
                            historyShortMessageEvent.Content = Encoding.UTF8.GetString(data);
						}
						else
						{
							// Content that is not text/plain is stored as a notice naming the
							// type; with no content type at all the notice starts with an empty
							// type.
							historyShortMessageEvent.Content = string.Format("{0} not supported as content type", contentType);
							ChatViewModel.Log.Warn(historyShortMessageEvent.Content);
						}
						this._messagesHelper.AddMessagingEvent(historyShortMessageEvent, e.GetExtra("from") as string);
					}
				}
			}
			else
			{
				// A closed session is cleared, so the next SendText in Chat mode creates a new
				// one.
				this.ChatSession = null;
			}
		}

		private void EmoticonsBoxGotFocus()
		{
			this.EmoticonsBoxVisibility = true;
		}

		private void EmoticonsBoxClick()
		{
			this.EmoticonsBoxVisibility = !this.EmoticonsBoxVisibility;
		}

		private void EmoticonsBoxLostFocus()
		{
			this.EmoticonsBoxVisibility = false;
		}

		/// <summary>
		/// The character counter is filled only for SMS, using Util.GetNumberOfCharacters; for
		/// empty input or other types it stays blank.
		/// </summary>
		private void TextBoxInputTextChanged()
		{
			if (string.IsNullOrEmpty(this.TextBoxInput))
			{
				this.TextBlockNumberOfCharacters = string.Empty;
				return;
			}
			this.TextBlockNumberOfCharacters = ((this.MessagingType == MediaType.Sms) ? Util.GetNumberOfCharacters(this.TextBoxInput) : string.Empty);
		}

		private void Call()
		{
			// Calls only in a one-to-one conversation with a non-empty URI; nothing happens for
			// groups.
			if (this._remotePartyUris.Count == 1 && !string.IsNullOrEmpty(this._remotePartyUris[0]))
			{
				Infrastructure.Global.Global.MakeAudioCall(this._remotePartyUris[0], false);
			}
		}

		private void SendFile()
		{
			// When presence is enabled and every participant is corporate, the last participant's
			// status can block the transfer; any non-corporate participant makes the check return
			// Unknown, which lets the transfer go ahead.
			if (Win32ServiceManager.SharedManager.AccountServiceCollection[Infrastructure.Global.Global.SipAccountNumber].PresenceEnabled)
			{
				switch (this.AreAllCorporateAndStatus())
				{
				case PresenceStatus.Offline:
					MyMessageBox.Show("", Strings.ErrorChatOffline);
					return;
				case PresenceStatus.Invisible:
					MyMessageBox.Show("", Strings.ErrorChatInvisible);
					return;
				case PresenceStatus.Away:
					MyMessageBox.Show("", Strings.ErrorChatUnavailable);
					return;
				case PresenceStatus.DND:
					MyMessageBox.Show("", Strings.ErrorChatDND);
					return;
				}
			}
			OpenFileDialog openFileDialog = new OpenFileDialog
			{
				Multiselect = false
			};
			bool? dialogResult = openFileDialog.ShowDialog();
			// Continues only if the user confirmed the dialog; cancel or close gives false or
			// null.
			if (dialogResult.GetValueOrDefault() == true && dialogResult.HasValue)
			{
				using (List<string>.Enumerator enumerator = this._remotePartyUris.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						string remoteUri = enumerator.Current;
						FileInfo fileInfo = new FileInfo(openFileDialog.FileName);
						if (fileInfo != null)
						{
							// The size is whole megabytes rounded down and must be strictly below
							// the limit, e.g. with a limit of 10 a 9.9 MB file (9) is sent and a
							// 10.5 MB file (10) is refused.
							if (fileInfo.Length / 1048576L < this._accountServiceCollection[Infrastructure.Global.Global.SipAccountNumber].FileTransferMaxSize)
							{
								// The same file is sent as a separate transfer to each
								// participant.
								this.SendFile(openFileDialog.FileName, remoteUri);
							}
							else if (!MessageBoxCloser.IsOpened(Strings.MessageBox_Confirmation))
							{
								MyMessageBox.Show(Strings.MessageBox_Confirmation, Strings.FileTransferSizeToBig, MessageBoxButton.OK);
							}
						}
					}
					return;
				}
			}
		}

		private void EmoticonClick(string emoticon)
		{
			// Appends the emoticon's text form and a space to the end of the input.
			this.TextBoxInput = this.TextBoxInput + EmoticonRender.getEmoticonString(emoticon) + " ";
		}

		protected override void Navigate(string path)
		{
		}

		/// <summary>
		/// Sends the input box text in the current messaging mode and clears the box after a send
		/// attempt. It returns early for empty input, an anonymous party, or a blocking presence
		/// status.
		/// </summary>
		public void SendText()
		{
			if (string.IsNullOrEmpty(this.TextBoxInput))
			{
				return;
			}
			if (this.anonymous)
			{
				if (!MessageBoxCloser.IsOpened(Strings.MessageBox_Confirmation))
				{
					MyMessageBox.Show(Strings.MessageBox_Confirmation, Strings.ChatAnonymousError, MessageBoxButton.OK);
				}
				return;
			}
			if (Win32ServiceManager.SharedManager.AccountServiceCollection[Infrastructure.Global.Global.SipAccountNumber].PresenceEnabled)
			{
				PresenceStatus presenceStatus = this.AreAllCorporateAndStatus();
				switch (presenceStatus)
				{
				case PresenceStatus.Offline:
					MyMessageBox.Show("", Strings.ErrorChatOffline);
					return;
				case PresenceStatus.Invisible:
					MyMessageBox.Show("", Strings.ErrorChatInvisible);
					return;
				case PresenceStatus.Away:
					MyMessageBox.Show("", Strings.ErrorChatUnavailable);
					return;
				case PresenceStatus.DND:
					MyMessageBox.Show("", Strings.ErrorChatDND);
					return;
				// If the all-corporate check does not block, the last participant's status is
				// checked again, this time whether or not the contacts are corporate.
				default:
					presenceStatus = this.GetLastParticipantStatus();
					switch (presenceStatus)
					{
					case PresenceStatus.Offline:
						MyMessageBox.Show("", Strings.ErrorChatOffline);
						return;
					case PresenceStatus.Invisible:
						MyMessageBox.Show("", Strings.ErrorChatInvisible);
						return;
					case PresenceStatus.Away:
						MyMessageBox.Show("", Strings.ErrorChatUnavailable);
						return;
					case PresenceStatus.DND:
						MyMessageBox.Show("", Strings.ErrorChatDND);
						return;
					}
					break;
				}
			}
			// defaultIdentity is read here and not used further below.
			string defaultIdentity = this._sipServiceCollection[this.AccountNumber].DefaultIdentity;
			switch (this.MessagingType)
			{
			case MediaType.Chat:
				// Chat uses one MSRP session for the whole participant list, created when first
				// needed and reused until it closes or its invite ends.
				if (this.ChatSession == null)
				{
					this.ChatSession = this.CreateOutgoingSession(MediaType.Chat, StringUtils.GetStringFromList(this._remotePartyUris));
				}
				this.ChatSession.SendMessage(this.TextBoxInput);
				{
					HistoryShortMessageEvent historyShortMessageEvent = new HistoryShortMessageEvent(this._threadId, StringUtils.GetStringFromList(this._remotePartyUris), MediaType.Chat)
					{
						ThreadName = this._threadName,
						IsGroup = this._isGroup,
						Status = HistoryEvent.StatusType.Outgoing,
						Content = this.TextBoxInput,
						Seen = true
					};
					if (this.ChatSession != null)
					{
						historyShortMessageEvent.SipSessionId = this.ChatSession.Id;
					}
					// Outgoing events are added to PendingEvents and to the history, each marked
					// seen.
					this._messagesHelper.PendingEvents.Add(historyShortMessageEvent);
					this._messagesHelper.AddMessagingEvent(historyShortMessageEvent, StringUtils.GetStringFromList(this._remotePartyUris));
					ChatViewModel.Log.Error("Error: buttonSendText_Click. MessageType CHAT or FILE TRANSFER.");
					break;
				}
			case MediaType.Message:
			case MediaType.FileTransfer:
				// Pager messages go separately to each recipient through a short-lived session
				// disposed right after sending. Each history entry goes to that recipient's own
				// one-to-one thread, not to the group thread.
				for (int i = 0; i < this._remotePartyUris.Count; i++)
				{
					MyMessagingSession myMessagingSession = new MyMessagingSession(this._sipServiceCollection[this.AccountNumber].SipStack, this._remotePartyUris[i]);
					myMessagingSession.SendTextMessage(this.TextBoxInput);
					myMessagingSession.Dispose();
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					dictionary.Add("recipient_uri", this._remotePartyUris[i]);
					HockeyApp.SendEvent(HockeyApp.EVENT_SEND_MESSAGE, dictionary);
					HistoryShortMessageEvent historyShortMessageEvent = new HistoryShortMessageEvent(MessageThreadHelper.GetThreadId(this._remotePartyUris[i], MediaType.Message), this._remotePartyUris[i], MediaType.Message)
					{
						IsGroup = false,
						Status = HistoryEvent.StatusType.Outgoing,
						Content = this.TextBoxInput,
						Seen = true
					};
					this._messagesHelper.PendingEvents.Add(historyShortMessageEvent);
					this._messagesHelper.AddMessagingEvent(historyShortMessageEvent, StringUtils.GetStringFromList(this._remotePartyUris));
				}
				break;
			case MediaType.Sms:
				for (int j = 0; j < this._remotePartyUris.Count; j++)
				{
					MyMessagingSession myMessagingSession = new MyMessagingSession(this._sipServiceCollection[this.AccountNumber].SipStack, this._remotePartyUris[j]);
					// Same per-recipient sending as pager messages, but with the 3GPP SMS content
					// type and SMS thread ids.
					myMessagingSession.SendTextMessage(this.TextBoxInput, "application/vnd.3gpp.sms");
					myMessagingSession.Dispose();
					HistoryShortMessageEvent historyShortMessageEvent = new HistoryShortMessageEvent(MessageThreadHelper.GetThreadId(this._remotePartyUris[j], MediaType.Sms), this._remotePartyUris[j], MediaType.Sms)
					{
						IsGroup = false,
						Status = HistoryEvent.StatusType.Outgoing,
						Content = this.TextBoxInput,
						Seen = true
					};
					this._messagesHelper.PendingEvents.Add(historyShortMessageEvent);
					this._messagesHelper.AddMessagingEvent(historyShortMessageEvent, StringUtils.GetStringFromList(this._remotePartyUris));
				}
				break;
			default:
				ChatViewModel.Log.Error("Error: buttonSendText_Click. Unknown or no message type.");
				break;
			}
			// The input is cleared for every mode, including the unknown type, which only logs.
			this.TextBoxInput = string.Empty;
		}

		/// <summary>
		/// Copies the stored presence status, timestamp and note into the contact. In group mode
		/// the send button is enabled only when a presence record exists and the status is neither
		/// Offline nor Invisible.
		/// </summary>
		private void SetPresenceStuff(Contact contact)
		{
			PresenceTuple presenceTuple = this._presenceStorageService.GetPresenceTuple(contact);
			if (presenceTuple != null)
			{
				contact.PresenceStatus = presenceTuple.Status;
				contact.Timestamp = presenceTuple.Timestamp;
				contact.FreeText = presenceTuple.Note;
			}
			if (this._isGroup)
			{
				this.ButtonSendTextEnabled = (presenceTuple != null && contact.PresenceStatus != PresenceStatus.Offline && contact.PresenceStatus != PresenceStatus.Invisible);
			}
		}

		/// <summary>
		/// Returns Unknown as soon as any contact is not corporate (neither the IsCorporate flag
		/// nor ContactType "Corporate"). Otherwise it returns the last contact's status, and
		/// Unknown for an empty list.
		/// </summary>
		private PresenceStatus AreAllCorporateAndStatus()
		{
			PresenceStatus result = PresenceStatus.Unknown;
			using (List<Contact>.Enumerator enumerator = this._participantContacts.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Contact contact = enumerator.Current;
					if (!contact.IsCorporate && !contact.ContactType.Equals("Corporate"))
					{
						return PresenceStatus.Unknown;
					}
					result = contact.PresenceStatus;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the last contact's presence status, or Unknown when there are no contacts.
		/// </summary>
		private PresenceStatus GetLastParticipantStatus()
		{
			PresenceStatus result = PresenceStatus.Unknown;
			using (List<Contact>.Enumerator enumerator = this._participantContacts.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Contact contact = enumerator.Current;
					result = contact.PresenceStatus;
				}
			}
			return result;
		}

		/// <summary>
		/// Reports the screen view, then reloads and marks history seen only when a conversation is
		/// open and ChatMain.windowStatus is not 1.
		/// </summary>
		private void ScreenLoaded()
		{
			this._contactService = Win32ServiceManager.SharedManager.ContactService;
			this._configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
			this._sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
			this._historyService = Win32ServiceManager.SharedManager.HistoryService;
			this._accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
			this._presenceStorageService = Win32ServiceManager.SharedManager.PresenceStorageService;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("screen_name", "ScreenChat");
			HockeyApp.SendEvent(HockeyApp.EVENT_SCREEN, dictionary);
			if (this._remotePartyUris != null && this._remotePartyUris.Count > 0 && ChatMain.windowStatus != 1)
			{
				Infrastructure.Global.Global.currentMessagingUri = StringUtils.GetStringFromList(this._remotePartyUris);
				this.FillData();
				this.UpdateData();
			}
		}

		private void ScreenUnloaded()
		{
			// Clearing currentMessagingUri means no conversation is marked as open while the view
			// is unloaded.
			Infrastructure.Global.Global.currentMessagingUri = string.Empty;
		}
	}
}
