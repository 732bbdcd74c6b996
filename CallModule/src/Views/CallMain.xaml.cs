/*
 * Hosts the call screen's layout and passes its list, search and load events to the view model.
 * The pane state lives in three fields: masterOpen and detailsOpen follow the last open/close
 * events (1 opens, 2 closes), and windowStatus records the layout: 1 while the details pane is
 * closed, 2 when it is open beside the master pane, 3 when it is open with the master hidden. Each
 * transition plays named storyboards from the control's resources, and HideMaster_Completed
 * narrows the menu column once the master is hidden. The view also answers the module's
 * incoming-call question with a Yes/No box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BogheCore.Model;
using BogheCore.Utils;
using CallModule.ViewModels;
using Infrastructure.Animations;
using Infrastructure.Events;
using Infrastructure.Events.Model;
using Infrastructure.Global;
using Infrastructure.Popups;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;

namespace CallModule.Views
{
    /// <summary>
    /// Interaction logic for CallMain.xaml
    /// </summary>
    public partial class CallMain : UserControl
    {
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Starts from the application-wide master state, so the layout matches the shell when the
        /// view is created.
        /// </summary>
        private bool masterOpen;
        private bool detailsOpen;

        public CallMain(IEventAggregator eventAggregator)
        {
            windowStatus = 1;
            InitializeComponent();
            masterOpen = Global.masterOpen;
            _eventAggregator = eventAggregator;

            // UIThread delivery lets the handlers start storyboards directly; passing false keeps
            // only a weak reference, so the subscription alone does not keep this view alive.
            _eventAggregator?.GetEvent<CallDetailsOpenCloseEvent>().Subscribe(
                OpenCloseMenu, ThreadOption.UIThread, false);

            _eventAggregator?.GetEvent<MasterOpenCloseEvent>().Subscribe(
                OpenCloseMaster, ThreadOption.UIThread, false);

            // The request is static, so each CallMain created subscribes to it; this handler is
            // what shows the question the module raises for an incoming call.
            CallModuleModule.IncomingCallRequest.Raised += AskIncomingCall;
        }

        /// <summary>
        /// Puts an incoming call to the user (after the event that raised it has returned) and hands the answer back.
        /// </summary>
        private void AskIncomingCall(object sender, InteractionRequestedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Confirmation question = e.Context;
                // Only a Yes counts as consent; any other result leaves Confirmed false, which the
                // module treats as declining. Content is read with an as-cast, so non-string
                // content is passed as null.
                question.Confirmed = MyMessageBox.Show(question.Title, question.Content as string, MessageBoxButton.YesNo,
                    MyMessageBox.MessageBoxImage.Question) == MessageBoxResult.Yes;
                // Runs the callback given to Raise, which reads Confirmed, so it must come after
                // Confirmed is set.
                e.Callback();
            }));
        }

        /// <summary>
        /// Opens an SMS thread of the history in the chat screen.
        /// </summary>
        private void SmsThread_Click(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's DataContext is the history item; a click on anything but an
            // SMS thread does nothing.
            if ((sender as FrameworkElement)?.DataContext is HistoryMessageThread thread)
            {
                // ThreadUris is held as one string and converted with
                // StringUtils.GetListFromString into the list MessagesData takes.
                Global.OpenMessages(new MessagesData(thread.ThreadId, thread.ThreadName, StringUtils.GetListFromString(thread.ThreadUris), thread.MediaType));
            }
        }

        /// <summary>
        /// Handles MasterOpenCloseEvent: 1 opens the master pane, 2 closes it, and a repeated open
        /// or close is ignored. With details closed only the flag and status change (closing also
        /// restores the search bar); with details open the storyboards slide the master in or out.
        /// </summary>
        private void OpenCloseMaster(int type)
        {

            switch (type)
            {
                case 1: 
                    if (!masterOpen)
                    {
                        masterOpen = true;
                        if (detailsOpen)
                        {
                            // Reopening the master beside open details brings back both the master
                            // and the header, giving status 2.
                            ShowHideMenu("sbShowMaster");
                            ShowHideMenu("sbShowHeader");
                            windowStatus = 2;
                        }
                        else
                        {
                            windowStatus = 1;
                        }
                    }
                    break;

                case 2:
                    if (masterOpen)
                    {
                        masterOpen = false;
                        if (detailsOpen)
                        {
                            // Hiding the master leaves the details alone on screen, which is
                            // status 3.
                            ShowHideMenu("sbHideMaster");
                            windowStatus = 3;
                        }
                        else
                        {
                            windowStatus = 1;
                            ExpandCollapseMasterVisibility(false);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Every path that closes the details pane sets this back to 1, so it is 1 whenever
        /// detailsOpen is false.
        /// </summary>
        private int windowStatus;

        /// <summary>
        /// Handles CallDetailsOpenCloseEvent and the expand button: 1 opens the details pane, 2
        /// closes it, each ignored if the pane is already in that state. Opening with the master
        /// closed also hides the master (status 3); with it open, the master storyboard plays and
        /// status becomes 2.
        /// </summary>
        private void OpenCloseMenu(int type)
        {
            switch (type)
            {
                case 1:
                    if (!detailsOpen)
                    {
                        detailsOpen = true;
                        ShowHideMenu("sbShowDetail");
                        if (!masterOpen)
                        {
                            ShowHideMenu("sbHideMaster");
                            windowStatus = 3;
                        }
                        else
                        {
                            if (windowStatus == 1)
                            {
                                ShowHideMenu("sbShowMaster");
                            }
                            windowStatus = 2;
                        }
                    }
                    break;

                case 2:
                    if (detailsOpen)
                    {
                        detailsOpen = false;
                        // Restores the menu column to star width, undoing the fixed 62 set when
                        // the master finished hiding.
                        GridMenuColumn.Width = new GridLength(1, GridUnitType.Star);
                        ShowHideMenu("sbHideDetail");
                        // Coming from status 3 (details shown without the master) the header
                        // storyboard is replayed; from status 2 it is not.
                        if (windowStatus != 2)
                        {
                            ShowHideMenu("sbShowHeader");
                        }
                        if (!masterOpen && windowStatus == 2)
                        {
                            ShowHideMenu("sbShowMaster");
                        }
                        windowStatus = 1;
                    }
                    break;
            }
        }

        /// <summary>
        /// Looks the storyboard up by key in this control's resources; an unknown key makes the
        /// cast null and Begin throws.
        /// </summary>
        private void ShowHideMenu(string storyboard)
        {
            ((Resources[storyboard] as System.Windows.Media.Animation.Storyboard)).Begin();
        }

        /// <summary>
        /// Called when the master pane is collapsed in order to hide the expand button
        /// and the name label in the right pane when the sreach box is open
        /// </summary>
        /// <param name="collapsed"></param>
        private void ExpandCollapseMasterVisibility(bool collapsed)
        {
            if (collapsed)
            {
                Expand.Visibility = Visibility.Visible;
                SearchBar.Visibility = Visibility.Collapsed;
                NameLabel.Visibility = Visibility.Collapsed;
            }
            else
            {
                Expand.Visibility = Visibility.Collapsed;
                SearchBar.Visibility = Visibility.Visible;
                // The name label is not restored while the search text box is open, matching
                // ButtonBase_OnClick, which hides it during a search.
                if (SearchTermTextBox.Visibility != Visibility.Visible)
                {
                    NameLabel.Visibility = Visibility.Visible;
                }
            }
        }

        private void Expand_Click(object sender, RoutedEventArgs e)
        {
            // The expand button closes the details pane, returning the layout to status 1.
            OpenCloseMenu(2);
        }

        private void CloseSearchBox()
        {
            SearchTermTextBox.Visibility = Visibility.Collapsed;
            DeleteSearchQueryBt.Visibility = Visibility.Collapsed;
            NameLabel.Visibility = Visibility.Visible;
            SearchButton.Visibility = Visibility.Visible;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            SearchButton.Visibility = Visibility.Collapsed;
            SearchTermTextBox.Visibility = Visibility.Visible;
            DeleteSearchQueryBt.Visibility = Visibility.Visible;
            NameLabel.Visibility = Visibility.Collapsed;
            // Focus is cleared first and then moved to the search box, so typing goes straight
            // into it.
            Keyboard.ClearFocus();
            SearchTermTextBox.Focus();
        }

        private void DeleteSearchQueryBt_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The first click on the clear button empties the query; a click on an already empty
            // query closes the search box.
            if (SearchTermTextBox.Text == string.Empty)
            {
                CloseSearchBox();
            }
            else
            {
                SearchTermTextBox.Text = string.Empty;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SearchTermTextBox.Focus();
            // ViewModel is null when the DataContext is not a CallMainViewModel, and each
            // forwarder here then skips the call.
            ViewModel?.ScreenLoadedCommand.Execute();
        }

        // The view model's commands and scroll handler, for the events the layout raises.
        private CallMainViewModel ViewModel => DataContext as CallMainViewModel;

        private void ComboBoxFilterCriteria_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel?.ComboBoxFilterCriteriaSelectionChangedCommand.Execute();
        }

        private void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel?.ListBoxLoadedCommand.Execute();
        }

        private void ListBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ViewModel?.SizeChangedCommand.Execute(e.NewSize);
        }

        private void ListBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ViewModel?.ListBoxScrollChanged(sender, e);
        }

        private void HideExpandButton(object sender, EventArgs e)
        {
            ExpandCollapseMasterVisibility(false);
        }

        private void HideMaster_Completed(object sender, EventArgs e)
        {
            // Once the master has finished hiding, the expand button replaces the search bar and
            // the menu column shrinks to a fixed 62 units.
            ExpandCollapseMasterVisibility(true);
            GridMenuColumn.Width = new GridLength(62);
        }
    }
}
