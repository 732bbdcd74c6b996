using System.Windows.Controls;

namespace ContactsModule.Views
{
    /// <summary>
    /// The "All" contacts target; its view model is AllContactsViewModel.
    /// </summary>
    public partial class AllContacts : UserControl
    {
        public AllContacts()
        {
            InitializeComponent();
        }
    }
}
