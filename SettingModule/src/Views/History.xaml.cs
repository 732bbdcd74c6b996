using System.Windows.Controls;

namespace SettingModule.Views
{
    /// <summary>
    /// Interaction logic for History.xaml
    /// </summary>
    public partial class History : UserControl
    {
        /// <summary>
        /// The buttons are bound to the view model (AutoWire); no handlers are attached here.
        /// </summary>
        public History()
        {
            InitializeComponent();
        }
    }
}
