using System.Windows;
using System.Windows.Controls;
using BogheCore.Model;
using BogheCore.Services;
using Infrastructure.Events;
using Infrastructure.Services.Impl;
using Prism.Events;
using Prism.Regions;

namespace ContactsModule.Views
{
    /// <summary>
    /// Edits a contact and saves it through the contact service. The navigation parameter "type" is
    /// "AddMode" (no "contact": a new one) or "EditAndAddMode" ("contact" filled from a call, to add);
    /// a contact the service already holds is updated instead.
    /// </summary>
    public partial class ContactEdit : UserControl, INavigationAware
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IContactService _contactService;
        private Contact _contact;

        public ContactEdit(IEventAggregator eventAggregator)
        {
            InitializeComponent();
            _eventAggregator = eventAggregator;
            _contactService = Win32ServiceManager.SharedManager.ContactService;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _contact = navigationContext.Parameters["contact"] as Contact ?? new Contact();
            DataContext = _contact;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (!_contactService.ContactUpdate(_contact))
            {
                _contactService.ContactAdd(_contact);
            }
            // 2 closes the details column.
            _eventAggregator.GetEvent<ContactsDetailsOpenCloseEvent>().Publish(2);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _eventAggregator.GetEvent<ContactsDetailsOpenCloseEvent>().Publish(2);
        }
    }
}
