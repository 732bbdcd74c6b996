using System;
using System.Collections.Generic;
using System.Windows;
using static BogheCore.Model.Configuration;
using BogheCore.Services;
using Infrastructure.Global;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using log4net;

namespace LoginModule.Views
{
    /// <summary>
    /// Interaction logic for AccountSelectionPopup.xaml
    /// </summary>
    public partial class AccountSelectionPopup : Window
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AccountSelectionPopup));

        private List<IAccount> _accountServiceCollection;
        private List<ISipService> _sipServiceCollection;
        private readonly IConfigurationService _configurationService;

        private int _NumOfSipServices;

        /// <summary>
        /// Constructor for the Popup Selection
        /// </summary>
        /// <param name="NumOfSipServices">Number of Accounts </param>
        public AccountSelectionPopup(int NumOfSipServices)
        {
            InitializeComponent();
            _NumOfSipServices = NumOfSipServices;

            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;

            ConstructComboBox();

            this.Owner = Application.Current.MainWindow;
            this.Topmost = true;
            this.Activate();
            // ShowDialog blocks until the popup closes, so the choice has already been applied or
            // cancelled when the constructor returns.
            this.ShowDialog();
        }

        /// <summary>
        /// Construct the ComboBox which display the account names
        /// </summary>
        private void ConstructComboBox()
        {
            // Accounts are stored under 1-based keys, so combo index i shows the username of
            // "ACCOUNT" + (i+1). An account without a username shows as an empty entry.
            for (int i = 0; i < _NumOfSipServices; i++)
            {
                string anAccountName = _configurationService.Get("ACCOUNT" + (i+1), ConfEntry.UserName,
                    string.Empty);

                ComboBoxAccountSelect.Items.Add(anAccountName);
            }

            // Preselect the first account so OK has a valid selection whenever at least one
            // account exists.
            ComboBoxAccountSelect.SelectedIndex = 0;
        }

        /// <summary>
        /// OK - Button - Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Save the selected account
            _configurationService.Set(ConfFolder.GUI, ConfEntry.selectedAccount, ComboBoxAccountSelect.SelectedIndex + 1);

            // Remove all SipServices except the selected one
            for (int i = _NumOfSipServices - 1; i >= 0; i--)
            {
                // The loop runs from the end so RemoveAt never shifts an index that is still to be
                // visited. With 3 services and index 1 selected, index 2 and then index 0 are
                // removed, which leaves the chosen service at index 0.
                if(i != ComboBoxAccountSelect.SelectedIndex)
                {
                    // Both lists are trimmed at the same index so that each account stays paired
                    // with its SIP service.
                    _sipServiceCollection.RemoveAt(i);
                    _accountServiceCollection.RemoveAt(i);
                }
            }

            // Set the SipServices and AccountServices to their Lists
            Win32ServiceManager.SharedManager.AccountServiceCollection = _accountServiceCollection;
            Win32ServiceManager.SharedManager.SipServiceCollection = _sipServiceCollection;

            // Pass value about the new session to the authenticationvM
            Global.NumOfActiveSipServices = 1;


            // Log the registration event
            var properties = new Dictionary<string, string>();
            properties.Add("is_initial", "true");
            properties.Add("tunnel", "false");
            HockeyApp.SendEvent(HockeyApp.EVENT_REGISTRATION, properties);
            HockeyApp.IsInitial = true;
            
            // Start the Stack
            _sipServiceCollection[0].StopStack();
            // After trimming, the chosen service is always at index 0, but Start and Register
            // still need its original 1-based configuration key.
            _sipServiceCollection[0].Start("ACCOUNT" + (ComboBoxAccountSelect.SelectedIndex + 1));
            _sipServiceCollection[0].Register("ACCOUNT" + (ComboBoxAccountSelect.SelectedIndex + 1));

            // Close the Window
            this.Close();
        }

        /// <summary>
        /// Cancel - Button - Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Triggers when the Popup got closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Popup_Closed(object sender, EventArgs e)
        {
        }
    }
}
