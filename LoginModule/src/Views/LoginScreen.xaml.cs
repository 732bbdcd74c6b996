/*
 * Code-behind for the login view that fills the password box once from a Prism event and exposes
 * the typed password as a SecureString. It shows or hides UI hints on focus and clicks, and hands
 * loading to the view model.
 */
using System;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using LoginModule.Events;
using LoginModule.Model;
using Prism.Events;

namespace LoginModule.Views
{
    /// <summary>
    /// Interaction logic for LoginScreen.xaml
    /// </summary>
    public partial class LoginScreen : UserControl, IHavePassword
    {
        private IEventAggregator _eventAggregator;
        SubscriptionToken subToken; 

        public LoginScreen(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // Subscribes on the UI thread with a strong reference, keeping the token so
            // SetPassword can unsubscribe after the first delivery.
            subToken = _eventAggregator.GetEvent<SetPasswordEvent>().Subscribe(SetPassword, ThreadOption.UIThread, true);
            InitializeComponent();
        }

        private void SetPassword(string password)
        {
            this.PasswordBox.Password = password;
            // Only the first published password is applied; later events no longer reach this
            // view.
            if(subToken != null)
                _eventAggregator.GetEvent<SetPasswordEvent>().Unsubscribe(subToken);
        }

        public SecureString Password
        {
            get { return PasswordBox.SecurePassword; }
        }

        private void PasswordBox_Focused(object sender, RoutedEventArgs e)
        {
            LabelPassword.Visibility = Visibility.Collapsed;
        }

        private void PasswordBox_NotFocused(object sender, RoutedEventArgs e)
        {
            // Restores the placeholder label only when the box is left empty.
            if (PasswordBox.Password == String.Empty)
            {
                LabelPassword.Visibility = Visibility.Visible;
            }
        }

        private void AdvancedOptions_OnClick(object sender, RoutedEventArgs e)
        {
            // Opacity starts at zero so the storyboard animates a transparent section; clicks
            // while the section is visible do nothing.
            if (!this.IDMSsection.IsVisible)
            {
                // trigger the storyboard
                this.IDMSsection.Opacity = 0;
                (this.Resources["sbShowIDMS"] as System.Windows.Media.Animation.Storyboard).Begin(this);
            }
        }

        private void This_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModels.LoginScreenViewModel)?.ScreenLoadedDelegateCommand.Execute();
        }


    }
}
