using BogheControls;
using System;
using System.Windows;
using Infrastructure.Views;
using SettingModule.ViewModels;

namespace SettingModule.Views
{
    /// <summary>
    /// Interaction logic for ServicesOptions.xaml
    /// </summary>
    public partial class ServicesOptions : BaseScreen
    {
        /// <summary>
        /// Builds the call-forwarding layout from XAML and hands the contact chooser window its
        /// ItemChooseContact rows.
        /// </summary>
        public ServicesOptions()
        {
            InitializeComponent();
            Application.Current.Resources[WindowContactSelection.ItemTemplateKey] = Resources[WindowContactSelection.ItemTemplateKey];
        }

        private ServicesOptionsViewModel ViewModel => DataContext as ServicesOptionsViewModel;

        private void ServicesOptions_Loaded(object sender, RoutedEventArgs e) => ViewModel?.ScreenLoadedCommand.Execute();

        private void ComboBoxRemoteCallControl_DropDownOpened(object sender, EventArgs e) => ViewModel?.ComboBoxDropdownOpenedCommand.Execute();
    }
}
