/*
 * Dialog that asks for Exchange credentials, prefilled from saved configuration. OK validates the
 * email and password, saves both settings, starts an Exchange contact sync and sets result before
 * hiding. Cancel and the don't-ask-again button only hide the dialog, leaving result unchanged.
 * The window hides rather than closes, so a caller still holding it can read result.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;
using static BogheCore.Model.Configuration;
using BogheCore.Services;
using Infrastructure.Popups;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using log4net;

namespace ContactsModule.Views
{
    /// <summary>
    /// Interaction logic for ExchangeCredentialsPopup.xaml
    /// </summary>
    public partial class ExchangeCredentialsPopup
    {
        // Logger
        private static readonly ILog Log = LogManager.GetLogger(typeof(ExchangeCredentialsPopup));
        // Service reference to ConfigurationService
        private IConfigurationService _configurationService;
        // Credentials
        public static string NeverAsk = "NEVER_ASK";
        //Result
        public bool result;
        public ExchangeCredentialsPopup()
        {
            InitializeComponent();
            // Asign service references
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            // Sets Owner to be displayed on top
            Owner = System.Windows.Application.Current.MainWindow;
            // Sets no effect for the PassWordBox
            PasswordBoxExchange.Effect = null;
            Topmost = true;
            // Sets UI component values with settings
            SetCredentials();
        }

        private void SetCredentials()
        {
            // Restore setting values
            TextBoxExchangeEmail.Text = _configurationService.Get(ConfFolder.GUI, ConfEntry.SavedUserNameExchange, string.Empty);
            // The email is read from the GUI folder and the password from the USER folder, and
            // each falls back to an empty string when no value is stored.
            PasswordBoxExchange.Password = _configurationService.Get(ConfFolder.USER, ConfEntry.exchangePass, string.Empty);
        }

        private void OK_Click(object sender, RoutedEventArgs e) {
            try
            {
                //Check for empty or invalid credentials
	            if (!Tools.IsValidEmail(TextBoxExchangeEmail.Text) || string.IsNullOrEmpty(PasswordBoxExchange.Password) || string.IsNullOrEmpty(TextBoxExchangeEmail.Text))
	            {
                    // An empty email, a malformed email or an empty password shows a message and
                    // returns, keeping the dialog open for correction.
                    MyMessageBox.Show("", "Wrong credentials format.");
                    return;
	            }
                //Saves credentials
                var userNameSaved = _configurationService.Set(ConfFolder.GUI, ConfEntry.SavedUserNameExchange, TextBoxExchangeEmail.Text);
                var passwordSaved = _configurationService.Set(ConfFolder.USER, ConfEntry.exchangePass, PasswordBoxExchange.Password);

                // Both Set calls have already run, so & and && give the same result here, and the
                // sync starts only if both values were saved.
                if (userNameSaved & passwordSaved)
                {
                    // The email is passed as both of the first two arguments of the sync call.
                    var service = Win32ServiceManager.SharedManager.ContactService;
                    //Try to login
                    service.SyncExchangeContacts(TextBoxExchangeEmail.Text, TextBoxExchangeEmail.Text, PasswordBoxExchange.Password);
                    result = true;
                    Hide();
                }
                else
                {
                    MyMessageBox.Show("", "Can't save ExchangeCredentials");
                    Log.Error("Error trying to save Exchange contacts");
                }

            }
            catch (Exception ex)
            {
                // Any failure, including one from the sync call, is logged and the dialog hidden,
                // with result not set by this click.
                Log.Error(ex);
                Hide();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            return;
        }

        /// <summary>
        /// Does the same as Cancel: it hides the dialog and stores nothing.
        /// </summary>
        private void DontAskAgain_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            return;
        }

        private void Popup_Closed(object sender, EventArgs e) { }
    }
}
