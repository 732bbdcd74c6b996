// Stand-in for the SIP client core (BogheCore), written for this project: event arguments of the local services.
using System;
using System.Collections.Generic;

namespace BogheCore.Events
{
    /// <summary>
    /// History changes. RESET (0): the lists were reloaded or cleared.
    /// </summary>
    public enum HistoryEventTypes
    {
        RESET = 0,
        ADDED,
        REMOVING,
        UPDATED,
        HistoryCompleteAdded,
        DELETED,
        CLEARED,
    }

    public class HistoryEventArgs : EventArgs
    {
        public HistoryEventArgs(HistoryEventTypes type, object item = null)
        {
            Type = type;
            Item = item;
        }

        public HistoryEventTypes Type { get; }
        /// <summary>
        /// The event added, changed or removed (null for a reset or clear).
        /// </summary>
        public object Item { get; }
    }

    /// <summary>
    /// Personal contacts raise Created/Modified/Deleted; corporate ones CONTACT_ADDED/_UPDATED/_DELETED.
    /// </summary>
    public enum ContactEventTypes
    {
        Created,
        Modified,
        Deleted,
        CONTACT_ADDED,
        CONTACT_UPDATED,
        CONTACT_DELETED,
        GROUP_ADDED,
        GROUP_UPDATED,
        GROUP_DELETED,
    }

    public class ExtrasEventArgs : EventArgs
    {
        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public object GetExtra(string key) => key != null && _extras.TryGetValue(key, out var v) ? v : null;

        public ExtrasEventArgs AddExtra(string key, object value)
        {
            _extras[key] = value;
            return this;
        }
    }

    /// <summary>
    /// Contact change; extra "contact" (or "group") holds the item.
    /// </summary>
    public class ContactEventArgs : ExtrasEventArgs
    {
        public ContactEventArgs(ContactEventTypes type) => Type = type;

        public ContactEventTypes Type { get; }
    }

    /// <summary>
    /// An item of a MyObservableCollection changed in place.
    /// </summary>
    public class StringEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A configuration value was written: folder (or "ACCOUNT"+n section), entry, and the value as set.
    /// </summary>
    public class ConfigurationEventArgs : EventArgs
    {
        public ConfigurationEventArgs(string folder, string entry, object value)
        {
            Folder = folder;
            Entry = entry;
            Value = value;
        }

        public string Folder { get; }
        public string Entry { get; }
        public object Value { get; }
    }
}

namespace BogheCore.Events.Contact
{
    /// <summary>
    /// Progress of a contact synchronisation with a mail server.
    /// </summary>
    public class ContactSyncEventArgs : EventArgs
    {
        public ContactSyncEventArgs(int processedContacts, int allContacts, bool finished)
        {
            ProcessedContacts = processedContacts;
            AllContacts = allContacts;
            Finished = finished;
        }

        public int ProcessedContacts { get; }
        public int AllContacts { get; }
        public bool Finished { get; }
    }
}
