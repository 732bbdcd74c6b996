// Stand-in for the Exchange server behind the contact service, written for this project: no server can be had, so it serves the mailboxes kept in exchange.xml in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BogheCore.Model;

namespace BogheCore.Services.Impl
{
    /// <summary>
    /// The contacts folders of Exchange mailboxes, kept in FileName in the data folder (its shape: README.md) and read
    /// again for every request. Each contact written in without a change number gets its mailbox's next one; a sync state names a mailbox
    /// and the last change number a client has taken from it ("", null or another mailbox's state: none yet, so every
    /// contact is new to it).
    /// </summary>
    public static class ExchangeServer
    {
        public const string FileName = "exchange.xml";
        private static readonly XmlSerializer FileSerializer = new XmlSerializer(typeof(List<Mailbox>), new XmlRootAttribute("Mailboxes"));
        private static readonly object Lock = new object();

        /// <summary>
        /// The client's incremental-sync state (Infrastructure.Exchange.ExchangeWebService.SyncState).
        /// </summary>
        public static string SyncState { get; set; }

        private static string FilePath => Path.Combine(ServiceManager.SharedManager?.ApplicationDataPath ?? ServiceManager.DefaultApplicationDataPath, FileName);

        /// <summary>
        /// The contacts changed after syncState (read afresh from the file), oldest change first, with syncState moved on to the mailbox's
        /// last change; null when the mailbox does not exist or the password is wrong.
        /// </summary>
        public static List<Contact> GetContacts(string mail, string password, ref string syncState)
        {
            lock (Lock)
            {
                var box = mail == null ? null : Read().FirstOrDefault(b => string.Equals(b.Mail, mail, StringComparison.OrdinalIgnoreCase));
                if (box == null || box.Password != password)
                {
                    return null;
                }
                var taken = 0;
                if (syncState != null && syncState.StartsWith(mail + "/", StringComparison.OrdinalIgnoreCase))
                {
                    int.TryParse(syncState.Substring(mail.Length + 1), out taken);
                }
                syncState = mail + "/" + box.LastChange;
                return box.Items.Where(i => i.Change > taken).OrderBy(i => i.Change).Select(i => i.Contact).ToList();
            }
        }

        /// <summary>
        /// The file's mailboxes (none when it is missing or unreadable); entries written without a change number or UniqueId get them, and the file is written back.
        /// </summary>
        private static List<Mailbox> Read()
        {
            List<Mailbox> mailboxes;
            try
            {
                using (var stream = File.OpenRead(FilePath))
                {
                    mailboxes = (List<Mailbox>)FileSerializer.Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return new List<Mailbox>();
            }
            var given = false;
            foreach (var box in mailboxes)
            {
                box.LastChange = box.Items.Select(i => i.Change).Concat(new[] { box.LastChange }).Max();
                foreach (var item in box.Items.Where(i => i.Change <= 0 || string.IsNullOrEmpty(i.Contact.UniqueId)))
                {
                    if (string.IsNullOrEmpty(item.Contact.UniqueId))
                    {
                        item.Contact.UniqueId = Guid.NewGuid().ToString("N");
                    }
                    item.Change = ++box.LastChange;
                    given = true;
                }
            }
            if (given)
            {
                Write(mailboxes);
            }
            return mailboxes;
        }

        private static void Write(List<Mailbox> mailboxes)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                using (var stream = File.Create(FilePath))
                {
                    FileSerializer.Serialize(stream, mailboxes);
                }
            }
            catch (Exception) { } // not written: the mailboxes are served as read
        }

        public class Mailbox
        {
            [XmlAttribute] public string Mail;
            [XmlAttribute] public string Password;
            [XmlAttribute] public int LastChange;
            [XmlElement("Item")] public List<Item> Items = new List<Item>();
        }

        /// <summary>
        /// A contact of a mailbox with the change number it was last put in with.
        /// </summary>
        public class Item
        {
            [XmlAttribute] public int Change;
            public Contact Contact;
        }
    }
}
