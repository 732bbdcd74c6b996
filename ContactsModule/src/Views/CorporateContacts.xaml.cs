/*
 * Code-behind for a WPF user control that routes its lifetime, list-size and list-scroll events to
 * the view model held in its DataContext.
 */
using System.Windows.Controls;

namespace ContactsModule.Views
{
    public partial class CorporateContacts : UserControl
    {
        public CorporateContacts()
        {
            InitializeComponent();

            // Showing, leaving, sizing and scrolling the list run the view model's handlers.
            var viewModel = (ViewModels.CorporateContactsViewModel)DataContext;
            // The view model is captured once, so replacing DataContext later leaves these
            // handlers calling the old one.
            Loaded += (sender, e) => viewModel.ScreenLoadedCommand.Execute();
            Unloaded += (sender, e) => viewModel.ScreenUnloadedCommand.Execute();
            ListBox.SizeChanged += (sender, e) => viewModel.SizeChangedCommand.Execute(e.NewSize);
            // ListBox has no ScrollChanged event of its own, so this listens for the routed event
            // bubbling up from its inner ScrollViewer.
            ListBox.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(viewModel.ListBoxScrollChanged));
        }
    }
}
