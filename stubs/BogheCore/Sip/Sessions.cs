// Stand-in for the SIP client core (BogheCore), written for this project: SIP stack and sessions with no network; outcomes are reported through the same events a network stack raises.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BogheCore.Model;
using BogheCore.Services.Impl;
using BogheCore.Sip.Events;
using BogheCore.Utils;
using org.doubango.tinyWRAP;

namespace BogheCore.Sip
{
    /// <summary>
    /// The SIP stack of one account (owned by its SipService).
    /// </summary>
    public class MySipStack
    {
        public enum STACK_STATE { NONE, STARTING, STARTED, STOPPING, STOPPED }

        internal MySipStack(SipService service) => Service = service;

        public SipService Service { get; }
        public STACK_STATE State { get; internal set; } = STACK_STATE.NONE;
        public string PublicIdentity { get; internal set; }
    }

    public enum InviteState { Incoming, InProgress, InCall, Terminated }

    /// <summary>
    /// A session set up by INVITE (calls and MSRP sessions).
    /// </summary>
    public abstract class MyInviteSession
    {
        private static long _lastId;

        protected MyInviteSession(MySipStack stack, string remoteUri, MediaType mediaType)
        {
            Id = Interlocked.Increment(ref _lastId);
            Stack = stack ?? throw new ArgumentNullException(nameof(stack));
            RemotePartyUri = remoteUri ?? string.Empty;
            MediaType = mediaType;
        }

        public long Id { get; }
        public MySipStack Stack { get; }
        public MediaType MediaType { get; protected set; }
        public string RemotePartyUri { get; }
        public string RemotePartyDisplayName => UriUtils.GetNameFromUri(RemotePartyUri);
        public InviteState State { get; protected set; }
        public bool IsConnected => State == InviteState.InCall;

        protected void RaiseInvite(InviteEventTypes type)
        {
            var args = new InviteEventArgs(Id, type);
            args.AddExtra("session", this);
            Stack.Service.RaiseInvite(args);
        }
    }

    /// <summary>
    /// An audio or audio/video call. A call to an account registered in this process rings that account as an
    /// incoming session (the two ends answer and hang up together); any other far end answers at once (no network).
    /// </summary>
    public class MyAVSession : MyInviteSession
    {
        private readonly StringBuilder _dtmf = new StringBuilder(), _dtmfInfo = new StringBuilder();
        private MyAVSession _peer;

        private MyAVSession(MySipStack stack, string remoteUri, MediaType mediaType, HistoryEvent.StatusType direction)
            : base(stack, remoteUri, mediaType)
        {
            AvHistoryEvent = new HistoryAVCallEvent((mediaType & MediaType.Video) != 0, remoteUri) { Status = direction, SipSessionId = Id };
            AvHistoryEvent.Resolve(stack.Service.ContactService);
            if (string.IsNullOrEmpty(AvHistoryEvent.DisplayName))
            {
                AvHistoryEvent.DisplayName = Uri.EscapeDataString(RemotePartyDisplayName);
            }
        }

        public MediaSessionMgr MediaSessionMgr { get; } = new MediaSessionMgr();
        /// <summary>
        /// The history record, added to the history when the call ends.
        /// </summary>
        public HistoryAVCallEvent AvHistoryEvent { get; }
        public bool IsLocalHold { get; private set; }
        public bool IsMuted { get; private set; }
        /// <summary>
        /// DTMF digits sent in the media ("*" and "#" for 10 and 11), and those sent by SIP INFO.
        /// </summary>
        public string DtmfSent => _dtmf.ToString();
        public string DtmfInfoSent => _dtmfInfo.ToString();

        public static MyAVSession MakeAudioCall(MySipStack stack, string remoteUri) => MakeCall(stack, remoteUri, MediaType.Audio);

        public static MyAVSession MakeVideoCall(MySipStack stack, string remoteUri) => MakeCall(stack, remoteUri, MediaType.AudioVideo);

        /// <summary>
        /// Places a call; null when the stack is not registered or the URI is empty. A call to an account of this
        /// process rings there until it is answered; any other call is connected on return.
        /// </summary>
        public static MyAVSession MakeCall(MySipStack stack, string remoteUri, MediaType mediaType)
        {
            if (stack == null || stack.State != MySipStack.STACK_STATE.STARTED || !stack.Service.IsRegistered || string.IsNullOrEmpty(remoteUri))
            {
                return null;
            }
            var session = new MyAVSession(stack, remoteUri, mediaType, HistoryEvent.StatusType.Outgoing) { State = InviteState.InProgress };
            MyAVSessionManager.Add(session);
            session.RaiseInvite(InviteEventTypes.InProgress);
            var callee = stack.Service.AccountAt(remoteUri);
            if (callee == null)
            {
                session.Connect();
                return session;
            }
            session.RaiseInvite(InviteEventTypes.Ringing);
            CreateIncomingSession(callee.SipStack, stack.PublicIdentity, mediaType, session);
            return session;
        }

        /// <summary>
        /// A call coming in from remoteUri, placed by caller; ringing until accepted or hung up.
        /// </summary>
        private static void CreateIncomingSession(MySipStack stack, string remoteUri, MediaType mediaType, MyAVSession caller)
        {
            var session = new MyAVSession(stack, remoteUri, mediaType, HistoryEvent.StatusType.Incoming) { State = InviteState.Incoming, _peer = caller };
            caller._peer = session;
            MyAVSessionManager.Add(session);
            session.RaiseInvite(InviteEventTypes.Incoming);
        }

        /// <summary>
        /// Answers a ringing call; when withVideo is false the call is audio only at both ends.
        /// </summary>
        public bool AcceptCall(bool withVideo)
        {
            if (State != InviteState.Incoming)
            {
                return false;
            }
            if (!withVideo)
            {
                DropVideo();
                _peer?.DropVideo();
            }
            Connect();
            if (_peer?.State == InviteState.InProgress)
            {
                _peer.Connect();
            }
            return true;
        }

        /// <summary>
        /// Ends the call at both ends and adds it to the history (an incoming call never accepted is recorded as rejected, at the far end as missed).
        /// </summary>
        public bool HangUpCall() => End(HistoryEvent.StatusType.Rejected);

        public bool HoldCall() => SetHold(true);

        /// <summary>
        /// Stops or resumes sending the microphone's sound in the call.
        /// </summary>
        public bool SetMute(bool mute)
        {
            if (!IsConnected)
            {
                return false;
            }
            IsMuted = mute;
            return true;
        }

        /// <summary>
        /// Hands the call over to remoteUri (blind transfer): the far end is referred there and this call ends; a far
        /// end that is an account of this process then calls remoteUri.
        /// </summary>
        public bool TransferCall(string remoteUri)
        {
            if (!IsConnected || string.IsNullOrEmpty(remoteUri))
            {
                return false;
            }
            MyAVSession transferred = _peer;
            End(HistoryEvent.StatusType.Rejected);
            if (transferred != null)
            {
                MakeCall(transferred.Stack, remoteUri, transferred.MediaType);
            }
            return true;
        }

        public bool ResumeCall() => SetHold(false);

        /// <summary>
        /// Sends a DTMF digit in the media: 0-9, 10 = "*", 11 = "#".
        /// </summary>
        public bool SendDTMF(int digit) => AddDigit(_dtmf, digit);

        /// <summary>
        /// Sends a DTMF digit by SIP INFO: 0-9, 10 = "*", 11 = "#".
        /// </summary>
        public bool SendDtmfInfo(int digit) => AddDigit(_dtmfInfo, digit);

        /// <summary>
        /// Sends a phone-system code (call pick-up or transfer) in the call.
        /// </summary>
        public bool SendUICC(string code) => IsConnected && !string.IsNullOrEmpty(code);

        private void Connect()
        {
            State = InviteState.InCall;
            AvHistoryEvent.StartTime = AvHistoryEvent.EndTime = DateTime.Now;
            RaiseInvite(InviteEventTypes.Connected);
        }

        /// <summary>
        /// Makes this end of the call, and its history row, audio only.
        /// </summary>
        private void DropVideo()
        {
            MediaType &= ~MediaType.Video;
            AvHistoryEvent.MediaType = MediaType;
        }

        private bool End(HistoryEvent.StatusType ifNeverAnswered)
        {
            if (State == InviteState.Terminated)
            {
                return false;
            }
            if (State == InviteState.Incoming)
            {
                AvHistoryEvent.Status = ifNeverAnswered;
            }
            State = InviteState.Terminated;
            AvHistoryEvent.EndTime = DateTime.Now;
            if (AvHistoryEvent.StartTime == default(DateTime))
            {
                AvHistoryEvent.StartTime = AvHistoryEvent.EndTime;
            }
            MyAVSessionManager.Remove(this);
            RaiseInvite(InviteEventTypes.Terminated);
            Stack.Service.HistoryService?.AddEvent(AvHistoryEvent);
            _peer?.End(HistoryEvent.StatusType.Missed);
            return true;
        }

        private bool SetHold(bool hold)
        {
            if (!IsConnected || IsLocalHold == hold)
            {
                return false;
            }
            IsLocalHold = hold;
            RaiseInvite(hold ? InviteEventTypes.LocalHold : InviteEventTypes.LocalResume);
            return true;
        }

        private bool AddDigit(StringBuilder sent, int digit)
        {
            if (!IsConnected || digit < 0 || digit > 11)
            {
                return false;
            }
            lock (sent)
            {
                sent.Append(digit == 10 ? '*' : digit == 11 ? '#' : (char)('0' + digit));
            }
            return true;
        }
    }

    /// <summary>
    /// The calls in progress and the one selected in the user interface.
    /// </summary>
    public static class MyAVSessionManager
    {
        private static readonly List<MyAVSession> Sessions = new List<MyAVSession>();
        private static MyAVSession _selected;

        public static IEnumerable<MyAVSession> getActiveSessions()
        {
            lock (Sessions)
            {
                return Sessions.ToList();
            }
        }

        public static int getNumberOfActiveSessions()
        {
            lock (Sessions)
            {
                return Sessions.Count;
            }
        }

        public static MyAVSession getSelectedSession()
        {
            lock (Sessions)
            {
                return _selected;
            }
        }

        public static void selectSession(MyAVSession session)
        {
            lock (Sessions)
            {
                _selected = session != null && Sessions.Contains(session) ? session : _selected;
            }
        }

        /// <summary>
        /// Hangs up every call.
        /// </summary>
        public static void hangupCall()
        {
            foreach (var session in getActiveSessions())
            {
                session.HangUpCall();
            }
        }

        internal static void Add(MyAVSession session)
        {
            lock (Sessions)
            {
                Sessions.Add(session);
                _selected = session;
            }
        }

        internal static void Remove(MyAVSession session)
        {
            lock (Sessions)
            {
                Sessions.Remove(session);
                if (_selected == session)
                {
                    _selected = Sessions.LastOrDefault();
                }
            }
        }
    }

    /// <summary>
    /// An MSRP session (chat or file transfer). With no network a sent file is reported as fully transferred
    /// (or as a 404 error response when the file does not exist); nothing comes back from the far end.
    /// </summary>
    public class MyMsrpSession : MyInviteSession
    {
        private MyMsrpSession(MySipStack stack, MediaType mediaType, string remoteUri) : base(stack, remoteUri, mediaType) { }

        public event EventHandler<MsrpEventArgs> mOnMsrpEvent;

        public bool SuccessReport { get; set; }
        public bool FailureReport { get; set; }
        public bool OmaFinalDeliveryReport { get; set; }

        public static MyMsrpSession CreateOutgoingSession(MySipStack stack, MediaType mediaType, string remoteUri) =>
            new MyMsrpSession(stack, mediaType, remoteUri) { State = InviteState.InCall };

        /// <summary>
        /// False when the session has ended or its account is not registered.
        /// </summary>
        public bool SendMessage(string text) => State != InviteState.Terminated && Stack.Service.IsRegistered && text != null;

        public bool SendFile(string filePath)
        {
            if (State == InviteState.Terminated || !Stack.Service.IsRegistered)
            {
                return false;
            }
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                RaiseMsrp(MsrpEventTypes.ErrorResponse, e => e.AddExtra("response-code", (short)404));
                return false;
            }
            var length = new FileInfo(filePath).Length;
            RaiseMsrp(MsrpEventTypes.DataTransfer, e => e.AddExtra("byte-start", 1L).AddExtra("byte-end", length).AddExtra("byte-total", length));
            return true;
        }

        public bool HangUp()
        {
            if (State == InviteState.Terminated)
            {
                return false;
            }
            State = InviteState.Terminated;
            RaiseMsrp(MsrpEventTypes.Closed);
            RaiseInvite(InviteEventTypes.Terminated);
            return true;
        }

        private MsrpEventArgs RaiseMsrp(MsrpEventTypes type, Action<MsrpEventArgs> fill = null)
        {
            var args = new MsrpEventArgs(Id, type);
            args.AddExtra("session", this).AddExtra("from", Stack.PublicIdentity).AddExtra("to", RemotePartyUri);
            fill?.Invoke(args);
            mOnMsrpEvent?.Invoke(this, args);
            return args;
        }
    }

    /// <summary>
    /// A pager-mode message (SIP MESSAGE); success is reported through the service's messaging event.
    /// </summary>
    public class MyMessagingSession : IDisposable
    {
        private static long _lastId;

        public MyMessagingSession(MySipStack stack, string remoteUri)
        {
            Id = Interlocked.Increment(ref _lastId);
            Stack = stack ?? throw new ArgumentNullException(nameof(stack));
            RemoteUri = remoteUri ?? string.Empty;
        }

        public long Id { get; }
        public MySipStack Stack { get; }
        public string RemoteUri { get; }
        public string LastContent { get; private set; }
        public string LastContentType { get; private set; }

        public bool SendTextMessage(string text) => SendTextMessage(text, "text/plain");

        /// <summary>
        /// Sends; fails (Failure event) when the stack is not registered or there is no recipient. The outcome is
        /// reported after the call returns, from another thread, as a network's answer is; a message to an account
        /// of this process then arrives there as Incoming.
        /// </summary>
        public bool SendTextMessage(string text, string contentType)
        {
            LastContent = text ?? string.Empty;
            LastContentType = contentType;
            var ok = Stack.State == MySipStack.STACK_STATE.STARTED && Stack.Service.IsRegistered && RemoteUri.Length > 0;
            var args = Message(ok ? MessagingEventTypes.Success : MessagingEventTypes.Failure);
            var recipient = ok ? Stack.Service.AccountAt(RemoteUri) : null;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Stack.Service.RaiseMessaging(args);
                recipient?.RaiseMessaging(Message(MessagingEventTypes.Incoming));
            });
            return ok;
        }

        private MessagingEventArgs Message(MessagingEventTypes type)
        {
            var args = new MessagingEventArgs(type);
            args.AddExtra("from", Stack.PublicIdentity).AddExtra("to", RemoteUri).AddExtra("content-type", LastContentType)
                .AddExtra("data", Encoding.UTF8.GetBytes(LastContent));
            return args;
        }

        public void Dispose() { }
    }
}
