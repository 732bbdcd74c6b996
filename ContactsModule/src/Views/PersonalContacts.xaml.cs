/*
 * Screen that hosts the personal contacts list. It re-reads the list items when
 * PersonalContactsRefreshEvent is published and forwards Loaded and Unloaded to the view model's
 * commands. As a navigation target it accepts every request and does nothing on arrival or
 * departure.
 */
using System.Windows;
using BogheControls;
using BogheControls.Utils;
using ContactsModule.Events;
using Infrastructure;
using Infrastructure.Global;
using Prism.Events;
using Prism.Regions;

namespace ContactsModule.Views
{
    public partial class PersonalContacts : BaseScreen, INavigationAware
    {
        public PersonalContacts(EventAggregator eventAggregator)
        {
            InitializeComponent();

            // With keepSubscriberReferenceAlive false, Prism holds this subscription weakly, so
            // the screen can be collected without unsubscribing.
            eventAggregator.GetEvent<PersonalContactsRefreshEvent>().Subscribe(ListBox.Items.Refresh, ThreadOption.UIThread, false);

            // Showing and leaving the screen run the view model's commands (Exchange sync, sync state).
            var viewModel = (ViewModels.PersonalContactsViewModel)DataContext;
            Loaded += (sender, e) => viewModel.ScreenLoadedCommand.Execute();
            Unloaded += (sender, e) => viewModel.ScreenUnloadedCommand.Execute();
        }


        #region Implementation of INavigationAware

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets the region reuse this instance for every navigation request
            // instead of creating a new screen.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        #endregion
    }
}
