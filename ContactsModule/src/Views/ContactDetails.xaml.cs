using System.Windows.Controls;
using BogheCore.Model;
using ContactsModule.Events;
using Prism.Events;

namespace ContactsModule.Views
{
    /// <summary>
    /// Shows the contact that ChangeContactDetailsEvent carries (published by the contact rows
    /// before they navigate here).
    /// </summary>
    public partial class ContactDetails : UserControl
    {
        public ContactDetails(IEventAggregator eventAggregator)
        {
            InitializeComponent();
            eventAggregator.GetEvent<ChangeContactDetailsEvent>().Subscribe(ShowContact, ThreadOption.UIThread, true);
        }

        private void ShowContact(Contact contact)
        {
            DataContext = contact;
        }
    }
}
