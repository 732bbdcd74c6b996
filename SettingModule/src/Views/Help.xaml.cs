using System.Windows.Controls;

namespace SettingModule.Views
{
    /// <summary>
    /// Interaction logic for Help.xaml
    /// </summary>
    public partial class Help : UserControl
    {
        /// <summary>
        /// The buttons are bound to the view model (AutoWire); no handlers are attached here.
        /// </summary>
        public Help()
        {
            InitializeComponent();
        }
    }
}
