/*
 * A list row for a corporate directory contact. When its bound value arrives, it subscribes to
 * presence refreshes that are filtered to this contact's number, swaps in the stored favourite
 * record with the same display name if there is one, and draws the name, presence and avatar.
 * SetPresenceStuff copies stored presence into the contact and drives the note, the time-ago label
 * and the presence dot; load, refresh events and the timer tick all call it. The star toggles the
 * stored favourite entry and publishes the change. Every button handler sets floatButtonClicked,
 * and the row's mouse handler consumes it, so a press on a button does not also open the details
 * panel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BogheCore;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Utils;
using BogheControls;
using BogheControls.Utils;
using ContactsModule.Events;
using Infrastructure;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Popups;
using Infrastructure.Services;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Prism.Events;
using Prism.Regions;

namespace ContactsModule.Views
{
    public partial class ItemCorporateContact : BaseItem<Contact>
    {
        private readonly IContactService _contactService;
        private readonly IConfigurationService _configurationService;
        /// <summary>
        /// The contact the row acts on. It is null until ValueLoaded, starts as Value, and is
        /// replaced by the stored favourite record when one matches by display name.
        /// </summary>
        private Contact _contactValue;
        private bool _isFavourite;
        private readonly List<IAccount> _accountServiceCollection;
        private readonly List<ISipService> _sipServiceCollection;
        private readonly IPresenceStorageService _presenceStorageService;
        /// <summary>
        /// Raised by the video, chat, call, remote and star handlers; gridMouseDown_Click clears it
        /// and skips that one event.
        /// </summary>
        private bool floatButtonClicked;
        /// <summary>
        /// Each row loads this dictionary once and takes the star's PrimaryColor and
        /// PrimaryDarkColor brushes from it.
        /// </summary>
        private ResourceDictionary resourceDictionary;

        public ItemCorporateContact()
        {
            InitializeComponent();

            _contactService = Win32ServiceManager.SharedManager.ContactService;
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;

            // Indexed by Global.SipAccountNumber for the video, chat and presence switches.
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
            _presenceStorageService = Win32ServiceManager.SharedManager.PresenceStorageService;
            resourceDictionary = new ResourceDictionary()
            {
                Source = new System.Uri("/SelbeVio Cally;component/Style/generic.branding.xaml", UriKind.RelativeOrAbsolute)
            };

            // All contact-dependent setup waits for this event, because the bound Value is not yet
            // set in the constructor.
            ValueLoaded += ItemCorporateContact_ValueLoaded;
            // A button's release never reaches the row, so each new press clears what it left.
            PreviewMouseLeftButtonDown += (sender, e) => floatButtonClicked = false;

            //disable video and chat button when Video/ChatEnabled  = false
            if (Win32ServiceManager.SharedManager.AccountServiceCollection[Global.SipAccountNumber].VideoEnabled == false)
                StartVideoButton.Visibility = Visibility.Hidden;
            // Hidden rather than Collapsed keeps the space the button took, so the other buttons
            // stay where they are.
            if (Win32ServiceManager.SharedManager.AccountServiceCollection[Global.SipAccountNumber].ImEnabled == false)
                StartChatButton.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The uri is used only by the subscription filter; a matching event just redraws presence.
        /// </summary>
        private void RefreshView(string uri)
        {
            SetPresenceStuff();
        }
        private void ItemCorporateContact_ValueLoaded(object sender, EventArgs e)
        {
            _contactValue = Value;
            // A row with no contact subscribes to nothing and draws nothing, which also keeps
            // SetPresenceStuff from running on null.
            if (_contactValue == null) return;

            // The filter keeps a refresh to the row whose number equals the one in the event's
            // URI. With PresenceId set that id is used, in number or URI form, and with no number
            // at all only an empty extracted number can match.
            Global._eventAggregator.GetEvent<RefreshContactsViewEvent>().Subscribe(RefreshView, ThreadOption.UIThread, false, uri =>
            {
                string number = string.Empty;
                // The filter reads _contactValue when each event arrives, so after the swap below
                // it matches on the stored record's fields.
                if (!string.IsNullOrEmpty(_contactValue.PresenceId))
                    number = UriUtils.GetNumberFromUri(_contactValue.PresenceId);
                else if (!string.IsNullOrEmpty(_contactValue.Work1Phone))
                    number = _contactValue.Work1Phone;
                else if (!string.IsNullOrEmpty(_contactValue.Work1PhoneShort))
                    number = _contactValue.Work1PhoneShort;
                else if (!string.IsNullOrEmpty(_contactValue.MobilePhone))
                    number = _contactValue.MobilePhone;
                else if (!string.IsNullOrEmpty(_contactValue.MobilePhoneShort))
                    number = _contactValue.MobilePhoneShort;
                // string.Equals is ordinal, so the extracted number must match the chosen field
                // character for character; for example, "+1234" does not match "1234".
                return UriUtils.GetNumberFromUri(uri).Equals(number);
            });

            // The stored contacts are matched by display name alone, so any directory row sharing
            // a favourite's name shows as starred.
            Contact contact = _contactService.ContactFindFromFullName(_contactValue.DisplayName);
            if (contact != null)
                if (contact.IsCorporate || contact.ContactType.Equals("Corporate"))
                {
                    // The glyph in Text also serves as the favourite flag:
                    // FavouriteContact_MouseUp tests for this value to choose between removing and
                    // adding.
                    FavouriteStar.Text = "\uf005";
                    FavouriteStar.Foreground = (SolidColorBrush)resourceDictionary["PrimaryColor"];
                    FavouriteStar.ToolTip = Infrastructure.embedded.Strings.CorporateRemoveFromFavourites;
                    FavouriteStar.Opacity = 1;
                    _isFavourite = true;

                    // The directory avatar is written into the stored record and persisted only
                    // when it differs, so an unchanged row does not update storage on every load.
                    if (!string.Equals(contact.Avatar, _contactValue.Avatar))
                    {
                        contact.Avatar = _contactValue.Avatar;
                        _contactService.ContactUpdate(contact);
                    }
                    // From here on, presence, calls and the star act on the stored favourite entry
                    // instead of the directory copy.
                    _contactValue = contact;
                }

            // This is set in memory on whichever object is current; nothing here persists it.
            _contactValue.IsCorporate = true;

            LabelDisplayName.Content = _contactValue.DisplayName;

            // Presence is drawn before the avatar setting is checked, so the early return below
            // cannot skip it.
            SetPresenceStuff();

            // With avatars turned off, ImageAvatar is left as the XAML set it.
            if (!_configurationService.Get(Configuration.ConfFolder.GUI, Configuration.ConfEntry.AddressBookShowAvatars,
                Configuration.DEFAULT_ADDRESS_BOOK_SHOW_AVATARS))
                return;

            //check if there's base64 String for the picture
            if (!string.IsNullOrEmpty(_contactValue.Avatar))
                MyImageConverter.FromLdapBase64(_contactValue.Avatar, ImageAvatar);
        }

        /// <summary>
        /// This method needs a non-null _contactValue, which it dereferences directly; the load
        /// guard and the tick guard ensure that.
        /// </summary>
        public void SetPresenceStuff()
        {
            bool obtainedTimestamp = false;

            PresenceTuple presenceTuple = _presenceStorageService.GetPresenceTuple(_contactValue);
            // The tuple's values are copied onto the contact. When a later call finds no tuple,
            // the old note and status stay on the contact, but the timestamp is hidden and the dot
            // shows Offline.
            if (presenceTuple != null)
            {
                _contactValue.FreeText = presenceTuple.Note;
                _contactValue.PresenceStatus = presenceTuple.Status;
                _contactValue.Timestamp = presenceTuple.Timestamp;
                obtainedTimestamp = presenceTuple.ObtainedTimestamp; //if we got also timestamp  made from_LYNC_
            }

            //SHOW NOTE
            ImageStatusMood.Content = string.IsNullOrEmpty(_contactValue.FreeText) ? string.Empty : _contactValue.FreeText;

            //SHOW TIMESTAMP
            string timestampString = PrettyTime.GetStringTimeAgo(_contactValue.Timestamp);

            // The time-ago text is shown only when the tuple reports that it carried a timestamp;
            // without a tuple it stays hidden even if Contact.Timestamp holds a value.
            if (!obtainedTimestamp) timestampString = string.Empty;

            // Available and OnThePhone never show the label. For example, Away with an obtained
            // timestamp shows the PrettyTime string.
            if (string.IsNullOrEmpty(timestampString) || _contactValue.PresenceStatus == PresenceStatus.OnThePhone ||
                _contactValue.PresenceStatus == PresenceStatus.Available)
            {
                ImageStatusTimestamp.Visibility = Visibility.Hidden;
            }
            else
            {
                ImageStatusTimestamp.Content = timestampString;
                ImageStatusTimestamp.Visibility = Visibility.Visible;
            }

            //SHOW prescence bar
            if (!_accountServiceCollection[Global.SipAccountNumber].PresenceEnabled)
            {
                LabelsPresence.Visibility = Visibility.Hidden;
                // This shifts the name 10 units left while the presence bar is hidden; the else
                // branch puts it back at 0.
                LabelDisplayName.Margin = new Thickness(-10, 0, 0, 0);
            }
            else
            {
                LabelDisplayName.Margin = new Thickness(0, 0, 0, 0);
                LabelsPresence.Visibility = Visibility.Visible;
                // A missing tuple counts as Offline, which hides the dot whatever status the
                // contact last held.
                if (presenceTuple != null) GetPresenceIcon(_contactValue.PresenceStatus);
                else GetPresenceIcon(PresenceStatus.Offline);
            }

        }

        /// <summary>
        /// Handles the Tick event of the dispatcherTimer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The timer can fire before a value has loaded; SetPresenceStuff would dereference the
            // null contact.
            if (_contactValue == null) return;

            SetPresenceStuff();
        }

        private void StartVideoButton_OnClick(object sender, RoutedEventArgs e)
        {
            floatButtonClicked = true;
            // Video and chat dial UriStringWork, so a contact without a work URI gets no video
            // call or chat from these buttons.
            string number = _contactValue?.UriStringWork;

            if (_contactValue != null && !string.IsNullOrEmpty(number))
            {
                Global.MakeVideoCall(number);
            }
        }

        private void StartChatButton_OnClick(object sender, RoutedEventArgs e)
        {
            floatButtonClicked = true;
            //STARTING a new discussion

            string number = _contactValue?.UriStringWork;
            if (_contactValue != null && !string.IsNullOrEmpty(number))
            {
                Global.SendInstantMessage(number);
            }
        }

        private void StartCallButton_OnClick(object sender, RoutedEventArgs e)
        {
            floatButtonClicked = true;
            // The audio number comes from Global.GetNumber rather than from UriStringWork as in
            // the other buttons.
            var number = Global.GetNumber(_contactValue);

            if (_contactValue != null && !string.IsNullOrEmpty(number))
            {
                // This is the same call as the remote button makes, but with false as the second
                // argument.
                Global.MakeAudioCall(number, false);
            }
        }

        private void StartRemoteButton_OnClick(object sender, RoutedEventArgs e)
        {
            string number = _contactValue?.UriStringWork;

            floatButtonClicked = true;
            if (_contactValue != null && !string.IsNullOrEmpty(number))
            {
                Global.MakeAudioCall(number, true);
            }
        }

        /// <summary>
        /// The action is chosen from the star's current glyph, not from _isFavourite.
        /// </summary>
        private void FavouriteContact_MouseUp(object sender, MouseButtonEventArgs e)
        {
            floatButtonClicked = true;
            if (FavouriteStar.Text == "\uf005")
            {
                FavouriteStar.Text = "\uf006";
                FavouriteStar.ToolTip = Infrastructure.embedded.Strings.CorporateAddToFavourites;
                FavouriteStar.Foreground = (SolidColorBrush) resourceDictionary["PrimaryDarkColor"];

                // Looks the favourite up by display name, as on load, so the stored record is
                // found even if _contactValue is the directory copy.
                // With none stored (the add failed) the row's own contact is unmarked.
                Contact contact =
                    _contactService.CorporateContacts.Find(
                        x => x.DisplayName.Equals(_contactValue.DisplayName)) ?? _contactValue;
                // The record is deleted first; it is then unmarked and published so that other
                // views holding it can update.
                _contactService.ContactDelete(contact);
                _isFavourite = false;
                contact.IsFavourite = false;
                Global._eventAggregator.GetEvent<ChangeContactIsFavouriteEvent>().Publish(contact);
            }
            else
            {
                // The limit is checked before anything changes, so a refused add leaves the star
                // and the contact as they were.
                if (Tools.IsFavouritesLimitReached())
                {
                    MyMessageBox.Show(Infrastructure.embedded.Strings.AddToContacts, string.Format(Infrastructure.embedded.Strings.FavoritesLimitationNotice, Constants.FavoritesLimit), MessageBoxButton.OK);
                    return;
                }
                FavouriteStar.Text = "\uf005";
                FavouriteStar.Foreground = (SolidColorBrush) resourceDictionary["PrimaryColor"];
                FavouriteStar.ToolTip = Infrastructure.embedded.Strings.CorporateRemoveFromFavourites;
                _contactValue.IsCorporate = true;

                // Every URI is built from its phone field and Constants.RegistrarHost. Work1Phone
                // "1234" gives "sip:1234@" followed by the host, and an empty field still gives
                // "sip:@" followed by the host.
                _contactValue.UriStringWork = $"sip:{_contactValue.Work1Phone}@{Constants.RegistrarHost}";
                _contactValue.UriStringWorkShort = $"sip:{_contactValue.Work1PhoneShort}@{Constants.RegistrarHost}";
                _contactValue.UriStringMobile = $"sip:{_contactValue.MobilePhone}@{Constants.RegistrarHost}";
                _contactValue.UriStringMobileShort = $"sip:{_contactValue.MobilePhoneShort}@{Constants.RegistrarHost}";
                _contactValue.UriStringHome = $"sip:{_contactValue.HomePhone}@{Constants.RegistrarHost}";
                _contactValue.UriStringAdditional1 = $"sip:{_contactValue.Additional1Phone}@{Constants.RegistrarHost}";
                _contactValue.UriStringAdditional2 = $"sip:{_contactValue.Additional2Phone}@{Constants.RegistrarHost}";
                _contactValue.UriStringAdditional3 = $"sip:{_contactValue.Additional3Phone}@{Constants.RegistrarHost}";
                _contactValue.UriStringAdditional4 = $"sip:{_contactValue.Additional4Phone}@{Constants.RegistrarHost}";
                _contactValue.UriStringAdditional5 = $"sip:{_contactValue.Additional5Phone}@{Constants.RegistrarHost}";
                _contactValue.IsFavourite = true;

                // Only _isFavourite depends on the result. The star, IsFavourite and the event
                // below stay the same whatever ContactAdd returns, and the fallback lookup on
                // removal covers the case where nothing was stored.
                if (_contactService.ContactAdd(_contactValue))
                    _isFavourite = true;

                Global._eventAggregator.GetEvent<ChangeContactIsFavouriteEvent>().Publish(_contactValue);
            }
        }

        private void grid_Click(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }


        private void gridMouseDown_Click(object sender, MouseButtonEventArgs e)
        {
            // The flag is cleared here, so only the one event that follows a button or star action
            // is skipped.
            if (floatButtonClicked)
            {
                floatButtonClicked = false;
                return;
            }

            // With call on double click set, the second press of a double click calls the contact as the call button
            // does (which also skips the release that follows).
            if (e.ClickCount == 2 && e.ButtonState == MouseButtonState.Pressed && _configurationService.Get(Configuration.ConfFolder.GUI, Configuration.ConfEntry.AddressBookCallOnDoubleClick,
                Configuration.DEFAULT_ADDRESS_BOOK_CALL_ON_DOUBLE_CLICK))
            {
                StartCallButton_OnClick(sender, e);
                return;
            }

            // The ?. skips navigation when no region manager is set, but both events are still
            // published.
            Global._regionManager?.RequestNavigate("ContactsDetailsRegion", "ContactDetails");
            Global._eventAggregator.GetEvent<ChangeContactDetailsEvent>().Publish(_contactValue);
            Global._eventAggregator.GetEvent<ContactsDetailsOpenCloseEvent>().Publish(1);
        }

        /// <summary>
        /// Gets the presence icon.
        /// </summary>
        /// <param name="status">The status.</param>
        private void GetPresenceIcon(PresenceStatus status)
        {
            // Offline hides the dot; every other status gets its brush from
            // Global.GetPresenceBrush.
            if (status == PresenceStatus.Offline)
            {
                PresenceEllipse.Visibility = Visibility.Hidden;
            }
            else
            {
                PresenceEllipse.Visibility = Visibility.Visible;
                PresenceEllipse.Fill = Global.GetPresenceBrush(status);
            }
        }

        /// <summary>
        /// Gets the presence string.
        /// </summary>
        /// <param name="status">The status.</param>
        static private string GetPresenceString(PresenceStatus status)
        {
            // Away and Idle share one label, and AppearOffline reads as Offline. Any status not
            // listed, including Offline itself, falls to Unavailable.
            switch (status)
            {
                case PresenceStatus.Available:
                    return Infrastructure.embedded.Strings.Available;
                case PresenceStatus.Away:
                case PresenceStatus.Idle:
                    return Infrastructure.embedded.Strings.Away;
                case PresenceStatus.Busy:
                    return Infrastructure.embedded.Strings.Busy;
                case PresenceStatus.OnThePhone:
                    return Infrastructure.embedded.Strings.OnThePhone;
                case PresenceStatus.DoNotDisturb:
                    return Infrastructure.embedded.Strings.DoNotDisturb;
                case PresenceStatus.AppearOffline:
                    return Infrastructure.embedded.Strings.Offline;
                default:
                    return Infrastructure.embedded.Strings.Unavailable;
            }
        }
    }
}
