// Stand-in for the SIP client core (BogheCore), written for this project: contacts, favourite corporate contacts and groups kept in contacts.xml in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BogheCore.Events;
using BogheCore.Events.Contact;
using BogheCore.Model;

namespace BogheCore.Services.Impl
{
    /// <summary>
    /// File content of the contact service.
    /// </summary>
    public class ContactStore
    {
        public List<Contact> Contacts { get; set; } = new List<Contact>();
        public List<Contact> CorporateContacts { get; set; } = new List<Contact>();
        public List<Group> Groups { get; set; } = new List<Group>();
    }

    /// <summary>
    /// Personal contacts, corporate contacts kept as favourites, and groups (found by position: index 0 is the
    /// default group). Every change is written to the file and raised as a contact event.
    /// Exchange contacts come from the ExchangeServer stand-in and are stored as personal contacts.
    /// </summary>
    public class ContactService : LocalService, IContactService
    {
        public const string ContactsFileName = "contacts.xml";
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ContactStore));

        private readonly MyObservableCollection<Contact> _contacts = new MyObservableCollection<Contact>();
        private readonly List<Contact> _corporate = new List<Contact>();
        private readonly List<Group> _groups = new List<Group>();

        public ContactService(ServiceManager manager) : base(manager) { }

        protected override string FileName => ContactsFileName;

        public event EventHandler<ContactEventArgs> onContactEvent;
        public event EventHandler<ContactEventArgs> onCorporateContactEvent;
        public event EventHandler<ContactSyncEventArgs> onExchangeSyncEvent;

        public MyObservableCollection<Contact> Contacts { get { Load(); return _contacts; } }
        public List<Contact> CorporateContacts { get { Load(); return _corporate; } }
        public IList<Group> Groups { get { Load(); return _groups; } }

        public Contact ContactFind(string numberOrUri) => Contacts.ToList().FirstOrDefault(c => c.HasNumber(numberOrUri));

        public Contact CorporateContactFind(string numberOrUri) => CorporateContacts.ToList().FirstOrDefault(c => c.HasNumber(numberOrUri));

        public Contact CorporateContactFindUris(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return null;
            }
            var all = CorporateContacts.ToList();
            return all.FirstOrDefault(c => c.Uris().Any(u => string.Equals(u, uri, StringComparison.OrdinalIgnoreCase)))
                   ?? all.FirstOrDefault(c => c.HasNumber(uri));
        }

        public Contact ContactFindFromFullName(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
            {
                return null;
            }
            return CorporateContacts.ToList().Concat(Contacts.ToList()).FirstOrDefault(c => c.DisplayName == displayName);
        }

        public bool ContactAdd(Contact contact)
        {
            if (contact == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(contact.UniqueId))
            {
                contact.UniqueId = Guid.NewGuid().ToString("N");
            }
            if (IndexIn(CorporateContacts, contact) >= 0 || IndexIn(Contacts, contact) >= 0)
            {
                return false;
            }
            if (contact.IsCorporate)
            {
                lock (Sync)
                {
                    _corporate.Add(contact);
                }
            }
            else
            {
                _contacts.Add(contact);
            }
            Changed(contact, contact.IsCorporate ? ContactEventTypes.CONTACT_ADDED : ContactEventTypes.Created);
            return true;
        }

        public bool ContactUpdate(Contact contact)
        {
            if (contact == null)
            {
                return false;
            }
            int i;
            if ((i = IndexIn(CorporateContacts, contact)) >= 0)
            {
                lock (Sync)
                {
                    _corporate[i] = contact;
                }
                Changed(contact, ContactEventTypes.CONTACT_UPDATED);
            }
            else if ((i = IndexIn(Contacts, contact)) >= 0)
            {
                if (!ReferenceEquals(_contacts[i], contact))
                {
                    _contacts[i] = contact;
                }
                _contacts.RaiseItemPropChanged();
                Changed(contact, ContactEventTypes.Modified);
            }
            else
            {
                return false;
            }
            return true;
        }

        public bool ContactUpdate(Contact contact, int index)
        {
            lock (Sync)
            {
                if (contact == null || index < 0 || index >= CorporateContacts.Count)
                {
                    return false;
                }
                _corporate[index] = contact;
            }
            Changed(contact, ContactEventTypes.CONTACT_UPDATED);
            return true;
        }

        public bool ContactDelete(Contact contact)
        {
            if (contact == null)
            {
                return false;
            }
            int i;
            if ((i = IndexIn(CorporateContacts, contact)) >= 0)
            {
                lock (Sync)
                {
                    _corporate.RemoveAt(i);
                }
                Changed(contact, ContactEventTypes.CONTACT_DELETED);
            }
            else if ((i = IndexIn(Contacts, contact)) >= 0)
            {
                _contacts.RemoveAt(i);
                Changed(contact, ContactEventTypes.Deleted);
            }
            else
            {
                return false;
            }
            return true;
        }

        public Group GroupFind(string name) => string.IsNullOrEmpty(name) ? null : Groups.FirstOrDefault(g => g.Name == name);

        public Group GroupFindByIndex(int index) => index >= 0 && index < Groups.Count ? Groups[index] : null;

        public bool GroupAdd(Group group)
        {
            if (group == null || Groups.Contains(group) || GroupFind(group.Name) != null)
            {
                return false;
            }
            lock (Sync)
            {
                _groups.Add(group);
            }
            GroupChanged(group, ContactEventTypes.GROUP_ADDED);
            return true;
        }

        public bool GroupUpdate(Group group)
        {
            if (group == null)
            {
                return false;
            }
            var i = Groups.IndexOf(group);
            if (i < 0 && (i = _groups.FindIndex(g => g.Name == group.Name)) < 0)
            {
                return false;
            }
            lock (Sync)
            {
                _groups[i] = group;
            }
            GroupChanged(group, ContactEventTypes.GROUP_UPDATED);
            return true;
        }

        /// <summary>
        /// Removes a group; its contacts move to the default group and later groups move up one place.
        /// </summary>
        public bool GroupDelete(Group group)
        {
            var i = group == null ? -1 : Groups.IndexOf(group);
            if (i < 0)
            {
                return false;
            }
            lock (Sync)
            {
                _groups.RemoveAt(i);
            }
            foreach (var c in _contacts)
            {
                c.GroupIndex = c.GroupIndex == i ? 0 : c.GroupIndex > i ? c.GroupIndex - 1 : c.GroupIndex;
                if (c.GroupSortingIndex >= 0)
                {
                    c.GroupSortingIndex = c.GroupSortingIndex == i ? 0 : c.GroupSortingIndex > i ? c.GroupSortingIndex - 1 : c.GroupSortingIndex;
                }
            }
            GroupChanged(group, ContactEventTypes.GROUP_DELETED);
            return true;
        }

        /// <summary>
        /// Stores every contact of the mailbox and moves ExchangeServer.SyncState on to them.
        /// </summary>
        public void GetExchangeContacts(string user, string mail, string password)
        {
            string state = null;
            ImportExchange(mail, password, ref state);
            ExchangeServer.SyncState = state ?? ExchangeServer.SyncState;
        }

        /// <summary>
        /// Stores the mailbox's changes since ExchangeServer.SyncState and moves that state on.
        /// </summary>
        public void SyncExchangeContacts(string user, string mail, string password)
        {
            var state = ExchangeServer.SyncState;
            ImportExchange(mail, password, ref state);
            ExchangeServer.SyncState = state;
        }

        public void StartWithSip() => Load();

        protected override void Read(string path)
        {
            ContactStore store = (ContactStore)Deserialize(Serializer, path) ?? new ContactStore();
            _contacts.ReplaceRange(store.Contacts);
            _corporate.Clear();
            _corporate.AddRange(store.CorporateContacts);
            _groups.Clear();
            _groups.AddRange(store.Groups);
        }

        protected override void Write(string path)
        {
            var store = new ContactStore { Contacts = _contacts.ToList(), CorporateContacts = _corporate.ToList(), Groups = _groups.ToList() };
            using (var stream = File.Create(path))
            {
                Serializer.Serialize(stream, store);
            }
        }

        /// <summary>
        /// Stores the fetched contacts as personal contacts (replacing those with the same UniqueId), raising
        /// onExchangeSyncEvent after each; wrong credentials fetch nothing and raise nothing.
        /// </summary>
        private void ImportExchange(string mail, string password, ref string state)
        {
            var fetched = ExchangeServer.GetContacts(mail, password, ref state);
            for (var i = 0; i < (fetched?.Count ?? 0); i++)
            {
                if (!ContactUpdate(fetched[i]))
                {
                    ContactAdd(fetched[i]);
                }
                Raise(onExchangeSyncEvent, new ContactSyncEventArgs(i + 1, fetched.Count, i + 1 == fetched.Count));
            }
        }

        /// <summary>
        /// Position of the same object, else of a contact with the same UniqueId; -1 if none.
        /// </summary>
        private static int IndexIn(IList<Contact> list, Contact contact)
        {
            var items = list.ToList();
            var i = items.IndexOf(contact);
            return i >= 0 || string.IsNullOrEmpty(contact.UniqueId) ? i : items.FindIndex(c => c.UniqueId == contact.UniqueId);
        }

        private void Changed(Contact contact, ContactEventTypes type)
        {
            Save();
            var args = new ContactEventArgs(type);
            args.AddExtra("contact", contact);
            var corporate = type >= ContactEventTypes.CONTACT_ADDED && type <= ContactEventTypes.CONTACT_DELETED;
            Raise(corporate ? onCorporateContactEvent : onContactEvent, args);
        }

        private void GroupChanged(Group group, ContactEventTypes type)
        {
            Save();
            var args = new ContactEventArgs(type);
            args.AddExtra("group", group);
            Raise(onContactEvent, args);
        }
    }
}
