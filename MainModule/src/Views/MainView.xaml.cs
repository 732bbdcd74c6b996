using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MainModule.ViewModels;

namespace MainModule.Views
{
    /// <summary>
    /// The post-login view: header, menu and the module screens. The menu entry whose Tag is the
    /// view model's SelectedMenu is shown checked.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            // Hooked first: AutoWireViewModel sets the DataContext while the XAML loads.
            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is MainViewModel viewModel)
                {
                    viewModel.PropertyChanged += MarkMenu;
                }
            };
            InitializeComponent();
        }

        private void MarkMenu(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(MainViewModel.SelectedMenu))
            {
                return;
            }
            var selected = ((MainViewModel)sender).SelectedMenu.ToString();
            foreach (var child in Menu.Children)
            {
                if (child is ToggleButton entry && entry.Tag != null)
                {
                    entry.IsChecked = entry.Tag.ToString() == selected;
                }
            }
        }
    }
}
