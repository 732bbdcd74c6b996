/*
 * Shows one call-history entry as a list row and lets the user act on it. When the base item
 * delivers its value, the load handler fills in the name, avatar, date, call type and duration. It
 * then marks the event seen, saves it, and subscribes to presence-refresh and favourite-change
 * events whose filters decide whether this row's contact is the one affected. The star toggles
 * favourite state through the contact service, first fetching corporate contacts from LDAP on a
 * worker thread with a timeout, and publishes the change so other rows can update. A row click
 * opens call-contact details for a temporary, local or corporate contact, and the favouriteClicked
 * flag keeps a star click from also doing that.
 */
using BogheCore;
using BogheCore.Events;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Utils;
using BogheControls;
using BogheControls.Utils;
using CallModule.Events;
using CallModule.Model;
using CallModule.ViewModels;
using Infrastructure;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Popups;
using Infrastructure.Properties;
using Infrastructure.Services;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using log4net;
using Prism.Events;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CallModule.Views
{
    public partial class ItemHistoryAvCallEvent : BaseItem<HistoryAVCallEvent>
    {
        private readonly IHistoryService _historyService;
        private HistoryAVCallEvent _event;

        /// <summary>
        /// Set by a star click and read by gridMouse_Click, which skips its work once and clears
        /// the flag.
        /// </summary>
        private bool favouriteClicked;
        private readonly List<IAccount> _accountServiceCollection;
        private readonly IContactService _contactService;
        private readonly IPresenceStorageService _presenceStorageService;
        /// <summary>
        /// Contact behind this row; it starts as the event's contact and may later be replaced by
        /// an LDAP lookup or by the favourite filter's corporate search.
        /// </summary>
        private Contact _contact;
        private ILog Log = LogManager.GetLogger(typeof(ItemHistoryAvCallEvent));


        public ItemHistoryAvCallEvent()
        {
            InitializeComponent();
            _historyService = Win32ServiceManager.SharedManager.HistoryService;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
             _contactService = Win32ServiceManager.SharedManager.ContactService;
            _presenceStorageService = Win32ServiceManager.SharedManager.PresenceStorageService;
            // All row setup happens in the ValueLoaded handler, which reads Value.
            ValueLoaded += ItemHistoryAVCallEvent_ValueLoaded;
        }

        private void ItemHistoryAVCallEvent_ValueLoaded(object sender, EventArgs e)
        {
            _event = Value;
            _contact = _event.Contact;
            // The display name is URL-decoded before it is shown, so "%20" appears as a space.
            this.LabelDisplayName.Content = System.Web.HttpUtility.UrlDecode(_event.DisplayName);
            // The event's own avatar wins over the contact's; with neither, the image is left
            // unchanged.
            if (!String.IsNullOrEmpty(_event.Avatar))
            {
                MyImageConverter.FromLdapBase64(_event.Avatar, ImageAvatar);
            }
            else if (_contact != null && !string.IsNullOrEmpty(_contact.Avatar))
            {
                MyImageConverter.FromLdapBase64(_contact.Avatar, ImageAvatar);
            }

            SetFavouriteStar();
            SetPresenceStuff();

            LabelDate.Content = Global.GetFriendlyDateString(_event.Date, true, false);
            LabelTime.Content = Global.GetFriendlyDateString(_event.Date, false, true);
            TimeSpan duration = _event.EndTime - _event.StartTime;
            string eventType = "";
            string eventDuration = "";
            // For remote events the computed span is not shown, and the text says the duration is
            // unavailable instead.
            if (_event.isRemote)
            {
                eventDuration = "- " + Infrastructure.embedded.Strings.DurationUnavailable;
            }
            else
            {
                // Each nonzero part is appended, so 1 h 0 min 5 s gives "1H 5s" and a zero span
                // gives an empty string, leaving Outgoing or Incoming with a trailing space.
                // TimeSpan.Hours is only the hour component, so whole days do not appear.
                if (duration.Hours > 0)
                {
                    eventDuration = duration.Hours + "H ";
                }
                if (duration.Minutes > 0)
                {
                    eventDuration += duration.Minutes + "m ";
                }
                if (duration.Seconds > 0)
                {
                    eventDuration += duration.Seconds + "s";
                }
            }
            // Only Outgoing and Incoming carry the duration text; Missed also turns the name to
            // the DeclineCall brush.
            switch (_event.Status)
            {
                case HistoryAVCallEvent.StatusType.Outgoing:
                    eventType = Infrastructure.embedded.Strings.Outgoing + " " + eventDuration;
                    break;
                case HistoryAVCallEvent.StatusType.Incoming:
                    eventType = Infrastructure.embedded.Strings.Incoming + " " + eventDuration;
                    break;
                case HistoryAVCallEvent.StatusType.Failed:
                    eventType = Infrastructure.embedded.Strings.Failed;
                    break;
                case HistoryAVCallEvent.StatusType.Missed:
                    eventType = Infrastructure.embedded.Strings.Missed;
                    LabelDisplayName.Foreground = (Brush)Application.Current.FindResource("DeclineCall");
                    break;
                case HistoryAVCallEvent.StatusType.Rejected:
                    eventType = Infrastructure.embedded.Strings.Rejected;
                    break;
                case HistoryAVCallEvent.StatusType.AnsweredElsewhere:
                    eventType = Infrastructure.embedded.Strings.AnsweredElsewhere;
                    break;
                default:
                    eventType = Infrastructure.embedded.Strings.Other;
                    break;
            }
            this.LabelDuration.Content = eventType;
            // mark as seen
            _event.Seen = true;
            // Persists the Seen flag through the history service.
            _historyService.UpdateEvent(_event);

            // A NaN width lets WPF size the row automatically.
            this.Width = Double.NaN;

            if (_contact != null && _contact.PresenceId != null)
            {
               // Prism calls RefreshView on the UI thread only when the filter returns true, and
               // keepSubscriberReferenceAlive false holds this row by weak reference. The filter
               // takes the first non-empty of the presence id (reduced to its number), work phone,
               // short work phone, mobile and short mobile, and compares it exactly with the
               // number taken from the published URI. The outer guard needs a non-null PresenceId,
               // but an empty one falls through to the phone fields.
               Global._eventAggregator.GetEvent<RefreshContactsViewEvent>().Subscribe(RefreshView, ThreadOption.UIThread, false, (uri) =>
               {
                   string numberToSort = string.Empty;
                   if (!string.IsNullOrEmpty(_contact.PresenceId))
                   {
                       // When a presence id exists it is the one compared, in number or URI form.
                       numberToSort = UriUtils.GetNumberFromUri(_contact.PresenceId);
                   }
                   else if (!string.IsNullOrEmpty(_contact.Work1Phone))
                   {
                       numberToSort = _contact.Work1Phone;
                   }
                   else if (!string.IsNullOrEmpty(_contact.Work1PhoneShort))
                   {
                       numberToSort = _contact.Work1PhoneShort;
                   }
                   else if (!string.IsNullOrEmpty(_contact.MobilePhone))
                   {
                       numberToSort = _contact.MobilePhone;
                   }
                   else if (!string.IsNullOrEmpty(_contact.MobilePhoneShort))
                   {
                       numberToSort = _contact.MobilePhoneShort;
                   }
                   return UriUtils.GetNumberFromUri(uri).Equals(numberToSort);
               });
            }
            // Decides whether a published favourite change concerns this row. Corporate contacts
            // match by UniqueId; other contacts match by shared phone numbers.
            Global._eventAggregator.GetEvent<ChangeContactIsFavouriteEvent>().Subscribe(RefreshFavouriteStar, ThreadOption.UIThread, false, (changedContact) =>
            {
                if (changedContact.IsCorporate)
                {
                    if (_contact == null)
                    {
                        // Side effect of the filter: the first corporate change resolves _contact
                        // from the corporate store by the event's number, and that value stays for
                        // later clicks.
                        _contact = _contactService.CorporateContactFind(_event.Number);
                    }

                    if (_contact != null && (_contact.UniqueId != null && changedContact.UniqueId == _contact.UniqueId))
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    // A local contact matches when its mobile, work or home phone is non-empty on
                    // both sides and equal. UniqueId is not compared here.
                    if (_contact != null && ((!string.IsNullOrEmpty(changedContact.MobilePhone) && !string.IsNullOrEmpty(_contact.MobilePhone) && (_contact.MobilePhone == changedContact.MobilePhone)) ||
                    (!string.IsNullOrEmpty(changedContact.Work1Phone) && (!string.IsNullOrEmpty(_contact.Work1Phone)) && (_contact.Work1Phone == changedContact.Work1Phone)) ||
                    (!string.IsNullOrEmpty(changedContact.HomePhone) && (!string.IsNullOrEmpty(_contact.HomePhone)) && (_contact.HomePhone == changedContact.HomePhone))))
                    {
                        return true;
                    }
                }
                return false;
            });

        }

        /// <summary>
        /// Runs for each matching favourite change and copies the changed contact's flag onto this
        /// row's star.
        /// </summary>
        private void RefreshFavouriteStar(Contact changedContact)
        {
                this.SetFavouriteStar(changedContact.IsFavourite);
        }

        private void SetFavouriteStar(bool isFavourite)
        {
            if (isFavourite)
            {
                FavouriteStar.Text = "\uF005";
                FavouriteContact.ToolTip = Infrastructure.embedded.Strings.CorporateRemoveFromFavourites;
                FavouriteContact.Opacity = 0.5;
            }
            else
            {
                FavouriteStar.Text = "\uF006";
                FavouriteContact.ToolTip = Infrastructure.embedded.Strings.CorporateAddToFavourites;
                FavouriteContact.Opacity = 1;
            }
        }

        /// <summary>
        /// Refreshes the star when the contact in the event has the same UniqueId; the
        /// parameterless overload it calls can show the star but never clears it.
        /// </summary>
        private void _contactService_onContactEvent(object sender, ContactEventArgs e)
        {
            Contact eventContact = (Contact)e.GetExtra("contact");

            if (eventContact.UniqueId == _contact.UniqueId)
            {
                this.SetFavouriteStar();
            }
        }

        private void RefreshView(string uri)
        {
            SetPresenceStuff();
        }

        /// <summary>
        /// Hides the star for unresolved numbers that have no contact at all, and for
        /// call-continuity entries recognised by their display name. Otherwise, only a favourite
        /// _contact makes the star visible and filled, and every other case keeps the current
        /// visibility and text.
        /// </summary>
        public void SetFavouriteStar()
        {
            if ((!_event.IsResolved && _event.CorporateContact == null && _event.Contact == null)
                || _event.DisplayName.Equals(Infrastructure.embedded.Strings.CallContinuity))
            {
                this.FavouriteStar.Visibility = Visibility.Collapsed;
                return;
            }
            if (_contact != null)
            {
                if (_contact.IsFavourite)
                {
                    this.FavouriteStar.Visibility = Visibility.Visible;
                    SetFavouriteStar(true);
                }
            }
        }

        /// <summary>
        /// Synchronous LDAP lookup by the event number, with no timeout of its own, so it blocks
        /// the caller. On success it replaces _contact, and the connection is closed whether or not
        /// a contact is found.
        /// </summary>
        private bool GetLdapContact()
        {
            Contact ldapContact = null;
            var ldapClient = new LdapConnect();
            if (ldapClient.IsConnected())
            {
                ldapContact = ldapClient.GetContact(_event.Number);
            }
            ldapClient.CloseConnection();
            if (ldapContact != null)
            {
                _contact = ldapContact;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Timed variant run on a pool thread by GetLdapContactAsync; it returns true and replaces
        /// _contact only when the connect finishes in time and a contact is found.
        /// </summary>
        private bool GetLdapContact(int timeOutMillis)
        {
            Contact ldapContact = null;
            LdapConnect ldapClient = null;

            ldapClient = new LdapConnect(false);
            CancellationTokenSource cts = new CancellationTokenSource();
            var token = cts.Token;

            Task t = null;
            try
            {
                Stopwatch timer = Stopwatch.StartNew();
                // The connect runs on a pool task while this thread polls its completion; once the
                // time passes the limit, ThrowIfCancellationRequested throws
                // OperationCanceledException, which the catch below handles. With 5000 ms and a
                // connect taking 8 s, this returns false after about 5 s.
                t = Task.Run(() => { ldapClient.ConnectLdap(); }, token);
                while (!t.IsCompleted)
                {
                    if (timer.ElapsedMilliseconds > timeOutMillis)
                    {
                        cts.Cancel();
                        token.ThrowIfCancellationRequested();
                        cts.Dispose();
                        cts = new CancellationTokenSource();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Debug($"Task for LDAP contact with ID {Task.CurrentId} timeouted with exception: {e}");
                // The connect goes on after the timeout; its connection is closed once it ends.
                t?.ContinueWith(task => ldapClient.CloseConnection());
                cts.Dispose();
                return false;
            }

            // Reached only when the connect finished within the limit; the contact is looked up by
            // the event number, and the connection is closed in every case.
            if (ldapClient != null)
            {
                if (ldapClient.IsConnected())
                {
                    ldapContact = ldapClient.GetContact(_event.Number);
                }
                ldapClient.CloseConnection();
                if (ldapContact != null)
                {
                    _contact = ldapContact;
                    return true;
                }

                return false;
            }
            return false;
        }

        /// <summary>
        /// The star is filled first so the click shows at once. The lookup runs off the UI thread,
        /// and the code after the await continues on the UI thread's context.
        /// </summary>
        private async void FavouriteLdapContact()
        {
            SetFavouriteStar(true);

            if (await GetLdapContactAsync(_event.Number) && (_contact != null))
            {
                // Builds SIP URIs from the LDAP numbers: a Work1Phone of "100" gives "sip:100@"
                // plus RegistrarHost, and an empty field still gives "sip:@" plus the host.
                _contact.UriStringWork = "sip:" + _contact.Work1Phone + "@" + Infrastructure.Support.Constants.RegistrarHost;
                _contact.UriStringWorkShort = "sip:" + _contact.Work1PhoneShort + "@" + Infrastructure.Support.Constants.RegistrarHost;
                _contact.UriStringMobile = "sip:" + _contact.MobilePhone + "@" + Infrastructure.Support.Constants.RegistrarHost;
                _contact.UriStringMobileShort = "sip:" + _contact.MobilePhoneShort + "@" + Infrastructure.Support.Constants.RegistrarHost;

                _contact.IsFavourite = true;
                // Marked corporate so that a later unfavourite deletes the contact rather than
                // updating it.
                _contact.IsCorporate = true;

                _contactService.ContactAdd(_contact);
                // Publishing lets every row whose filter matches this UniqueId refresh its star.
                Global._eventAggregator.GetEvent<ChangeContactIsFavouriteEvent>().Publish(_contact);
            }
            else
            {
                // A failed or timed-out lookup reverts the star.
                SetFavouriteStar(false);
                // Does not open a second box with the same title while one is already shown.
                if (!MessageBoxCloser.IsOpened(Infrastructure.embedded.Strings.CorporateAddToFavourites))
                {
                    MyMessageBox.Show(Infrastructure.embedded.Strings.CorporateAddToFavourites, Infrastructure.embedded.Strings.LDAP_proxyError, System.Windows.MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Wraps the 5000 ms timed lookup in Task.Run so the polling loop stays off the caller's
        /// thread; the lookup itself uses _event.Number.
        /// </summary>
        public Task<bool> GetLdapContactAsync(string number)
        {
            int timeoutMillis = 5000;
            return Task.Run(() => GetLdapContact(timeoutMillis));
        }
        private void SetPresenceStuff()
        {
            // If presence is disabled for the account at Global.SipAccountNumber, the indicator is
            // hidden and nothing is looked up.
            if (!_accountServiceCollection[Global.SipAccountNumber].PresenceEnabled)
            {
                PresenceEllipse.Visibility = Visibility.Collapsed;
                return;
            }
            PresenceEllipse.Visibility = Visibility.Visible;

            // A missing presence tuple is treated as Unavailable, which GetPresenceIcon collapses
            // again, so the indicator stays visible only for a known, non-Unavailable status.
            var presenceContact = _presenceStorageService.GetPresenceTuple(_event.Number);
            if (presenceContact != null)
            {
                GetPresenceIcon(presenceContact.Status);
                PresenceEllipse.ToolTip = GetPresenceString(presenceContact.Status);
            }
            else
            {
                GetPresenceIcon(PresenceStatus.Unavailable);
                PresenceEllipse.ToolTip = GetPresenceString(PresenceStatus.Unavailable);
            }
        }

        private void FavouriteContact_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marks this click as a star click so the row's click handler ignores it.
            favouriteClicked = true;
            // The star's text serves as the current favourite state.
            if (FavouriteStar.Text == "\uF005")
            {
                SetFavouriteStar(false);

                if (_contact != null)
                {
                    // A corporate favourite is removed from the store entirely, while a local
                    // contact is kept and its sorting index is restored from GroupIndex.
                    if (_contact.IsCorporate)
                    {
                        _contact.IsFavourite = false;
                        _contactService.ContactDelete(_contact);
                    }
                    else
                    {
                        _contact.IsFavourite = false;
                        _contact.GroupSortingIndex = _contact.GroupIndex;
                        _contactService.ContactUpdate(_contact);
                    }
                    Global._eventAggregator.GetEvent<ChangeContactIsFavouriteEvent>().Publish(_contact);
                }
            }
            else if (_contact == null || _contact.IsCorporate)
            {
                // A FavoritesLimit of -1 means no limit. With a limit of 20 and 20 corporate
                // contacts already stored, only the notice is shown.
                if (Infrastructure.Support.Constants.FavoritesLimit != -1 && _contactService.CorporateContacts.Count >= Infrastructure.Support.Constants.FavoritesLimit)
                {
                    MyMessageBox.Show(Infrastructure.embedded.Strings.AddToContacts, string.Format(Infrastructure.embedded.Strings.FavoritesLimitationNotice, Infrastructure.Support.Constants.FavoritesLimit), MessageBoxButton.OK);
                    return;
                }
                // Fire-and-forget: this returns before the LDAP lookup ends.
                FavouriteLdapContact();
            }
            else
            {
                // The local contact is found again by the event number; if none is found, nothing
                // changes, including the star.
                Contact contact = UriUtils.ServiceManager.ContactService.ContactFind(_event.Number);
                if (contact != null)
                {
                    SetFavouriteStar(true);

                    contact.IsFavourite = true;
                    contact.GroupSortingIndex = -1;

                    _contactService.ContactUpdate(contact);
                    Global._eventAggregator.GetEvent<ChangeContactIsFavouriteEvent>().Publish(contact);
                }
            }
        }

        /// <summary>
        /// Unavailable hides the dot; every other status shows it with the brush from
        /// Global.GetPresenceBrush.
        /// </summary>
        private void GetPresenceIcon(PresenceStatus status)
        {
            if (status == PresenceStatus.Unavailable)
            {
                PresenceEllipse.Visibility = Visibility.Collapsed;
                return;
            }
            PresenceEllipse.Visibility = Visibility.Visible;
            PresenceEllipse.Fill = Global.GetPresenceBrush(status);
        }
        /**
         * Converts PresenceStatus into String
         */
        private static String GetPresenceString(PresenceStatus status)
        {
            // Away and BeRightBack share the Away text; Unavailable and any status not listed give
            // Unavailable.
            switch(status)
            {
                case PresenceStatus.Available:  return Infrastructure.embedded.Strings.Available;
                case PresenceStatus.Away:
                case PresenceStatus.BeRightBack:
                    return Infrastructure.embedded.Strings.Away;
                case PresenceStatus.Busy:
                    return Infrastructure.embedded.Strings.Busy;
                case PresenceStatus.InCall:
                    return Infrastructure.embedded.Strings.OnThePhone;
                case PresenceStatus.InCallAndBusy:
                    return Infrastructure.embedded.Strings.DoNotDisturb;
                case PresenceStatus.Offline:
                    return Infrastructure.embedded.Strings.Offline;
                case PresenceStatus.Unavailable:
                default:                        return Infrastructure.embedded.Strings.Unavailable;
            }
        }

        /// <summary>
        /// Opens the contact editor in add mode, prefilled from this entry, and switches the main
        /// content to the contacts view.
        /// </summary>
        private void ctxMenu_AddToContacts_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Contact contact = createContact();

            var parameters = new NavigationParameters();
            parameters.Add("type", "EditAndAddMode");
            parameters.Add("contact", contact);

            // With no region manager, both navigations are skipped, but the open event is still
            // published.
            Global._regionManager?.RequestNavigate("ContactsDetailsRegion", "ContactEdit", parameters);
            Global._eventAggregator.GetEvent<ContactsDetailsOpenCloseEvent>().Publish(1);
            Global._regionManager?.RequestNavigate("ContentRegion", "ContactsMain");
        }

        /// <summary>
        /// Returns a new Contact so that editing it does not change _contact. When _contact is
        /// null, the blocking LDAP lookup runs first and may fill _contact; if it finds nothing,
        /// only the URL-decoded number is set.
        /// </summary>
        private Contact createContact()
        {
            Contact contact = new Contact();
            if (_contact == null && !GetLdapContact())
            {
                contact.Work1Phone = System.Web.HttpUtility.UrlDecode(_event.Number);
            }
            else
            {
                contact.Title = _contact.Title;
                contact.Department = _contact.Department;
                contact.Avatar = _contact.Avatar;
                contact.DisplayFirstName = _contact.DisplayFirstName;
                contact.DisplayLastName = _contact.DisplayLastName;
                contact.DisplayMiddleName = _contact.DisplayMiddleName;
                contact.DisplayName = _contact.DisplayName;
                contact.Work1Phone = _contact.Work1Phone;
                contact.Work1PhoneShort = _contact.Work1PhoneShort;
                contact.HomePhone = _contact.HomePhone;
                contact.MobilePhone = _contact.MobilePhone;
                contact.MobilePhoneShort = _contact.MobilePhoneShort;
                contact.Additional1Phone = _contact.Additional1Phone;
                contact.Additional2Phone = _contact.Additional2Phone;
                contact.Additional3Phone = _contact.Additional3Phone;
                contact.Additional4Phone = _contact.Additional4Phone;
                contact.Additional5Phone = _contact.Additional5Phone;
            }
            return contact;
        }

        private void ctxMenu_DeleteHistoryEvent_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Deletes this entry through the history service.
            _historyService.DeleteEvent(_event);
        }

        private void gridMouse_Click(object sender, MouseButtonEventArgs e)
		{
            // Consumes the flag set by a star click so one click does not also open details.
            if (favouriteClicked)
            {
                favouriteClicked = false;
                return;
            }

            // An unknown number gets a temporary contact built from the event, with LoadLdap true
            // so the details view can look it up.
            if (_contact == null && _event.CorporateContact == null)
            {
                Contact currentContact = new Contact();
                // Set as unknown
                currentContact.Work1Phone = System.Web.HttpUtility.UrlDecode(_event.Number);
                currentContact.UriStringWork = UriUtils.GetValidSipUri(_event.Number);
                // Without a display name, the decoded number is used as the name.
                if (_event.DisplayName != null)
                {
                    currentContact.DisplayName = System.Web.HttpUtility.UrlDecode(_event.DisplayName);
                }
                else
                {
                    currentContact.DisplayName = System.Web.HttpUtility.UrlDecode(_event.Number);
                }

                Global._regionManager.RequestNavigate("CallContent", "CallContactDetails");
                Global._eventAggregator.GetEvent<CallDetailsOpenCloseEvent>().Publish(1);
                Global._eventAggregator.GetEvent<CallChangeContactDetailsEvent>().Publish(new CallChangeContactDetailsParameters { Contact = currentContact, Number = _event.Number, LoadLdap = true, Clicked=true });
            }
            else if(_contact != null)
            {
                Global._regionManager.RequestNavigate("CallContent", "CallContactDetails");
                Global._eventAggregator.GetEvent<CallDetailsOpenCloseEvent>().Publish(1);

                Global._eventAggregator.GetEvent<CallChangeContactDetailsEvent>().Publish(new CallChangeContactDetailsParameters { Contact = _contact, Number = _event.Number, LoadLdap = false, Clicked=true });
            }
            else if(_event.CorporateContact != null)
            {
                Global._regionManager.RequestNavigate("CallContent", "CallContactDetails");
                Global._eventAggregator.GetEvent<CallDetailsOpenCloseEvent>().Publish(1);
                Global._eventAggregator.GetEvent<CallChangeContactDetailsEvent>().Publish(new CallChangeContactDetailsParameters { Contact = _event.CorporateContact, Number = _event.Number, LoadLdap = false, Clicked = true });
            }
		}
    }
}
