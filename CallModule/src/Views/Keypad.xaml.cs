using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CallModule.ViewModels;

namespace CallModule.Views
{
    /// <summary>
    /// The dial pad (menu 1). Hands the press and release of the keys and of the delete button to
    /// KeypadViewModel as "ButtonDown"/"ButtonUp", which times the long presses.
    /// </summary>
    public partial class Keypad : UserControl
    {
        public Keypad()
        {
            InitializeComponent();
        }

        private KeypadViewModel ViewModel => DataContext as KeypadViewModel;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel?.ScreenLoadedDelegateCommand.Execute();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ViewModel?.ScreenUnloadedDelegateCommand.Execute();
        }

        private void Keys_Down(object sender, MouseButtonEventArgs e)
        {
            ViewModel?.KeypadLongPressDelegateCommand.Execute("ButtonDown");
        }

        private void ButtonDelete_Down(object sender, MouseButtonEventArgs e)
        {
            ViewModel?.FullDeleteDelegateCommand.Execute("ButtonDown");
        }

        private void ButtonDelete_Up(object sender, MouseButtonEventArgs e)
        {
            ViewModel?.FullDeleteDelegateCommand.Execute("ButtonUp");
        }
    }
}
