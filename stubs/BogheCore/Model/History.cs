// Stand-in for the SIP client core (BogheCore), written for this project: history records of calls and messages.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BogheCore.Services;
using BogheCore.Sip;
using BogheCore.Utils;

namespace BogheCore.Model
{
    /// <summary>
    /// One history record; calls and message threads derive from it.
    /// </summary>
    [XmlInclude(typeof(HistoryAVCallEvent)), XmlInclude(typeof(HistoryMessageThread)),
     XmlInclude(typeof(HistoryShortMessageEvent)), XmlInclude(typeof(HistoryFileTransferEvent))]
    public class HistoryEvent
    {
        /// <summary>
        /// Status bits. The call-filter names (EVENT_*) and the plain names are the same bits
        /// (EVENT_INCOMING = Incoming …), so a filter built from either set matches both.
        /// </summary>
        [Flags]
        public enum StatusType
        {
            EVENT_INCOMING = 1,
            EVENT_OUTGOING = 2,
            EVENT_MISSED = 4,
            EVENT_ANSWERED_ELSEWHERE = 8,
            EVENT_UNPROCESSED = 16,
            Received = 32,
            OutgoigFailed = 64,
            Drafts = 128,
            Failed = 256,
            Rejected = 512,
            Incoming = EVENT_INCOMING,
            Outgoing = EVENT_OUTGOING,
            Missed = EVENT_MISSED,
            AnsweredElsewhere = EVENT_ANSWERED_ELSEWHERE,
        }

        private string _number;

        public HistoryEvent() { }

        protected HistoryEvent(MediaType mediaType, string remoteParty)
        {
            MediaType = mediaType;
            RemoteParty = remoteParty ?? string.Empty;
        }

        [XmlIgnore] public StatusType Status { get; set; }
        [XmlIgnore] public MediaType MediaType { get; set; }

        // Stored as numbers: StatusType has two names per bit.
        [XmlElement("Status")] public int StatusValue { get => (int)Status; set => Status = (StatusType)value; }
        [XmlElement("MediaType")] public int MediaTypeValue { get => (int)MediaType; set => MediaType = (MediaType)value; }

        public DateTime Date { get; set; } = DateTime.Now;
        /// <summary>
        /// Name of the other party, URL-encoded.
        /// </summary>
        public string DisplayName { get; set; } = string.Empty;
        public string RemoteParty { get; set; } = string.Empty;

        /// <summary>
        /// Number of the other party: the user part of RemoteParty unless set.
        /// </summary>
        public string Number
        {
            get => _number ?? UriUtils.GetNumberFromUri(RemoteParty);
            set => _number = value;
        }

        public int ThreadId { get; set; }
        /// <summary>
        /// Name of the message thread, URL-encoded.
        /// </summary>
        public string ThreadName { get; set; } = string.Empty;
        public string ThreadNumbers { get; set; } = string.Empty;
        public bool IsGroup { get; set; }
        public bool Seen { get; set; }
        public long SipSessionId { get; set; }
    }

    public class HistoryAVCallEvent : HistoryEvent
    {
        public HistoryAVCallEvent() { }

        public HistoryAVCallEvent(bool video, string remoteParty)
            : base(video ? MediaType.AudioVideo : MediaType.Audio, remoteParty)
        {
            StartTime = EndTime = Date;
        }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>
        /// True for a call placed on another phone by remote call control.
        /// </summary>
        public bool isRemote { get; set; }
        public string Avatar { get; set; } = string.Empty;

        /// <summary>
        /// Personal contact of the other party, found when the event is added or loaded.
        /// </summary>
        [XmlIgnore] public Contact Contact { get; set; }
        [XmlIgnore] public Contact CorporateContact { get; set; }
        [XmlIgnore] public bool IsResolved { get; set; }

        /// <summary>
        /// Looks the other party up among the contacts and fills name (encoded) and avatar from them when empty.
        /// </summary>
        public void Resolve(IContactService contacts)
        {
            if (contacts == null || string.IsNullOrEmpty(Number))
            {
                return;
            }
            Contact = contacts.ContactFind(Number);
            CorporateContact = contacts.CorporateContactFind(Number);
            var found = CorporateContact ?? Contact;
            IsResolved = found != null;
            if (found == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(DisplayName))
            {
                DisplayName = Uri.EscapeDataString(found.DisplayName ?? string.Empty);
            }
            if (string.IsNullOrEmpty(Avatar) && CorporateContact != null)
            {
                Avatar = CorporateContact.Avatar ?? string.Empty;
            }
        }
    }

    /// <summary>
    /// A conversation: its messages, newest first, in AllEvents.
    /// </summary>
    public class HistoryMessageThread : HistoryEvent
    {
        public HistoryMessageThread() { }

        public HistoryMessageThread(int threadId, string threadUris, MediaType mediaType)
            : base(mediaType, threadUris)
        {
            ThreadId = threadId;
            ThreadUris = threadUris ?? string.Empty;
            ThreadNumbers = StringUtils.GetStringFromList(StringUtils.GetNumbersFromUris(StringUtils.GetListFromString(ThreadUris)));
        }

        public List<HistoryEvent> AllEvents { get; set; } = new List<HistoryEvent>();
        /// <summary>
        /// URIs of the participants, joined by StringUtils.GetStringFromList.
        /// </summary>
        public string ThreadUris { get; set; } = string.Empty;
        public string Avatar { get; set; } = string.Empty;
        [XmlIgnore] public Contact CorporateContact { get; set; }
    }

    /// <summary>
    /// A text message (SMS, pager message or chat).
    /// </summary>
    public class HistoryShortMessageEvent : HistoryEvent
    {
        public HistoryShortMessageEvent() { }

        public HistoryShortMessageEvent(int threadId, string remoteParty, MediaType mediaType)
            : base(mediaType, remoteParty)
        {
            ThreadId = threadId;
        }

        public string Content { get; set; } = string.Empty;
    }

    /// <summary>
    /// A file sent or received over MSRP.
    /// </summary>
    public class HistoryFileTransferEvent : HistoryEvent
    {
        public HistoryFileTransferEvent() { }

        public HistoryFileTransferEvent(int threadId, string filePath, string remoteUri, TransferStatus transferStatus)
            : base(MediaType.FileTransfer, remoteUri)
        {
            ThreadId = threadId;
            FilePath = filePath;
        }

        public string FilePath { get; set; }
        [XmlIgnore] public MyMsrpSession MsrpSession { get; set; }
    }
}
