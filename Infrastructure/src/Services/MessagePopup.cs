/*
 * Shows one small notification window in the corner of the screen for a new message, and closes it
 * when its timer runs out or when it is clicked. Show and Close hand their work to RunOnUi, which
 * runs it on the WPF dispatcher thread. CloseNow removes whatever window and timer the two fields
 * hold. Because Show always calls CloseNow first, only one popup is open at a time.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Infrastructure.Services
{
    /// <summary>
    /// The small window in the screen's corner that announces a new message; a click opens the conversation.
    /// </summary>
    internal static class MessagePopup
    {
        // The open window and its closing timer, typed as object so that loading the class needs no WPF type;
        // only the methods touch WPF.
        private static object _window;
        private static object _timer;

        /// <summary>
        /// Keeping this method out of line means callers are compiled without the WPF types it
        /// uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Show(string title, string text, int seconds, Action open)
        {
            RunOnUi(() =>
            {
                // Closing the earlier popup first means a new message replaces it, and the old
                // timer cannot close the new window.
                CloseNow();
                var panel = new StackPanel { Margin = new Thickness(12) };
                panel.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.Bold });
                // Text longer than 100 characters is cut to its first 100 plus "...", so 150
                // characters show as 103. Null text stays null.
                panel.Children.Add(new TextBlock
                {
                    Text = text != null && text.Length > 100 ? text.Substring(0, 100) + "..." : text,
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0, 6, 0, 0)
                });
                panel.MouseLeftButtonUp += (s, e) =>
                {
                    // The popup closes before the callback runs, so it is gone whatever view the
                    // callback opens.
                    CloseNow();
                    open?.Invoke();
                };
                Rect area = SystemParameters.WorkArea;
                // The 300-wide window sits 310 from the work area's right edge and 120 above its
                // bottom. ShowActivated false leaves keyboard focus where it was.
                var window = new Window
                {
                    Content = panel,
                    Width = 300,
                    SizeToContent = SizeToContent.Height,
                    WindowStyle = WindowStyle.ToolWindow,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    ShowActivated = false,
                    Topmost = true,
                    Title = Support.Constants.AppName,
                    Left = area.Right - 310,
                    Top = area.Bottom - 120
                };
                window.Show();
                _window = window;
                // A seconds value of 0 or less still gives a one-second display.
                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(Math.Max(1, seconds)) };
                // CloseNow stops this timer, so it fires only once.
                timer.Tick += (s, e) => CloseNow();
                timer.Start();
                _timer = timer;
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Close() => RunOnUi(CloseNow);

        private static void CloseNow()
        {
            (_timer as DispatcherTimer)?.Stop();
            _timer = null;
            (_window as Window)?.Close();
            _window = null;
        }

        private static void RunOnUi(Action action)
        {
            Application app = Application.Current;
            if (app == null)
            {
                // Without a running Application, nothing is shown or closed.
                return;
            }
            if (app.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                // BeginInvoke queues the work, so a call from another thread returns before the
                // window changes.
                app.Dispatcher.BeginInvoke(action);
            }
        }
    }
}
