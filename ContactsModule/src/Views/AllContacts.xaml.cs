/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ContactsModule.Views
{
    public partial class AllContacts : UserControl
    {
        public AllContacts()
        {
            InitializeComponent();
        }
    }
}
