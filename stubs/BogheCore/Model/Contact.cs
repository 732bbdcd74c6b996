// Stand-in for the SIP client core (BogheCore), written for this project: contacts, groups and small account records.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using BogheCore.Events;
using BogheCore.Utils;

namespace BogheCore.Model
{
    /// <summary>
    /// A personal contact, or a corporate (directory) contact when IsCorporate is set.
    /// </summary>
    public class Contact
    {
        private string _contactType;

        public string UniqueId { get; set; } = string.Empty;
        public string PresenceId { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public string DisplayFirstName { get; set; } = string.Empty;
        public string DisplayLastName { get; set; } = string.Empty;
        public string DisplayMiddleName { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string Department { get; set; } = string.Empty;
        public string Company { get; set; } = string.Empty;
        /// <summary>
        /// Picture as base64 text.
        /// </summary>
        public string Avatar { get; set; } = string.Empty;

        /// <summary>
        /// "Corporate" for directory contacts, "Personal" otherwise, unless set.
        /// </summary>
        public string ContactType
        {
            get => _contactType ?? (IsCorporate ? "Corporate" : "Personal");
            set => _contactType = value;
        }

        public bool IsCorporate { get; set; }
        public bool IsFavourite { get; set; }
        public bool Rcs { get; set; }
        /// <summary>
        /// Index of the contact's group (0 = default group).
        /// </summary>
        public int GroupIndex { get; set; }
        /// <summary>
        /// Group the list sorts it under: GroupIndex, or -1 for favourites.
        /// </summary>
        public int GroupSortingIndex { get; set; }

        public string Work1Phone { get; set; } = string.Empty;
        public string Work1PhoneShort { get; set; } = string.Empty;
        public string MobilePhone { get; set; } = string.Empty;
        public string MobilePhoneShort { get; set; } = string.Empty;
        public string HomePhone { get; set; } = string.Empty;
        public string Additional1Phone { get; set; } = string.Empty;
        public string Additional2Phone { get; set; } = string.Empty;
        public string Additional3Phone { get; set; } = string.Empty;
        public string Additional4Phone { get; set; } = string.Empty;
        public string Additional5Phone { get; set; } = string.Empty;

        public string UriStringWork { get; set; } = string.Empty;
        public string UriStringWorkShort { get; set; } = string.Empty;
        public string UriStringMobile { get; set; } = string.Empty;
        public string UriStringMobileShort { get; set; } = string.Empty;
        public string UriStringHome { get; set; } = string.Empty;
        public string UriStringAdditional1 { get; set; } = string.Empty;
        public string UriStringAdditional2 { get; set; } = string.Empty;
        public string UriStringAdditional3 { get; set; } = string.Empty;
        public string UriStringAdditional4 { get; set; } = string.Empty;
        public string UriStringAdditional5 { get; set; } = string.Empty;

        /// <summary>
        /// Last known presence (not stored).
        /// </summary>
        [XmlIgnore] public PresenceStatus PresenceStatus { get; set; } = PresenceStatus.Offline;
        [XmlIgnore] public string FreeText { get; set; } = string.Empty;
        [XmlIgnore] public DateTime Timestamp { get; set; }

        public IEnumerable<string> Numbers() =>
            new[] { Work1Phone, Work1PhoneShort, MobilePhone, MobilePhoneShort, HomePhone,
                    Additional1Phone, Additional2Phone, Additional3Phone, Additional4Phone, Additional5Phone }
            .Where(n => !string.IsNullOrEmpty(n));

        public IEnumerable<string> Uris() =>
            new[] { UriStringWork, UriStringWorkShort, UriStringMobile, UriStringMobileShort, UriStringHome,
                    UriStringAdditional1, UriStringAdditional2, UriStringAdditional3, UriStringAdditional4, UriStringAdditional5 }
            .Where(u => !string.IsNullOrEmpty(u));

        /// <summary>
        /// True when one of the contact's numbers or URIs names the same party as the number or URI given.
        /// </summary>
        public bool HasNumber(string numberOrUri)
        {
            var wanted = UriUtils.NormalizeNumber(UriUtils.GetNumberFromUri(numberOrUri));
            if (wanted.Length == 0)
            {
                return false;
            }
            return Numbers().Concat(Uris().Select(UriUtils.GetNumberFromUri))
                .Any(n => UriUtils.NormalizeNumber(n) == wanted);
        }

        public override string ToString() => DisplayName;
    }

    public class Group
    {
        public Group() { }

        public Group(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public string Name { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public override string ToString() => DisplayName;
    }

    /// <summary>
    /// A phone a call can be controlled on (remote call control).
    /// </summary>
    public class Terminal
    {
        public Terminal() { }

        public Terminal(string id, string label, string dn)
        {
            Id = id;
            Label = label;
            Dn = dn;
        }

        public string Id { get; set; }
        public string Label { get; set; }
        public string Dn { get; set; }
    }

    /// <summary>
    /// Codes the phone system takes for call pick-up and transfer.
    /// </summary>
    public class UICC_Code
    {
        public UICC_Code() { }

        public UICC_Code(string pickup, string transfer)
        {
            Pickup = pickup;
            Transfer = transfer;
        }

        public string Pickup { get; set; }
        public string Transfer { get; set; }
    }

    public enum TransferStatus
    {
        Outgoing,
    }

    /// <summary>
    /// An observable collection that can swap its whole content with one reset notification.
    /// </summary>
    public class MyObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Raised when an item's data changed in place (see RaiseItemPropChanged).
        /// </summary>
        public event EventHandler<StringEventArgs> onItemPropChanged;

        public void ReplaceRange(IEnumerable<T> items)
        {
            var copy = items?.ToList() ?? new List<T>();
            CheckReentrancy();
            Items.Clear();
            foreach (var item in copy)
            {
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void RaiseItemPropChanged() =>
            onItemPropChanged?.Invoke(this, new StringEventArgs());
    }
}
