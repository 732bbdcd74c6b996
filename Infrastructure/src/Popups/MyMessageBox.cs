/*
 * Shows WPF message boxes with a title-first signature, moving onto the UI thread when needed and
 * keeping a per-title count of open boxes. Show registers the caption with MessageBoxCloser before
 * displaying and releases it afterwards, so IsOpened lets callers avoid stacking a second box with
 * the same title. An empty title falls back to the application name in both classes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Infrastructure.Support;

namespace Infrastructure.Popups
{
    /// <summary>
    /// The client's message box: title first, then text (the reverse of WPF's MessageBox). Runs on the UI
    /// thread whatever thread calls it, is owned by the main window when that is shown, and records its title
    /// while open (MessageBoxCloser).
    /// </summary>
    public static class MyMessageBox
    {
        /// <summary>
        /// The client's own icon set; ToWpf maps each value to the WPF icon of the same name and
        /// anything else to none.
        /// </summary>
        public enum MessageBoxImage
        {
            None,
            Question,
            Warning,
            Information
        }

        public static MessageBoxResult Show(string title, string message)
            => Show(title, message, MessageBoxButton.OK, MessageBoxImage.None);

        public static MessageBoxResult Show(string title, string message, MessageBoxButton buttons)
            => Show(title, message, buttons, MessageBoxImage.None);

        public static MessageBoxResult Show(string title, string message, MessageBoxButton buttons, MessageBoxImage image)
        {
            string caption = string.IsNullOrEmpty(title) ? Constants.AppName : title;
            Application app = Application.Current;
            // From another thread the call repeats synchronously on the dispatcher with the
            // original arguments and returns that call's result; without an Application it shows
            // on the calling thread.
            if (app != null && !app.Dispatcher.CheckAccess())
            {
                return (MessageBoxResult)app.Dispatcher.Invoke(new Func<MessageBoxResult>(() => Show(title, message, buttons, image)));
            }
            // Counted before showing and released in finally, so a throwing Show cannot leave the
            // title marked open.
            MessageBoxCloser.Opened(caption);
            try
            {
                Window owner = app?.MainWindow;
                System.Windows.MessageBoxImage icon = ToWpf(image);
                // The box is owned by the main window only when that window is visible, otherwise
                // it has no owner; a null message shows as empty text.
                return owner != null && owner.IsVisible
                    ? MessageBox.Show(owner, message ?? string.Empty, caption, buttons, icon)
                    : MessageBox.Show(message ?? string.Empty, caption, buttons, icon);
            }
            finally
            {
                MessageBoxCloser.Closed(caption);
            }
        }

        private static System.Windows.MessageBoxImage ToWpf(MessageBoxImage image)
        {
            switch (image)
            {
                case MessageBoxImage.Question: return System.Windows.MessageBoxImage.Question;
                case MessageBoxImage.Warning: return System.Windows.MessageBoxImage.Warning;
                case MessageBoxImage.Information: return System.Windows.MessageBoxImage.Information;
                default: return System.Windows.MessageBoxImage.None;
            }
        }
    }

    /// <summary>
    /// Which MyMessageBox titles are open now, so a second box with the same title is not stacked.
    /// </summary>
    public static class MessageBoxCloser
    {
        /// <summary>
        /// Maps each caption to the number of boxes open with it; every access holds a lock on the
        /// dictionary, since IsOpened may be called from any thread.
        /// </summary>
        private static readonly Dictionary<string, int> OpenTitles = new Dictionary<string, int>();

        public static bool IsOpened(string title)
        {
            // Normalised like Show's caption, so an empty title asks about boxes shown under the
            // application name.
            string caption = string.IsNullOrEmpty(title) ? Constants.AppName : title;
            lock (OpenTitles)
            {
                return OpenTitles.ContainsKey(caption);
            }
        }

        internal static void Opened(string title)
        {
            lock (OpenTitles)
            {
                // Boxes with one title add up: two opens give 2, one close leaves 1, and IsOpened
                // stays true until the last one closes.
                OpenTitles[title] = OpenTitles.TryGetValue(title, out int n) ? n + 1 : 1;
            }
        }

        internal static void Closed(string title)
        {
            lock (OpenTitles)
            {
                // Closing a title that was never opened does nothing, and the entry is removed
                // once its count would reach zero.
                if (!OpenTitles.TryGetValue(title, out int n))
                {
                    return;
                }
                if (n <= 1)
                {
                    OpenTitles.Remove(title);
                }
                else
                {
                    OpenTitles[title] = n - 1;
                }
            }
        }
    }
}
