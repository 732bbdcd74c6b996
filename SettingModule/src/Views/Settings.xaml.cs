/*
 * Forwards the settings view's control events to commands on its view model, and moves keyboard
 * focus into or out of the shortcut box when the event aggregator publishes a focus request. Each
 * handler reads the view model from DataContext at call time and does nothing if it isn't a
 * SettingsViewModel. A true request focuses the text box; false sends focus to the nearby text
 * element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Prism.Events;
using SettingModule.Model;
using SettingModule.ViewModels;

namespace SettingModule.Views
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        public Settings(EventAggregator eventAggregator)
        {
            // Must run before any focus request is handled, since the handler uses the named
            // controls this call creates.
            InitializeComponent();

            // Runs on the UI thread because focus calls need it; the weak subscription doesn't
            // keep this view alive.
            eventAggregator.GetEvent<KeybindingsTextBoxChangeFocus>().Subscribe(KeybindingsFocusChange,
                ThreadOption.UIThread, false);
        }

        private void KeybindingsFocusChange(bool focus)
        {
            if (focus)
            {
                KeybindingsTextBox.Focus();
            }
            else
            {
                // A TextBlock isn't focusable by default; enabling it lets focus move off the
                // shortcut box.
                KeybindingsText.Focusable = true;
                // Focusable is never reset here, so after the first false request it stays true
                // and later ones only refocus it.
                KeybindingsText.Focus();
            }
        }

        // The view model's commands, for the events the layout raises.
        private SettingsViewModel ViewModel => DataContext as SettingsViewModel;

        /// <summary>
        /// Runs each time WPF raises Loaded, paired with the unload command below.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) => ViewModel?.ScreenLoadedDelegateCommand.Execute();

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) => ViewModel?.ScreenUnloadedDelegateCommand.Execute();

        /// <summary>
        /// Opening any combo box's list runs the changed command, before the user picks anything.
        /// </summary>
        private void ComboBox_DropDownOpened(object sender, EventArgs e) => ViewModel?.HasBeenChangedDelegateCommand.Execute();

        private void ComboBoxRingtone_SelectionChanged(object sender, SelectionChangedEventArgs e) => ViewModel?.ComboBoxRingtoneSelectDelegateCommand.Execute();

        private void ComboBoxNotificationTone_SelectionChanged(object sender, SelectionChangedEventArgs e) => ViewModel?.ComboBoxNotificationToneSelectDelegateCommand.Execute();

        private void ComboBoxAudioPlaybackSelect_SelectionChanged(object sender, SelectionChangedEventArgs e) => ViewModel?.ComboBoxAudioPlaybackSelectDelegateCommand.Execute();

        private void ComboBoxAudioRecordingSelect_SelectionChanged(object sender, SelectionChangedEventArgs e) => ViewModel?.ComboBoxAudioRecordingSelectDelegateCommand.Execute();

        private void ActivationBindingComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) => ViewModel?.ComboBoxC2DActivationSelectionChanged.Execute();

        /// <summary>
        /// WPF raises ValueChanged on every change while dragging, so the command runs once per
        /// step.
        /// </summary>
        private void SliderApplicationVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) => ViewModel?.SliderApplicationVolumeChangeDelegateCommand.Execute();

        private void SliderAudioRecordingDeviceLevel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) => ViewModel?.SliderAudioRecordingDeviceLevelDelegateCommand.Execute();

        /// <summary>
        /// These report focus moves made by the user as well as those caused by the focus requests
        /// above.
        /// </summary>
        private void KeybindingsTextBox_GotFocus(object sender, RoutedEventArgs e) => ViewModel?.KeybindingsTextBoxGotFocus.Execute();

        private void KeybindingsTextBox_LostFocus(object sender, RoutedEventArgs e) => ViewModel?.KeybindingsTextBoxLostFocus.Execute();
    }
}
