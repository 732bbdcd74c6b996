// Stand-in for the Exchange server behind the contact service, written for this project: no server can be had, so it serves the mailboxes it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BogheCore.Model;

namespace BogheCore.Services.Impl
{
    /// <summary>
    /// The contacts folders of Exchange mailboxes. Each contact put in gets the next change number; a sync state is
    /// the last change number a client has taken ("" or null: none yet, so every contact is new to it).
    /// </summary>
    public static class ExchangeServer
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Contact));
        private static readonly Dictionary<string, Mailbox> Mailboxes = new Dictionary<string, Mailbox>(StringComparer.OrdinalIgnoreCase);
        private static int _lastChange;

        /// <summary>The client's incremental-sync state (Infrastructure.Exchange.ExchangeWebService.SyncState).</summary>
        public static string SyncState { get; set; }

        /// <summary>Puts a copy of the contact into the mailbox (made with this password when new), replacing the one with its UniqueId.</summary>
        public static void PutContact(string mail, string password, Contact contact)
        {
            if (string.IsNullOrEmpty(contact.UniqueId)) contact.UniqueId = Guid.NewGuid().ToString("N");
            var text = new StringWriter();
            Serializer.Serialize(text, contact);
            lock (Mailboxes)
            {
                if (!Mailboxes.TryGetValue(mail, out var box)) Mailboxes[mail] = box = new Mailbox { Password = password };
                box.Items[contact.UniqueId] = new KeyValuePair<int, string>(++_lastChange, text.ToString());
            }
        }

        /// <summary>
        /// Copies of the contacts changed after syncState, oldest change first, with syncState moved on to the last of
        /// them; null when the mailbox does not exist or the password is wrong.
        /// </summary>
        public static List<Contact> GetContacts(string mail, string password, ref string syncState)
        {
            lock (Mailboxes)
            {
                if (mail == null || !Mailboxes.TryGetValue(mail, out var box) || box.Password != password) return null;
                int.TryParse(syncState, out var taken);
                var changed = box.Items.Values.Where(i => i.Key > taken).OrderBy(i => i.Key).ToList();
                if (changed.Count > 0) syncState = changed.Last().Key.ToString();
                return changed.Select(i => (Contact)Serializer.Deserialize(new StringReader(i.Value))).ToList();
            }
        }

        private class Mailbox
        {
            public string Password;
            public readonly Dictionary<string, KeyValuePair<int, string>> Items = new Dictionary<string, KeyValuePair<int, string>>();
        }
    }
}
