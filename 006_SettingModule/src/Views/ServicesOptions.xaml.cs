using BogheControls;
using System.Windows;

namespace SettingModule.Views
{
    /// <summary>
    /// Interaction logic for ServicesOptions.xaml
    /// </summary>
    public partial class ServicesOptions : BaseScreen
    {
        /// <summary>
        /// Builds the call-forwarding layout from XAML; no handlers are attached here.
        /// </summary>
        public ServicesOptions()
        {
            InitializeComponent();
        }
    }
}
