/*
 * Forwards the header control's load, unload, presence drop-down, account selection and free-text
 * focus events to commands on the HeaderViewModel held in its DataContext. The free-text box also
 * gets its caret moved to the end when focus arrives and to the start after the mood message
 * command runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using HeaderModule.ViewModels;
using System.Windows.Threading;

namespace HeaderModule.Views
{
    public partial class HeaderView : UserControl
    {
        public HeaderView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Null when the DataContext is unset or of another type, so every handler below then does
        /// nothing.
        /// </summary>
        private HeaderViewModel ViewModel => DataContext as HeaderViewModel;

        private void HeaderView_Loaded(object sender, RoutedEventArgs e) => ViewModel?.ScreenLoadedCommand.Execute();

        private void HeaderView_Unloaded(object sender, RoutedEventArgs e) => ViewModel?.ScreenUnloadedCommand.Execute();

        private void ComboBoxPresence_DropDownClosed(object sender, EventArgs e) => ViewModel?.PresenceComboBoxClosedCommand.Execute();

        // A new account list clears the selection first (index -1); the account is applied once one is selected.
        private void ComboBoxChooseAccount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).SelectedIndex >= 0)
            {
                ViewModel?.ComboBoxChooseAccountSelectionChangedCommand.Execute();
            }
        }

        private void MoveCaretToEnd(object sender, RoutedEventArgs e)
        {
            ViewModel?.LabelFreeTextGotFocusCommand.Execute();
            // Queued at Background priority, so the caret moves only after the focus change and
            // pending input work have been processed.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                (System.Action)(() =>
                {
                    LabelFreeText.CaretIndex = LabelFreeText.Text.Length;
                }));
        }

        private void MoveCaretToStart(object sender, RoutedEventArgs e)
        {
            ViewModel?.SendMoodMessageCommand.Execute();
            LabelFreeText.CaretIndex = 0;
        }
    }
}
