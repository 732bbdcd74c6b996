using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using BogheCore;
using Infrastructure.Events;
using Prism.Events;

namespace W10_v2.Views
{
    /// <summary>
    /// The shell: holds MainRegion (the login screen, then the main view) and owns the tray icon,
    /// which shows the presence UpdateTrayIconPresenceEvent carries.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow(IEventAggregator eventAggregator)
        {
            InitializeComponent();
            App.SetWindowIcon(this);

            var iconUri = new Uri("pack://application:,,,/Infrastructure;component/embedded/Images/Icon_16x16.ico");
            App._myNotifyIcon = new NotifyIcon
            {
                Icon = new Icon(System.Windows.Application.GetResourceStream(iconUri).Stream),
                Text = Title,
                Visible = true
            };
            App._myNotifyIcon.DoubleClick += (s, e) =>
            {
                Show();
                WindowState = WindowState.Normal;
                Activate();
            };
            eventAggregator.GetEvent<UpdateTrayIconPresenceEvent>().Subscribe(ShowPresence, ThreadOption.UIThread, true);
        }

        private void ShowPresence(PresenceStatus status)
        {
            if (App._myNotifyIcon != null)
                App._myNotifyIcon.Text = Title + " - " + status;
        }
    }
}
