/*
 * Turns each contact published through ValueLoadedEvent into the star, tooltip, opacity and label
 * text that a contact row binds to. The constructor subscribes ValueLoaded on the UI thread, so
 * the property changes it raises reach bindings on that thread. ValueLoaded stores the contact and
 * then rewrites all five bound properties from it. Until a contact arrives, the row keeps the
 * outline star, the add-to-favourites tooltip and the default opacity of 0.
 */
using System;
using System.Collections.Generic;
using Prism.Mvvm;
using Prism.Events;
using BogheCore.Model;
using BogheCore.Services;
using ContactsModule.Events;
using Infrastructure.Events;
using Infrastructure.Services.GalleryService;
using Infrastructure.Services.Impl;

namespace ContactsModule.ViewModels
{
    /// <summary>
    /// View model for one contact row: favourite star, tooltip and opacity, display name, and a
    /// department and company line.
    /// </summary>
    internal class ItemContactViewModel : BindableBase
    {
        #region Members
        private readonly IContactService _contactService;
        private Contact _contactValue;
        private readonly List<IAccount> _accountServiceCollection;
        private readonly IConfigurationService _configurationService;
        #endregion

        #region Properties
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The outline star; the favourite state sets the filled one.
        /// </summary>
        private string _favouriteStar_text = "\uF006";

        public string FavouriteStar_Text
        {
            get { return _favouriteStar_text; }
            set
            {
                SetProperty(ref _favouriteStar_text, value);
            }
        }

        /// <summary>
        /// Initial tooltip, matching the outline star, so a row shown before any contact is loaded
        /// offers to add the contact.
        /// </summary>
        private string _favouriteContactTooltip = Infrastructure.embedded.Strings.CorporateAddToFavourites;

        public string FavouriteContactsTooltip
        {
            get { return _favouriteContactTooltip; }
            set
            {
                SetProperty(ref _favouriteContactTooltip, value);
            }
        }

        /// <summary>
        /// Left at the double default of 0 until a contact is loaded; ValueLoaded sets 0.5 for
        /// favourites.
        /// </summary>
        private double _favouriteContactsOpacity;

        public double FavouriteContactsOpacity
        {
            get { return _favouriteContactsOpacity; }
            set
            {
                SetProperty(ref _favouriteContactsOpacity, value);
            }
        }

        private string _labelDisplayName_Content;

        public string LabelDisplayName_Content
        {
            get { return _labelDisplayName_Content; }
            set
            {
                SetProperty(ref _labelDisplayName_Content, value);
            }
        }

        private string _labelFreeText_Content;

        public string LabelFreeText_Content
        {
            get { return _labelFreeText_Content; }
            set
            {
                SetProperty(ref _labelFreeText_Content, value);
            }
        }

        #endregion
        /// <summary>
        /// Subscribing with keepSubscriberReferenceAlive set to false makes Prism hold this row
        /// weakly, so a discarded row can be collected without an explicit unsubscribe.
        /// </summary>
        public ItemContactViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // Every instance listens to the same event, so each loaded contact value is applied to
            // every live row view model subscribed to it.
            _eventAggregator.GetEvent<ValueLoadedEvent>().Subscribe(ValueLoaded, ThreadOption.UIThread, false);
            // The services are read once here, so this row keeps the instances that were current
            // when it was built.
            _contactService = Win32ServiceManager.SharedManager.ContactService;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
        }

        #region Event Handlers
        private void ValueLoaded(Contact contact)
        {
            // The contact is stored before the null check, so a null payload clears the stored
            // contact but leaves the displayed properties at their last values.
            _contactValue = contact;

            if (_contactValue == null) return;

            // A row reused for a non-favourite gets the star, tooltip and opacity it starts with.
            if (_contactValue.IsFavourite)
            {
                FavouriteStar_Text = "\uF005";
                FavouriteContactsTooltip = Infrastructure.embedded.Strings.CorporateRemoveFromFavourites;
                FavouriteContactsOpacity = .5;
            }
            else
            {
                FavouriteStar_Text = "\uF006";
                FavouriteContactsTooltip = Infrastructure.embedded.Strings.CorporateAddToFavourites;
                FavouriteContactsOpacity = 0;
            }
            LabelDisplayName_Content = _contactValue.DisplayName;
            // IsNullOrEmpty treats whitespace as present, so a department of " " with company
            // "Acme" yields "  @ Acme".
            bool hasDepartment = !string.IsNullOrEmpty(_contactValue.Department);
            bool hasCompany = !string.IsNullOrEmpty(_contactValue.Company);

            // Both present gives "Sales @ Acme", one alone gives that value, neither gives an
            // empty string.
            if (hasDepartment && hasCompany)
            {
                LabelFreeText_Content = _contactValue.Department + " @ " + _contactValue.Company;
            }
            else if (hasDepartment)
            {
                LabelFreeText_Content = _contactValue.Department;
            }
            else if (hasCompany)
            {
                LabelFreeText_Content = _contactValue.Company;
            }
            else
            {
                LabelFreeText_Content = string.Empty;
            }
        }
        #endregion
    }
}
