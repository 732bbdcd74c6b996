using System.Windows.Controls;
using System.Windows.Input;
using CallModule.ViewModels;

namespace CallModule.Views
{
    /// <summary>
    /// The keypad shown in CallWindow's Keypad host; a press on a key starts CallKeypadViewModel's
    /// hold timer ("ButtonDown"), so 0 held for half a second gives '+'.
    /// </summary>
    public partial class CallKeypad : UserControl
    {
        public CallKeypad()
        {
            InitializeComponent();
        }

        private void Keys_Down(object sender, MouseButtonEventArgs e)
        {
            (DataContext as CallKeypadViewModel)?.KeypadLongPressDelegateCommand.Execute("ButtonDown");
        }
    }
}
