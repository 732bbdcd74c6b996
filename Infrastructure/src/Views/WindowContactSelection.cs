using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BogheCore.Model;
using BogheCore.Services;
using Infrastructure.Services.Impl;

namespace Infrastructure.Views
{
    /// <summary>
    /// A modal window listing the personal and corporate contacts to pick numbers from (e.g. a forwarding
    /// target). It shows itself from the constructor; ContactList holds the numbers picked once it closes.
    /// Item views pick through the static ContactListAdd / CloseWindow and read _multiple, _work, _mobile.
    /// A DataTemplate resource keyed "ContactSelectionItemTemplate" (e.g. from the settings module) shows the
    /// contacts; without it each shows its name and numbers, and a double click or Enter picks its first allowed number.
    /// </summary>
    public class WindowContactSelection : Window
    {
        public const string ItemTemplateKey = "ContactSelectionItemTemplate";
        private static WindowContactSelection _current;

        /// <summary>
        /// Whether several numbers may be picked (else the first pick closes the window).
        /// </summary>
        public static bool _multiple { get; private set; }
        public static bool _work { get; private set; }
        public static bool _mobile { get; private set; }

        private readonly List<Contact> _contacts;
        private readonly ListBox _list;

        public List<string> ContactList { get; } = new List<string>();

        public WindowContactSelection(bool multiple, bool work, bool mobile)
        {
            _multiple = multiple;
            _work = work;
            _mobile = mobile;
            _current = this;

            IContactService service = Win32ServiceManager.SharedManager.ContactService;
            _contacts = (service?.Contacts ?? Enumerable.Empty<Contact>())
                .Concat(service?.CorporateContacts ?? Enumerable.Empty<Contact>())
                .Where(c => c != null && PickNumber(c, work, mobile) != null)
                .OrderBy(c => c.DisplayName, StringComparer.CurrentCultureIgnoreCase)
                .ToList();

            Title = embedded.Strings.ChooseContact;
            Width = 360;
            Height = 480;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            if (Application.Current?.MainWindow != null && Application.Current.MainWindow.IsVisible)
            {
                Owner = Application.Current.MainWindow;
            }

            var search = new TextBox { Margin = new Thickness(6) };
            _list = new ListBox { Margin = new Thickness(6, 0, 6, 6), ItemsSource = _contacts };
            if (TryFindResource(ItemTemplateKey) is DataTemplate template)
            {
                _list.ItemTemplate = template;
            }
            else
            {
                _list.DisplayMemberPath = nameof(Contact.DisplayName);
            }
            search.TextChanged += (s, e) => Filter(search.Text);
            _list.MouseDoubleClick += (s, e) => PickSelected();
            _list.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    PickSelected();
                }
            };

            var panel = new DockPanel();
            DockPanel.SetDock(search, Dock.Top);
            panel.Children.Add(search);
            panel.Children.Add(_list);
            Content = panel;
            Closed += (s, e) =>
            {
                if (_current == this)
                {
                    _current = null;
                }
            };

            ShowDialog();
        }

        /// <summary>
        /// Adds a picked number to the open window's list (once).
        /// </summary>
        public static void ContactListAdd(string number)
        {
            if (_current == null || string.IsNullOrWhiteSpace(number) || _current.ContactList.Contains(number))
            {
                return;
            }
            _current.ContactList.Add(number);
        }

        public static void CloseWindow() => _current?.Close();

        /// <summary>
        /// The first number the selection allows: work, short work (when work is allowed), mobile, short mobile (when mobile is); null for none.
        /// </summary>
        public static string PickNumber(Contact contact, bool work, bool mobile)
        {
            if (contact == null)
            {
                return null;
            }
            var candidates = new List<string>();
            if (work)
            {
                candidates.AddRange(new[] { contact.Work1Phone, contact.Work1PhoneShort });
            }
            if (mobile)
            {
                candidates.AddRange(new[] { contact.MobilePhone, contact.MobilePhoneShort });
            }
            return candidates.FirstOrDefault(n => !string.IsNullOrEmpty(n));
        }

        private void Filter(string text)
        {
            string t = (text ?? string.Empty).Trim();
            ICollectionView view = CollectionViewSource.GetDefaultView(_list.ItemsSource);
            view.Filter = t.Length == 0 ? (Predicate<object>)null : o =>
            {
                var c = (Contact)o;
                return (c.DisplayName ?? string.Empty).IndexOf(t, StringComparison.CurrentCultureIgnoreCase) >= 0
                       || new[] { c.Work1Phone, c.Work1PhoneShort, c.MobilePhone, c.MobilePhoneShort }.Any(n => !string.IsNullOrEmpty(n) && n.Contains(t));
            };
        }

        private void PickSelected()
        {
            if (!(_list.SelectedItem is Contact contact))
            {
                return;
            }
            ContactListAdd(PickNumber(contact, _work, _mobile));
            if (!_multiple)
            {
                Close();
            }
        }
    }
}
