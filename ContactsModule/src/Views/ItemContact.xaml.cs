/*
 * A row control for one contact in a list, filled when BaseItem raises ValueLoaded with the
 * Contact. It shows the name, department and company, an optional avatar and a favourite star.
 * Action buttons start audio, video, chat or remote calls through Global, using the number that
 * Global.GetNumber picks. The star toggles the favourite state, saves the contact through the
 * contact service and publishes ChangeContactIsFavouriteEvent. A click elsewhere on the row opens
 * the details panel. floatButtonClicked links these: button handlers set it so that the row's own
 * click handler skips navigation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using BogheCore.Model;
using static BogheCore.Model.Configuration;
using BogheCore.Services;
using ContactsModule;


using BogheControls;
using BogheControls.Utils;

using BogheCore;

using Infrastructure;
using Infrastructure.Global;
using Infrastructure.Services.Impl;

using log4net;

using Microsoft.Practices.ObjectBuilder2;


namespace ContactsModule.Views
{
    public partial class ItemContact : BaseItem<Contact> 
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ItemContact));

        private readonly IContactService _contactService;
        private Contact _contactValue;
        /// <summary>
        /// Every action button and the star set this. gridMouseDown_Click clears it and skips
        /// opening the details view for that one click; each new press on the row clears it first,
        /// as a button's release never reaches the row.
        /// </summary>
        private bool floatButtonClicked;

        private readonly List<IAccount> _accountServiceCollection;

        private readonly IConfigurationService _configurationService;



        private ResourceDictionary resourceDictionary;

        public ItemContact()
        {
            InitializeComponent();

            _contactService = Win32ServiceManager.SharedManager.ContactService;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;

            // Each row builds its own ResourceDictionary from the branding file; only the
            // PrimaryColor and PrimaryDarkColor brushes are read from it.
            resourceDictionary = new ResourceDictionary() { Source = new Uri("/SelbeVio Cally;component/Style/generic.branding.xaml", UriKind.RelativeOrAbsolute) };

            ValueLoaded += ItemContact_ValueLoaded;
            PreviewMouseLeftButtonDown += (sender, e) => floatButtonClicked = false;
            
            // Video and chat buttons follow the settings of the account at
            // Global.SipAccountNumber, checked once at construction, so later account changes are
            // not reflected.
            if (!Win32ServiceManager.SharedManager.AccountServiceCollection[Global.SipAccountNumber].VideoEnabled)
                StartVideoButton.Visibility = Visibility.Collapsed;

            if (!Win32ServiceManager.SharedManager.AccountServiceCollection[Global.SipAccountNumber].ImEnabled)
                StartChatButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A null Value leaves the row as it is; _contactValue keeps the last value, including
        /// null, for the click handlers.
        /// </summary>
        private void ItemContact_ValueLoaded(object sender, EventArgs e)
        {
            _contactValue = Value;

            if (_contactValue == null)
                return;

            // Only favourites change the star here; the glyph set here is the one
            // FavouriteContact_MouseUp compares against to tell the state.
            if (_contactValue.IsFavourite)
            {
                FavouriteStar.Text = "\uF005";
                FavouriteStar.ToolTip = Infrastructure.embedded.Strings.CorporateRemoveFromFavourites;
                FavouriteStar.Opacity = 1;
                FavouriteStar.Foreground = (SolidColorBrush)resourceDictionary["PrimaryColor"];
            }

            LabelDisplayName.Content = _contactValue.DisplayName;

            bool depNotNull = !String.IsNullOrEmpty(_contactValue.Department);
            bool compNotNull = !String.IsNullOrEmpty(_contactValue.Company);

            // Example: Department "Sales" and Company "Acme" give "Sales @ Acme"; with only one of
            // them set, that one is shown alone; with neither, the label is empty.
            if (depNotNull && compNotNull)
            {
                LabelFreeText.Content = _contactValue.Department + " @ " + _contactValue.Company;
            }
            else if (depNotNull)
            {
                LabelFreeText.Content = _contactValue.Department;
            }
            else if (compNotNull)
            {
                LabelFreeText.Content = _contactValue.Company;
            }
            else
            {
                LabelFreeText.Content = String.Empty;
            }

            // The avatar is shown only when the GUI setting (default
            // DEFAULT_CONTACTS_SHOW_AVATARS) allows it and the contact has avatar data, which
            // FromLdapBase64 decodes into ImageAvatar.
            if (_configurationService.Get(ConfFolder.GUI, ConfEntry.ContactsShowAvatars, DEFAULT_CONTACTS_SHOW_AVATARS)
                && !String.IsNullOrEmpty(_contactValue.Avatar))
            {
                MyImageConverter.FromLdapBase64(_contactValue.Avatar, ImageAvatar);
            }
                
        }


        /// <summary>
        /// The flag is set first so the row skips navigation even when the handler returns early; a
        /// missing contact or number ends it silently.
        /// </summary>
        private void StartCallButton_OnClick(object sender, RoutedEventArgs e)
        {
            floatButtonClicked = true;

            var phoneNumber = Global.GetNumber(_contactValue);
            if (_contactValue == null || String.IsNullOrEmpty(phoneNumber))
                return;

            Global.MakeAudioCall(phoneNumber, false);
        }

        private void StartVideoButton_OnClick(object sender, RoutedEventArgs e)
        {
            floatButtonClicked = true;

            var phoneNumber = Global.GetNumber(_contactValue);
            if (_contactValue == null || String.IsNullOrEmpty(phoneNumber))
                return;
            
            Global.MakeVideoCall(phoneNumber);
        }

        private void StartChatButton_OnClick(object sender, RoutedEventArgs e)
        {
            floatButtonClicked = true;

            var phoneNumber = Global.GetNumber(_contactValue);
            if (_contactValue == null || String.IsNullOrEmpty(phoneNumber))
                return;
                        
            Global.SendInstantMessage(phoneNumber);
        }

        private void StartRemoteButton_OnClick(object sender, RoutedEventArgs e)
        {
            floatButtonClicked = true;

            var phoneNumber = Global.GetNumber(_contactValue);
            if (_contactValue == null || String.IsNullOrEmpty(phoneNumber))
                return;
            
            // Same call as StartCallButton_OnClick except for the true flag passed to
            // MakeAudioCall.
            Global.MakeAudioCall(phoneNumber, true);
        }

        /// <summary>
        /// The star's Text stands for the state: the glyph set for favourites means the click
        /// removes the contact, and any other text adds it.
        /// </summary>
        private void FavouriteContact_MouseUp(object sender, MouseButtonEventArgs e)
        {
            floatButtonClicked = true;

            if (FavouriteStar.Text == "\uF005")
            {            
                FavouriteStar.Text = "\uF006";
                FavouriteStar.ToolTip = Infrastructure.embedded.Strings.CorporateAddToFavourites;
                FavouriteStar.Opacity = 1;
                FavouriteStar.Foreground = (SolidColorBrush)resourceDictionary["PrimaryDarkColor"];
                _contactValue.IsFavourite = false;
                // Removing gives the contact back its own group index for sorting.
                _contactValue.GroupSortingIndex = _contactValue.GroupIndex;

            }
            else
            {      
                FavouriteStar.Text = "\uF005";
                FavouriteStar.Foreground = (SolidColorBrush)resourceDictionary["PrimaryColor"];
                FavouriteStar.ToolTip = Infrastructure.embedded.Strings.CorporateRemoveFromFavourites;
                FavouriteStar.Opacity = 1;
                _contactValue.IsFavourite = true;
                // -1 is the index that ItemGroup labels as the favourite group, so favourites sort
                // into that group.
                _contactValue.GroupSortingIndex = -1;
            }

            // The change is saved before the event is published, so subscribers see a contact that
            // has already been saved.
            _contactService.ContactUpdate(_contactValue);

            Global._eventAggregator.GetEvent<Infrastructure.Events.ChangeContactIsFavouriteEvent>().Publish(_contactValue);
        }

        /// <summary>
        /// True when any corporate contact whose short or full work number equals phoneNumber has a
        /// presence other than Offline or OutOfOffice; false when none matches.
        /// </summary>
        private bool IsIMAllowed(string phoneNumber)
        {    
            foreach (var contact in _contactService.CorporateContacts)
            {
                if ((contact.Work1PhoneShort.Equals(phoneNumber) || contact.Work1Phone.Equals(phoneNumber)) && contact.PresenceStatus != BogheCore.PresenceStatus.Offline && contact.PresenceStatus != BogheCore.PresenceStatus.OutOfOffice)
                    return true;
            }

            return false;
        }


        private void grid_Click(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Navigates to relevant details region
        /// </summary>
        private void gridMouseDown_Click(object sender, MouseButtonEventArgs e)
        {
            if (floatButtonClicked)
            {
                floatButtonClicked = false;
                return;
            }

            // Without a region manager navigation is skipped, but the contact and the open request
            // (1), which ContactsMain handles, are still published.
            Global._regionManager?.RequestNavigate("ContactsDetailsRegion", "ContactDetails");
            Global._eventAggregator.GetEvent<Events.ChangeContactDetailsEvent>().Publish(_contactValue);
            Global._eventAggregator.GetEvent<Infrastructure.Events.ContactsDetailsOpenCloseEvent>().Publish(1);
        }
    }
}
