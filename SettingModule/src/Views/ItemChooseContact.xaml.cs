/*
 * Renders one contact row in the contact chooser. When a Contact value arrives, it fills in the
 * display name and the avatar. If the SIP account has presence enabled, it also shows a coloured
 * presence badge with a tooltip. If the display name equals the work number, a background thread
 * looks that number up in LDAP and passes the name and avatar it finds back to the UI thread.
 * Context-menu clicks, Enter and double-click pass one of the contact's numbers to
 * WindowContactSelection's static list, then close that window unless it allows multiple picks.
 */
using BogheCore.Model;
using BogheControls;
using BogheControls.Utils;
using Infrastructure.embedded;
using Infrastructure.Global;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Infrastructure.Views;
using log4net;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PresenceStatus = BogheCore.PresenceStatus;

namespace SettingModule.Views
{
    /// <summary>
    /// Interaction logic for ItemChooseContact.xaml
    /// </summary>
    public partial class ItemChooseContact : BaseItem<Contact>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ItemChooseContact));

        private readonly int _numOfNumbers = 4;
        private Contact _contactValue;
        /// <summary>
        /// Account list taken once from the shared service manager at construction;
        /// SetPresenceStuff indexes it with Global.SipAccountNumber.
        /// </summary>
        private readonly System.Collections.Generic.List<BogheCore.Services.IAccount> _accountServiceCollection;

        public ItemChooseContact()
        {
            InitializeComponent();

            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;

            // Rendering waits until Value is assigned; the constructor draws nothing.
            ValueLoaded += ItemContact_ValueLoaded;
        }

        private void ItemContact_ValueLoaded(object sender, EventArgs e)
        {
            // Cached so the click handlers and the LDAP thread read the same contact; a null value
            // hides the row and leaves the cache null, which the context-menu handlers check.
            _contactValue = Value;
            if (_contactValue == null)
            {
                Log.Debug("ItemChooseContact: There is no contactValue");
                Visibility = Visibility.Hidden;

                return;
            }

            // The name falls back to the work URI and then to the invalid-number text; for
            // example, an empty DisplayName with UriStringWork "100" shows 100.
            var uri = string.IsNullOrEmpty(_contactValue.UriStringWork) ? Strings.InvalidNumber : _contactValue.UriStringWork;
            LabelDisplayName.Content = string.IsNullOrEmpty(_contactValue.DisplayName) ? uri : _contactValue.DisplayName;

            CtxMenu.Visibility = Visibility.Hidden;

            if (_numOfNumbers < 1)
            {
                Log.Debug("ItemChooseContact: This contact has no numbers.");
                Visibility = Visibility.Hidden;
            }

            // A display name equal to the work number is treated as having no real name, so LDAP
            // is queried on a separate thread and rendering is not blocked.
            if (_contactValue.DisplayName == _contactValue.Work1Phone)
            {
                var thread = new Thread(GetLdapName);
                thread.Start();
            }

            // The stored avatar is drawn at once; an avatar found later by the LDAP lookup
            // overwrites it.
            if (!string.IsNullOrEmpty(_contactValue.Avatar))
                MyImageConverter.FromLdapBase64(_contactValue.Avatar, ImageAvatar);

            SetPresenceStuff();
        }

        private void SetPresenceStuff()
        {
            // Without presence, the badge is hidden and the avatar border narrows to 48; with
            // presence, the border widens to 58 and the name margin is set to zero.
            if (!_accountServiceCollection[Global.SipAccountNumber].PresenceEnabled)
            {
                PresenceBackground.Visibility = Visibility.Hidden;
                BorderRcsAvatar.Width = 48;
                return;
            }

            LabelDisplayName.Margin = new Thickness(0, 0, 0, 0);
            BorderRcsAvatar.Width = 58;

            PresenceBackground.Visibility = Visibility.Visible;

            LabelFreeText.Content = _contactValue.FreeText;

            // Non-RCS contacts are shown as Unavailable, which falls to the default cases: a white
            // badge and the Unavailable text. RCS contacts show their own status.
            if (!_contactValue.Rcs)
            {
                GetPresenceIcon(PresenceStatus.Unavailable);
                PresenceBackground.ToolTip = GetPresenceString(PresenceStatus.Unavailable);
            }
            else
            {
                GetPresenceIcon(_contactValue.PresenceStatus);
                PresenceBackground.ToolTip = GetPresenceString(_contactValue.PresenceStatus);
            }
        }

        /// <summary>
        /// Busy and Idle share one colour, and Invisible, OnThePhone and DoNotDisturb share
        /// another; any status not listed, such as Unavailable, gets white.
        /// </summary>
        private void GetPresenceIcon(PresenceStatus status)
        {
            switch (status)
            {
                case PresenceStatus.Available:
                    PresenceBackground.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#99CC00"));
                    break;
                case PresenceStatus.Busy: //Away
                case PresenceStatus.Idle: //Away
                    PresenceBackground.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF8800"));
                    break;
                case PresenceStatus.Invisible: //Busy
                    PresenceBackground.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4444"));
                    break;
                case PresenceStatus.OnThePhone:
                    PresenceBackground.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4444"));
                    break;
                case PresenceStatus.DoNotDisturb:
                    PresenceBackground.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4444"));
                    break;
                case PresenceStatus.Offline:
                    PresenceBackground.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#919191"));
                    break;
                default:
                    PresenceBackground.Background = new SolidColorBrush(Colors.White);
                    break;
            }
        }

        /// <summary>
        /// Follows the same grouping as GetPresenceIcon, except that the three statuses sharing one
        /// colour get three different texts; Invisible is labelled Busy, and Busy and Idle are
        /// labelled Away.
        /// </summary>
        private static string GetPresenceString(PresenceStatus status)
        {
            switch (status)
            {
                case PresenceStatus.Available:
                    return (Strings.Available);
                case PresenceStatus.Idle: //Away
                case PresenceStatus.Busy: //Away
                    return (Strings.Away);
                case PresenceStatus.Invisible: //Busy
                    return (Strings.Busy);
                case PresenceStatus.OnThePhone:
                    return (Strings.OnThePhone);
                case PresenceStatus.DoNotDisturb:
                    return (Strings.DoNotDisturb);
                case PresenceStatus.Offline:
                    return (Strings.Offline);
                default:
                    return (Strings.Unavailable);
            }
        }

        /// <summary>
        /// Runs on its own thread. The lookup happens only if the connection reports being
        /// connected, and BeginInvoke updates the UI without making this thread wait for the
        /// dispatcher.
        /// </summary>
        private void GetLdapName()
        {
            Contact contactFromLdap = null;

            var ldapConnect = new LdapConnect();
            if (ldapConnect.IsConnected())
                contactFromLdap = ldapConnect.GetContact(_contactValue.Work1Phone);

            if (contactFromLdap != null)
            {
                Dispatcher.BeginInvoke(new ThreadStart(delegate
                {
                    LabelDisplayName.Content = contactFromLdap.DisplayName;

                    if (!string.IsNullOrEmpty(contactFromLdap.Avatar))
                    {
                        MyImageConverter.FromLdapBase64(contactFromLdap.Avatar, ImageAvatar);
                    }
                }));
            }

            // The connection is closed whether or not a contact was found.
            ldapConnect.CloseConnection();
        }

        /// <summary>
        /// Each context-menu handler adds one specific number; an empty number does nothing, and
        /// the window is not closed either.
        /// </summary>
        private void ctxMenu_Work_Click(object sender, RoutedEventArgs e)
        {
            if (_contactValue == null || string.IsNullOrEmpty(_contactValue.Work1Phone)) return;

            WindowContactSelection.ContactListAdd(_contactValue.Work1Phone);

            // In single-pick mode, one number completes the selection and the chooser closes.
            if (!WindowContactSelection._multiple)
                WindowContactSelection.CloseWindow();
        }

        private void ctxMenu_WorkShort_Click(object sender, RoutedEventArgs e)
        {
            if (_contactValue == null || string.IsNullOrEmpty(_contactValue.Work1PhoneShort)) return;

            WindowContactSelection.ContactListAdd(_contactValue.Work1PhoneShort);

            if (!WindowContactSelection._multiple)
                WindowContactSelection.CloseWindow();
        }

        private void ctxMenu_Mobile_Click(object sender, RoutedEventArgs e)
        {
            if (_contactValue == null || string.IsNullOrEmpty(_contactValue.MobilePhone)) return;

            WindowContactSelection.ContactListAdd(_contactValue.MobilePhone);

            if (!WindowContactSelection._multiple)
                WindowContactSelection.CloseWindow();
        }

        private void ctxMenu_MobileShort_Click(object sender, RoutedEventArgs e)
        {
            if (_contactValue == null || string.IsNullOrEmpty(_contactValue.MobilePhoneShort)) return;

            WindowContactSelection.ContactListAdd(_contactValue.MobilePhoneShort);

            if (!WindowContactSelection._multiple)
                WindowContactSelection.CloseWindow();
        }

        /// <summary>
        /// Enter on the focused row acts like a double-click; setting Handled stops the key from
        /// routing further.
        /// </summary>
        private void grid_Click(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                OpenOnClick();

                e.Handled = true;
            }
        }

        /// <summary>
        /// Single clicks pass through untouched, and only a ClickCount of 2 makes a pick.
        /// </summary>
        private void gridMouseDown_Click(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                OpenOnClick();

                e.Handled = true;
            }
        }

        /// <summary>
        /// Picks the first non-empty number in the order work, short work, mobile, short mobile,
        /// with work numbers allowed only when _work is set and mobile numbers only when _mobile is
        /// set. Example: with _work false, _mobile true, and both Work1Phone and MobilePhone set,
        /// MobilePhone is added.
        /// </summary>
        private void OpenOnClick()
        {
            if (!string.IsNullOrEmpty(_contactValue.Work1Phone) && WindowContactSelection._work)
                WindowContactSelection.ContactListAdd(_contactValue.Work1Phone);
            else if (!string.IsNullOrEmpty(_contactValue.Work1PhoneShort) && WindowContactSelection._work)
                WindowContactSelection.ContactListAdd(_contactValue.Work1PhoneShort);
            else if (!string.IsNullOrEmpty(_contactValue.MobilePhone) && WindowContactSelection._mobile)
                WindowContactSelection.ContactListAdd(_contactValue.MobilePhone);
            else if (!string.IsNullOrEmpty(_contactValue.MobilePhoneShort) && WindowContactSelection._mobile)
                WindowContactSelection.ContactListAdd(_contactValue.MobilePhoneShort);

            // In single-pick mode the window closes even when no number matched and nothing was
            // added.
            if (!WindowContactSelection._multiple)
                WindowContactSelection.CloseWindow();
        }
    }
}
