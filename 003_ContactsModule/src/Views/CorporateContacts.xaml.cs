using System.Windows.Controls;

namespace ContactsModule.Views
{
    public partial class CorporateContacts : UserControl
    {
        /// <summary>
        /// Must be x:Class target of CorporateContacts.xaml; partial joins generated code.
        /// </summary>
        public CorporateContacts()
        {
            // Builds the XAML tree; ListBox field is null before this.
            InitializeComponent();
        }
    }
}
