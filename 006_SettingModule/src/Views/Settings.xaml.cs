using System;
using System.Windows.Controls;
using Prism.Events;
using SettingModule.Model;

namespace SettingModule.Views
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        public Settings(EventAggregator _eventAggregator)
        {
            InitializeComponent();

            // Runs on the UI thread because focus calls need it; the weak subscription doesn't
            // keep this view alive.
            _eventAggregator.GetEvent<KeybindingsTextBoxChangeFocus>().Subscribe(KeybindingsFocusChange,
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
                KeybindingsText.Focus();
            }
        }
    }
}
