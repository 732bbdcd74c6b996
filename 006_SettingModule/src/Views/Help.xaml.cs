using System.Windows.Controls;

namespace SettingModule.Views
{
    /// <summary>
    /// Interaction logic for Help.xaml
    /// </summary>
    public partial class Help : UserControl
    {
        /// <summary>
        /// View has an empty grid and no handlers; nothing else runs.
        /// </summary>
        public Help()
        {
            InitializeComponent();
        }
    }
}
