using System.Windows.Controls;

namespace SettingModule.Views
{
    /// <summary>
    /// Interaction logic for History.xaml
    /// </summary>
    public partial class History : UserControl
    {
        /// <summary>
        /// View has an empty grid and no handlers; nothing else runs.
        /// </summary>
        public History()
        {
            InitializeComponent();
        }
    }
}
