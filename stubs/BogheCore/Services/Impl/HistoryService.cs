// Stand-in for the SIP client core (BogheCore), written for this project: call and message history kept in history.xml in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BogheCore.Events;
using BogheCore.Model;
using BogheCore.Utils;
using static BogheCore.Model.Configuration;

namespace BogheCore.Services.Impl
{
    /// <summary>
    /// File content of the history service.
    /// </summary>
    public class HistoryStore
    {
        public List<HistoryEvent> Events { get; set; } = new List<HistoryEvent>();
    }

    /// <summary>
    /// Calls and message threads, newest first. Messages are filed into the thread of their ThreadId
    /// (SMS, chat, or pager-message/file-transfer threads). Every change is written to the file; a missed call
    /// also sets the missed state (AreMissedEvents, MissedEventTypes) and stores it in the GUI settings.
    /// </summary>
    public class HistoryService : LocalService, IHistoryService
    {
        public const string HistoryFileName = "history.xml";
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(HistoryStore));

        private readonly List<HistoryEvent> _events = new List<HistoryEvent>();
        private List<MediaType> _missedEventTypes = new List<MediaType>();

        public HistoryService(ServiceManager manager) : base(manager) { }

        protected override string FileName => HistoryFileName;

        public event EventHandler<HistoryEventArgs> onHistoryEvent;

        public List<HistoryEvent> Events
        {
            get
            {
                Load();
                lock (Sync)
                {
                    return _events.ToList();
                }
            }
        }
        /// <summary>
        /// Every message thread (pager messages and files, SMS, chat): the list the Chats screen shows.
        /// </summary>
        public List<HistoryEvent> EventsIm => Threads(MediaType.Messaging);
        public List<HistoryEvent> EventsSms => Threads(MediaType.Sms);
        public List<HistoryEvent> EventsChat => Threads(MediaType.Chat);

        public bool AreMissedEvents { get; set; }

        public List<MediaType> MissedEventTypes
        {
            get => _missedEventTypes;
            set => _missedEventTypes = value ?? new List<MediaType>();
        }

        private IContactService ContactService => Manager?.ContactService;

        public void AddEvent(HistoryEvent historyEvent)
        {
            if (historyEvent == null)
            {
                return;
            }
            Load();
            var type = HistoryEventTypes.ADDED;
            lock (Sync)
            {
                if (historyEvent is HistoryMessageThread thread)
                {
                    if (FindThread(thread.ThreadId, thread.MediaType, false) != null)
                    {
                        return;
                    }
                    Resolve(thread);
                    _events.Insert(0, thread);
                }
                else if ((historyEvent.MediaType & MediaType.Messaging) != 0)
                {
                    var owner = FindThread(historyEvent.ThreadId, historyEvent.MediaType, historyEvent.MediaType == MediaType.FileTransfer);
                    if (owner == null)
                    {
                        owner = new HistoryMessageThread(historyEvent.ThreadId, historyEvent.RemoteParty,
                            historyEvent.MediaType == MediaType.FileTransfer ? MediaType.Message : historyEvent.MediaType)
                        { IsGroup = historyEvent.IsGroup, ThreadName = historyEvent.ThreadName ?? string.Empty };
                        Resolve(owner);
                    }
                    else
                    {
                        _events.Remove(owner);
                        type = HistoryEventTypes.UPDATED;
                    }
                    owner.AllEvents.Insert(0, historyEvent);
                    owner.Date = historyEvent.Date;
                    owner.Status = historyEvent.Status;
                    owner.Seen = historyEvent.Seen;
                    _events.Insert(0, owner);
                }
                else
                {
                    (historyEvent as HistoryAVCallEvent)?.Resolve(ContactService);
                    _events.Insert(0, historyEvent);
                    if (historyEvent.Status == HistoryEvent.StatusType.Missed)
                    {
                        AreMissedEvents = true;
                        if (!_missedEventTypes.Contains(historyEvent.MediaType))
                        {
                            _missedEventTypes.Add(historyEvent.MediaType);
                        }
                        Manager?.ConfigurationService.Set(ConfFolder.GUI, ConfEntry.ARE_MISSED_EVENTS, true);
                        Manager?.ConfigurationService.Set(ConfFolder.GUI, ConfEntry.MISSED_EVENT_TYPES, StringUtils.GetStringFromMediaTypeList(_missedEventTypes));
                    }
                }
            }
            Save();
            Raise(onHistoryEvent, new HistoryEventArgs(type, historyEvent));
            Raise(onHistoryEvent, new HistoryEventArgs(HistoryEventTypes.HistoryCompleteAdded, historyEvent));
        }

        public void UpdateEvent(HistoryEvent historyEvent) => Save();

        public void DeleteEvent(HistoryEvent historyEvent)
        {
            if (historyEvent == null)
            {
                return;
            }
            Load();
            bool removed;
            lock (Sync)
            {
                removed = _events.Remove(historyEvent) ||
                          _events.OfType<HistoryMessageThread>().Any(t => t.AllEvents.Remove(historyEvent));
            }
            if (!removed)
            {
                return;
            }
            Save();
            // Raised once the event is gone, so a list that reloads on it no longer shows it.
            Raise(onHistoryEvent, new HistoryEventArgs(HistoryEventTypes.REMOVING, historyEvent));
            Raise(onHistoryEvent, new HistoryEventArgs(HistoryEventTypes.DELETED, historyEvent));
        }

        public void ClearCalls()
        {
            AreMissedEvents = false;
            _missedEventTypes.Clear();
            ClearWhere(e => !(e is HistoryMessageThread));
        }

        public void ClearSMS() => ClearWhere(e => e is HistoryMessageThread && ListOf(e.MediaType) == MediaType.Sms);

        /// <summary>
        /// Clears the pager-message, file-transfer and chat threads.
        /// </summary>
        public void ClearIM() => ClearWhere(e => e is HistoryMessageThread && ListOf(e.MediaType) != MediaType.Sms);

        public void Clear()
        {
            AreMissedEvents = false;
            _missedEventTypes.Clear();
            ClearWhere(e => true);
        }

        protected override void Read(string path)
        {
            var store = (HistoryStore)Deserialize(Serializer, path) ?? new HistoryStore();
            _events.Clear();
            _events.AddRange(store.Events.Where(e => e != null));
            foreach (var call in _events.OfType<HistoryAVCallEvent>())
            {
                call.Resolve(ContactService);
            }
            foreach (var thread in _events.OfType<HistoryMessageThread>())
            {
                Resolve(thread);
            }
        }

        protected override void Write(string path)
        {
            using (var stream = File.Create(path))
            {
                Serializer.Serialize(stream, new HistoryStore { Events = _events.ToList() });
            }
        }

        /// <summary>
        /// Which list a thread of this media belongs to: Sms, Chat, or Message (pager messages and files).
        /// </summary>
        private static MediaType ListOf(MediaType media) =>
            media == MediaType.Sms ? MediaType.Sms : media == MediaType.Chat ? MediaType.Chat : MediaType.Message;

        /// <summary>
        /// The threads of one list (Sms, Chat or Message), or of all three for Messaging.
        /// </summary>
        private List<HistoryEvent> Threads(MediaType list)
        {
            Load();
            lock (Sync)
            {
                return _events.Where(e => e is HistoryMessageThread && (ListOf(e.MediaType) & list) != 0).ToList();
            }
        }

        /// <summary>
        /// The contact of a one-to-one thread: a kept corporate contact, else a personal one; a thread with no name takes the contact's.
        /// </summary>
        private void Resolve(HistoryMessageThread thread)
        {
            if (!thread.IsGroup)
            {
                thread.CorporateContact = ContactService?.CorporateContactFind(thread.Number) ?? ContactService?.ContactFind(thread.Number);
            }
            if (thread.CorporateContact != null && string.IsNullOrEmpty(thread.DisplayName))
            {
                thread.DisplayName = thread.CorporateContact.DisplayName ?? string.Empty;
            }
        }

        private HistoryMessageThread FindThread(int threadId, MediaType media, bool anyList)
        {
            var threads = _events.OfType<HistoryMessageThread>().Where(t => t.ThreadId == threadId).ToList();
            return threads.FirstOrDefault(t => ListOf(t.MediaType) == ListOf(media)) ?? (anyList ? threads.FirstOrDefault() : null);
        }

        private void ClearWhere(Predicate<HistoryEvent> match)
        {
            Load();
            lock (Sync)
            {
                _events.RemoveAll(match);
            }
            Save();
            Raise(onHistoryEvent, new HistoryEventArgs(HistoryEventTypes.RESET));
            Raise(onHistoryEvent, new HistoryEventArgs(HistoryEventTypes.CLEARED));
        }
    }
}
