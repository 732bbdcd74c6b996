using System.Windows;
using BogheControls;
using BogheCore.Sip;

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

        /// <summary>Shows the in-call keypad (DTMF on the selected call) while the button is down.</summary>
        private void ButtonKeypad_Click(object sender, RoutedEventArgs e)
        {
            Keypad.Content = ButtonKeypad.IsChecked == true ? new CallKeypad() : null;
        }

        /// <summary>Opens the selected call's video full screen (the window shows itself).</summary>
        private void ButtonFullScreen_Click(object sender, RoutedEventArgs e)
        {
            MyAVSession session = MyAVSessionManager.getSelectedSession();
            if (session != null)
            {
                new FullScreen(session);
            }
        }
    }
}
