using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace HeaderModule.Views
{
    public partial class HeaderView : UserControl
    {
        public HeaderView()
        {
            this.InitializeComponent();
        }

        private void MoveCarretToEnd(object sender, RoutedEventArgs e)
        {
            // Background priority runs this after queued input and layout work from the focus
            // change, so this caret position is set last.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                (System.Action)(() =>
                {
                    LabelFreeText.CaretIndex = LabelFreeText.Text.Length;
                }));
        }

        private void MoveCarretToStart(object sender, RoutedEventArgs e)
        {
            LabelFreeText.CaretIndex = 0;
        }
    }
}
