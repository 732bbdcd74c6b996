/*
 * Drives the chat view's message input and message list. Key presses and pastes in the rich text
 * input are held to a 1000-character limit. When the limit is hit, input is blocked or trimmed and
 * a notice fades in; a shared cancellable task hides it later, and a timestamp limits how often
 * that task restarts. Enter sends the formatted document through the view model, Up recalls the
 * last sent text into an empty box, and scrolling the list back to its bottom asks the view model
 * to refresh. Load, unload and text changes go to view model commands, and a participant change
 * event puts focus back on the input.
 */
using ChatModule.ViewModels;
using Infrastructure.Events;
using Infrastructure.Support;
using Prism.Events;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using RichTextBox = Xceed.Wpf.Toolkit.RichTextBox;
using UserControl = System.Windows.Controls.UserControl;
using ChatModule.Model;
using log4net;

namespace ChatModule.Views
{
    /// <summary>
    /// Interaction logic for Chat.xaml
    /// </summary>
    public partial class Chat : UserControl
    {
        /// <summary>
        /// True while the list is at the bottom. It starts true, so only a return to the bottom
        /// after scrolling away triggers a refresh.
        /// </summary>
        private bool isScrolled = true;

        /// <summary>
        /// Milliseconds since the Unix epoch at the last restart of the hide task, used to restart
        /// it at most once per 1000 ms. For example, blocked keys at 0, 400 and 1200 ms restart it
        /// at 0 and 1200 only.
        /// </summary>
        private long lastCancelRequestTime;
        /// <summary>
        /// Text of the last sent message, used by the Up key. It starts empty, so Up does nothing
        /// until something is sent.
        /// </summary>
        private string _lastSentMessage = String.Empty;
        /// <summary>
        /// Shared by paste and key handling: it is cancelled and rerun each time the limit is hit,
        /// and its action hides the max-characters notice.
        /// </summary>
        private CancellableTask showNoticeTask;
        private static readonly ILog Log = LogManager.GetLogger(typeof(Chat));

        private IEventAggregator _eventAggregator;
        private ChatViewModel vm;

        public Chat(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            InitializeComponent();
            // Read after InitializeComponent so that a DataContext declared in the XAML is already
            // set. The load, unload and text handlers allow it to be null; key and scroll handling
            // do not.
            vm = (ChatViewModel)DataContext;
            DataObject.AddPastingHandler(TextBoxInput, OnPasteToRtb);
            showNoticeTask = new CancellableTask(e => ShowMaxCharsNotice(false));
            // Runs on the UI thread because ParticipantChanged moves keyboard focus.
            _eventAggregator?.GetEvent<ParticipantChangedEvent>().Subscribe(ParticipantChanged, ThreadOption.UIThread);
        }

        /// <summary>
        /// Re-entry flag for OnPasteToRtb. It is set while the handler calls Paste itself, so the
        /// nested pasting event is let through, and it is cleared on that nested pass.
        /// </summary>
        private bool _isPastedHandled;

        // different approach than textbox with undo stack, but it works
        private void OnPasteToRtb(object sender, DataObjectPastingEventArgs e)
        {
            // Text pastes are taken over on the first pass. Bitmap pastes and the nested pass
            // started by Paste() fall through, clear the flag and continue as a normal paste.
            if (!(_isPastedHandled || e.FormatToApply.Equals("Bitmap")))
            {
                _isPastedHandled = true;
                var rtb = sender as RichTextBox;
                var currClipboardText = Clipboard.GetText();
                var pastedText = rtb.Text + currClipboardText;
                // Trims the paste so box plus clipboard fit in 1000 characters. For example, 900
                // typed plus 300 pasted makes 1200: the clipboard gets the first 1000 of the
                // combined text, the box is cleared, and the paste below inserts exactly those
                // 1000.
                if (pastedText.Length >= 1000)
                {
                    Clipboard.SetText(pastedText.Substring(0, 1000));

                    rtb.Text = "";
                    
                    if (MaxCharsNotice.Visibility == Visibility.Collapsed)
                    {
                        ShowMaxCharsNotice(true);
                    }
                    try
                    {
                        // Restarts the hide task at most once per 1000 ms while the limit keeps
                        // being hit.
                        if (DateTimeOffset.Now.ToUnixTimeMilliseconds() - lastCancelRequestTime > 1000)
                        {
                            lastCancelRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                            showNoticeTask.Cancel();
                            showNoticeTask.Run(4000);
                        }
                    }
                    catch (Exception exception)
                    {
                        Log.Error(exception.StackTrace);
                    }
                }

                // Raises the pasting event again. With the flag set, that nested pass falls
                // through and inserts from the clipboard, trimmed if needed.
                TextBoxInput.Paste();
                // Sets all document text to a black foreground after the insert, whatever colour
                // the pasted content carried.
                new TextRange(TextBoxInput.CaretPosition.DocumentStart, TextBoxInput.CaretPosition.DocumentEnd)
                    .ApplyPropertyValue(TextElement.ForegroundProperty, Brushes.Black);
                // Cancels the original paste, because the call above has already inserted its
                // content.
                e.CancelCommand();
                // Restores the user's clipboard where it was replaced with the trimmed text.
                if (pastedText.Length >= 1000)
                {
                    Clipboard.SetText(currClipboardText);
                }
                return;
            }

            _isPastedHandled = false;
        }

        /// <summary>
        /// Stores the whole document text as the last sent message for Up recall. Enter calls this
        /// with null arguments, which it never reads.
        /// </summary>
        private void buttonSendText_Click(object sender, RoutedEventArgs e)
        {
            var rangeOfText = new TextRange(TextBoxInput.Document.ContentStart, TextBoxInput.Document.ContentEnd).Text;
            if (!string.IsNullOrEmpty(rangeOfText))
            {
                _lastSentMessage = rangeOfText;
            }
        }

        private void textBoxInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var rtboInputTextBox = sender as RichTextBox;

            // At 1000 or more characters, any key that KeyboardInput does not allow is swallowed
            // and the notice is shown. An allowed key at the limit matches neither branch, so the
            // notice stays as it is.
            if (rtboInputTextBox.Text.Length >= 1000 && !KeyboardInput(e))
            {
                e.Handled = true;

                if (MaxCharsNotice.Visibility == Visibility.Collapsed)
                {
                    ShowMaxCharsNotice(true);
                }
                try
                {
                    if (DateTimeOffset.Now.ToUnixTimeMilliseconds() - lastCancelRequestTime > 1000)
                    {
                        lastCancelRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                        showNoticeTask.Cancel();
                        showNoticeTask.Run(4000);
                    }
                }
                catch (Exception exception)
                {
                    Log.Error(exception.StackTrace);
                }

            }
            else if (rtboInputTextBox.Text.Length < 1000)
            {
                // Below the limit, every key press hides the notice.
                ShowMaxCharsNotice(false);
            }

            // Ctrl+V and Shift+Insert are swallowed when the clipboard holds an image, so images
            // never reach the input.
            if (((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && e.Key == Key.V)
            || ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && e.Key == Key.Insert))
            {
                if (Clipboard.ContainsImage())
                {
                    e.Handled = true;
                    return;
                }

            }

            var messageInputFormatter = new MessageInputFormatter();

            // Formatted text of the document; only the Enter branch uses it, to send.
            string messageString = messageInputFormatter.GetText(TextBoxInput.Document);

            if (e.Key == Key.Up)
            {
                // Recalls only into an empty box. Trailing line breaks and tabs are trimmed so the
                // caret lands after the last real character.
                if (!String.IsNullOrEmpty(_lastSentMessage)
                && string.IsNullOrEmpty(TextBoxInput.Text))
                {
                    _lastSentMessage = _lastSentMessage.TrimEnd('\r', '\n', '\t');
                    TextBoxInput.Document.Blocks.Clear();
                    TextBoxInput.Document.Blocks.Add(new Paragraph(new Run(_lastSentMessage)));
                    TextBoxInput.CaretPosition = TextBoxInput.CaretPosition.DocumentEnd;
                    e.Handled = true;
                    return;
                }

            }
            else if (e.KeyboardDevice.Modifiers == ModifierKeys.None && e.Key == Key.Return)
            {
                // Marked handled even when there is nothing to send, so a bare Enter never inserts
                // a line break.
                e.Handled = true;

                if (!string.IsNullOrEmpty(messageString))
                {
                    // The order matters: the last message is stored from the document, the
                    // formatted text goes into the view model, and only then is SendText called.
                    buttonSendText_Click(null, null);
                    vm.TextBoxInput = messageString;
                    vm.SendText();
                }
            }
        }

        private void Scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Get scroll bar
            try
            {
                // The list's own ScrollViewer sits two levels down its visual tree. If the
                // template is not built yet, GetChild throws and the catch leaves isScrolled
                // unchanged.
                var scrollViewer = (ScrollViewer) VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(Scroll, 0), 0);
                var verticalOffset = scrollViewer.VerticalOffset;
                var maxVerticalOffset = scrollViewer.ScrollableHeight;

                // Within 1 pixel of ScrollableHeight counts as the bottom. UpdateData runs only on
                // the move from elsewhere to the bottom with items present, not on every scroll
                // event there.
                if (Math.Abs(verticalOffset - maxVerticalOffset) < 1)
                {
                    if(!isScrolled && Scroll.Items.Count > 0)
                    {
                        isScrolled = true;
                        vm.UpdateData();
                    }
                }
                else
                {
                    isScrolled = false;
                }
            }
            catch (Exception exception)
            {
            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TextBoxInput.Focus();
            vm?.ScreenLoadedCommand.Execute();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            vm?.ScreenUnloadedCommand.Execute();
        }

        private void TextBoxInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The box's Text (bound to the view model) follows the document only after this event.
            Dispatcher.BeginInvoke(new Action(() => vm?.TextBoxInputTextChangedCommand.Execute()));
        }

        private void ParticipantChanged()
        {
            TextBoxInput.Focus();
        }

        // Scroll the chat box to last message
        private void Scroll_Init(object sender, RoutedEventArgs e)
        {
            var listBox = Scroll;
            if (listBox.Items.Count > 0)
            {
                // Making the last item current gives ScrollIntoView a target; an empty list is
                // skipped because it has no item to scroll to.
                listBox.Items.MoveCurrentToLast();
                listBox.ScrollIntoView(listBox.Items.CurrentItem);
            }
        }

        /// <summary>
        /// Showing starts the fade-in storyboard and lifts the send button by 20 to make room.
        /// Hiding goes through Dispatcher.Invoke so it also works when the hide task calls it from
        /// another thread, and it resets the notice opacities to 0 for the next fade-in.
        /// </summary>
        private void ShowMaxCharsNotice(bool show)
        {
            if (show)
            {
                (Resources["maxMessageNoticeFadeIn"] as Storyboard).Begin();
                MaxCharsNotice.Visibility = Visibility.Visible;
                ButtonSendText.Margin = new Thickness(0, 0, 0, 20);
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    MaxCharsNotice.Visibility = Visibility.Collapsed;
                    ButtonSendText.Margin = new Thickness(0, 0, 0, 0);

                    MaxCharsNotice.Opacity = 0;
                    NoticeLabel.Opacity = 0;
                    NoticeLogo.Opacity = 0;                   
                });
            }
        }

        /// <summary>
        /// Returns true for keys still accepted at the limit: navigation, deletion, modifiers, and
        /// shortcuts such as Ctrl+C/V/X/A/Y/Z, Win+D/E and Alt+F4. Key.System is what WPF reports
        /// for keys pressed with Alt, so Alt combinations pass as well.
        /// </summary>
        private bool KeyboardInput(KeyEventArgs e)
        {
            if (((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (e.Key == Key.V || e.Key == Key.C || e.Key == Key.X || e.Key == Key.A || e.Key == Key.Y || e.Key == Key.Z))
                || ((Keyboard.IsKeyDown(Key.LWin) || Keyboard.IsKeyDown(Key.RWin)) && (e.Key == Key.D || e.Key == Key.E)) 
                || ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && e.Key == Key.F4)
                || (Keyboard.IsKeyDown(Key.Escape) && e.Key == Key.F1)
                || e.Key == Key.Return
                || e.Key == Key.LeftCtrl
                || e.Key == Key.RightCtrl
                || e.Key == Key.Up
                || e.Key == Key.Down
                || e.Key == Key.Left
                || e.Key == Key.Right
                || e.Key == Key.LeftShift
                || e.Key == Key.RightShift
                || e.Key == Key.LeftAlt
                || e.Key == Key.RightAlt
                || e.Key == Key.RWin
                || e.Key == Key.LWin
                || e.Key == Key.Home
                || e.Key == Key.Delete
                || e.Key == Key.Back
                || e.Key == Key.Tab
                || e.Key == Key.Capital
                || e.Key == Key.End
                || e.Key == Key.Escape
                || e.Key == Key.Apps
                || e.Key == Key.System)
            {
                return true;
            }

            return false;
        }
    }
}
