using System;
using System.Collections.Generic;
using System.Linq;
using BogheCore;
using BogheCore.Model;
using BogheCore.Utils;
using Infrastructure.Events;

namespace Infrastructure.Services
{
    /// <summary>
    /// The last presence known for a remote party.
    /// </summary>
    public class PresenceTuple
    {
        public PresenceTuple(PresenceStatus status, string note, DateTime timestamp, bool obtainedTimestamp)
        {
            Status = status;
            Note = note ?? string.Empty;
            Timestamp = timestamp;
            ObtainedTimestamp = obtainedTimestamp;
        }

        public PresenceStatus Status { get; }
        public string Note { get; }
        /// <summary>
        /// When the status was set (the presence document's time, or when it arrived).
        /// </summary>
        public DateTime Timestamp { get; }
        /// <summary>
        /// True when Timestamp came from the presence document itself.
        /// </summary>
        public bool ObtainedTimestamp { get; }
    }

    /// <summary>
    /// Presence of remote parties, as received from the presence server.
    /// </summary>
    public interface IPresenceStorageService
    {
        /// <summary>
        /// By number or SIP URI ("sip:1234@host", "1234"); null when unknown.
        /// </summary>
        PresenceTuple GetPresenceTuple(string number);

        /// <summary>
        /// By the contact's presence id, then its URIs and numbers; null when unknown.
        /// </summary>
        PresenceTuple GetPresenceTuple(Contact contact);

        /// <summary>
        /// Stores a presence and tells the views showing that party (RefreshContactsViewEvent).
        /// </summary>
        void SetPresence(string uriOrNumber, PresenceStatus status, string note, DateTime? timestamp);

        void Clear();
    }

    public class PresenceStorageService : IPresenceStorageService
    {
        private readonly Dictionary<string, PresenceTuple> _presence = new Dictionary<string, PresenceTuple>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The storage key of a party: the user part of a SIP/tel URI without parameters, or the number itself;
        /// "sip:1234@host;user=phone" and "tel:1234" both give "1234". Null for an empty text.
        /// </summary>
        private static string Key(string uriOrNumber)
        {
            string key = UriUtils.GetNumberFromUri(uriOrNumber);
            return key.Length == 0 ? null : key;
        }

        public PresenceTuple GetPresenceTuple(string number)
        {
            string key = Key(number);
            if (key == null)
            {
                return null;
            }
            lock (_presence)
            {
                return _presence.TryGetValue(key, out PresenceTuple tuple) ? tuple : null;
            }
        }

        public PresenceTuple GetPresenceTuple(Contact contact)
        {
            if (contact == null)
            {
                return null;
            }
            foreach (string id in new[] { contact.PresenceId }.Concat(contact.Uris()).Concat(contact.Numbers()))
            {
                PresenceTuple tuple = GetPresenceTuple(id);
                if (tuple != null)
                {
                    return tuple;
                }
            }
            return null;
        }

        public void SetPresence(string uriOrNumber, PresenceStatus status, string note, DateTime? timestamp)
        {
            string key = Key(uriOrNumber);
            if (key == null)
            {
                return;
            }
            lock (_presence)
            {
                _presence[key] = new PresenceTuple(status, note, timestamp ?? DateTime.Now, timestamp.HasValue);
            }
            Global.Global._eventAggregator?.GetEvent<RefreshContactsViewEvent>().Publish(uriOrNumber);
        }

        public void Clear()
        {
            lock (_presence)
            {
                _presence.Clear();
            }
        }
    }
}
