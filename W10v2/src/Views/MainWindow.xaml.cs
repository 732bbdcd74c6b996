using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using BogheCore;
using BogheCore.Services;
using Infrastructure.Events;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Prism.Events;
using static BogheCore.Model.Configuration;

namespace W10_v2.Views
{
    /// <summary>
    /// The shell: holds MainRegion (the login screen, then the main view) and owns the tray icon,
    /// which shows the presence UpdateTrayIconPresenceEvent carries and offers Exit. It follows the
    /// settings GUI/StartForeground, MinimizeToNotification and ExitWithX, and starts click-to-dial.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly IConfigurationService _config = Win32ServiceManager.SharedManager.ConfigurationService;
        private bool _exit;

        public MainWindow(IEventAggregator eventAggregator)
        {
            InitializeComponent();
            App.SetWindowIcon(this);

            var iconUri = new Uri("pack://application:,,,/Infrastructure;component/embedded/Images/Icon_16x16.ico");
            App._myNotifyIcon = new NotifyIcon
            {
                Icon = new Icon(System.Windows.Application.GetResourceStream(iconUri).Stream),
                Text = Title,
                Visible = true,
                ContextMenuStrip = new ContextMenuStrip()
            };
            App._myNotifyIcon.ContextMenuStrip.Items.Add(Infrastructure.embedded.Strings.Exit, null, (s, e) =>
            {
                _exit = true;
                Close();
            });
            App._myNotifyIcon.DoubleClick += (s, e) =>
            {
                Show();
                WindowState = WindowState.Normal;
                Activate();
            };
            eventAggregator.GetEvent<UpdateTrayIconPresenceEvent>().Subscribe(ShowPresence, ThreadOption.UIThread, true);

            // Without StartForeground the program starts minimised (into the tray with MinimizeToNotification).
            if (!_config.Get(ConfFolder.GUI, ConfEntry.StartForeground, DEFAULT_START_FOREGROUND))
            {
                WindowState = WindowState.Minimized;
                ShowActivated = false;
                Loaded += (s, e) => OnStateChanged(e);
            }
            ClickToDial.Start();
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            if (WindowState == WindowState.Minimized && _config.Get(ConfFolder.GUI, ConfEntry.MinimizeToNotification, DEFAULT_MINIMIZE_TO_NOTIFICATION))
            {
                Hide();
            }
        }

        // Without ExitWithX the close button hides the window to the tray; the tray's Exit closes it.
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!_exit && !_config.Get(ConfFolder.GUI, ConfEntry.ExitWithX, DEFAULT_EXIT_WITH_X))
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void ShowPresence(PresenceStatus status)
        {
            if (App._myNotifyIcon != null)
            {
                App._myNotifyIcon.Text = Title + " - " + status;
            }
        }
    }
}
