using BogheControls;

namespace CallModule.Views
{
    /// <summary>
    /// Interaction logic for CallWindow.xaml
    /// </summary>
    public partial class CallWindow
    {

        /// <summary>
        /// Builds the call screen that is declared in CallWindow.xaml.
        /// </summary>
        public CallWindow()
        {
            InitializeComponent();
        }
    }
}
