/*
 * Code-behind for the contacts screen, which holds a master list beside a details panel and
 * animates between layouts by starting named storyboards from its Resources. The layout state
 * lives in three static fields, so ItemGroup rows can read it. Two Prism events drive it:
 * MasterOpenCloseEvent and ContactsDetailsOpenCloseEvent, each carrying 1 for open and 2 for
 * close. OpenCloseMaster and OpenCloseMenu update the flags, choose storyboards and set
 * windowStatus. ExpandCollapseMasterVisibility switches the header between its full form and a
 * narrow strip. The search box part only toggles the visibility of controls and passes focus and
 * sort changes to the view model's commands.
 */
using BogheCore;
using BogheCore.Events;
using BogheControls;
using Infrastructure;
using Infrastructure.Animations;
using Infrastructure.BaseClasses;
using Infrastructure.Events;
using Infrastructure.Events.Args;
using Infrastructure.Global;
using Microsoft.Practices.Unity;
using Prism.Events;
using Prism.Regions;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using BogheCore.Services;
using Microsoft.Practices.ObjectBuilder2;
using System.Windows.Threading;
using BogheCore.Services.Impl;
using BogheControls.Utils;
using Infrastructure.Utilities;

namespace ContactsModule.Views
{
    public partial class ContactsMain : UserControl
    {
        /// <summary>
        /// Static, so every instance and every ItemGroup row share one copy; the constructor resets
        /// them whenever a new view is built.
        /// </summary>
        public static bool masterOpen = false;
        public static bool detailsOpen = false;
        /// <summary>
        /// 1 while details are closed, 2 with master and details both open, 3 with details open and
        /// master closed; closing details reads it to pick storyboards.
        /// </summary>
        public static int windowStatus = 1;

        /// <summary>
        /// Set from the constructor argument; the subscriptions below are skipped when it is null.
        /// </summary>
        private EventAggregator _eventAggregator;
        private DispatcherTimer timer;

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public ContactsMain(EventAggregator eventAggregator)
        {
            _title = "";
            // A new view starts with its details closed, whatever a previous one left.
            masterOpen = Global.masterOpen;
            detailsOpen = false;
            windowStatus = 1;
            _eventAggregator = eventAggregator;
            // UIThread delivery is needed because both handlers change controls and start
            // storyboards, which must run on the dispatcher.
            _eventAggregator?.GetEvent<Infrastructure.Events.MasterOpenCloseEvent>().Subscribe(OpenCloseMaster, ThreadOption.UIThread);
            _eventAggregator?.GetEvent<Infrastructure.Events.ContactsDetailsOpenCloseEvent>().Subscribe(OpenCloseMenu, ThreadOption.UIThread);
            timer = new DispatcherTimer();
            InitializeComponent();

            // The sort list and the search box hand their events to the view model's commands.
            var viewModel = (ViewModels.ContactsMainViewModel)DataContext;
            // viewModel is captured once here, so if DataContext is replaced later these handlers
            // keep running the commands of the first view model.
            SortingComboBox.SelectionChanged += (sender, e) => viewModel.ComboBoxSortingSelectionChangedCommand.Execute();
            SearchTermTextBox.GotFocus += (sender, e) => viewModel.SearchBoxGotFocus.Execute();
            SearchTermTextBox.LostFocus += (sender, e) => viewModel.SearchBoxLostFocus.Execute();
        }

        private String _title;

        /// <summary>
        /// Type 1 opens the master and 2 closes it; a request for the state already held and any
        /// other value do nothing. Storyboards run only while details are open; with details
        /// closed, closing the master just restores the full header.
        /// </summary>
        private void OpenCloseMaster(int type)
        {
            switch (type)
            {
                case 1: //OPEN MASTER
                    if (!masterOpen)
                    {
                        masterOpen = true;
                        if (detailsOpen)
                        {
                            // Example: details open and master closed (status 3), then an open
                            // request runs sbShowMaster and moves the status to 2.
                            ShowHideMenu("sbShowMaster");
                            windowStatus = 2;
                        }
                        else
                        {
                            windowStatus = 1; //Master Open
                        }
                    }
                    break;
                case 2: //CLOSE MASTER
                    if (masterOpen)
                    {
                        masterOpen = false;
                        if (detailsOpen)
                        {
                            // Details stay visible alone, which status 3 records.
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
        /// Type 1 opens the details panel and 2 closes it. Repeated requests for the current state
        /// are ignored, so a second open while details are showing reruns no storyboard.
        /// </summary>
        private void OpenCloseMenu(int type)
        {
            switch (type)
            {
                case 1: //OPEN DETAILS
                    if (!detailsOpen)
                    {
                        detailsOpen = true;
                        // sbShowDetail always runs on open; the master storyboard that follows
                        // depends on whether the master is open.
                        ShowHideMenu("sbShowDetail");
                        if (!masterOpen)
                        {
                            ShowHideMenu("sbHideMaster");
                            windowStatus = 3;
                        }
                        else
                        {
                            // Only status 1, meaning details were closed before, needs
                            // sbShowMaster; status 2 already has the master shown.
                            if (windowStatus == 1)
                            {
                                ShowHideMenu("sbShowMaster");
                            }
                            windowStatus = 2;
                        }
                    }
                    break;
                case 2: //CLOSE DETAILS
                    if (detailsOpen)
                    {
                        detailsOpen = false;

                        // HideMaster_Completed narrows this column to 62 pixels, so closing the
                        // details gives it back its proportional width.
                        GridMenuColumn.Width = new GridLength(1, GridUnitType.Star);
                        ShowHideMenu("sbHideDetail");

                        // Example: status 3 (master hidden beside details) runs sbShowHeader,
                        // while status 2 skips it.
                        if (windowStatus != 2)
                        {                            
                            ShowHideMenu("sbShowHeader");
                        }

                        if (!masterOpen && windowStatus == 2)
                        {                            
                            ShowHideMenu("sbShowMaster");
                        }
                        // Once details are closed the layout is status 1 again, whatever the
                        // master flag says.
                        windowStatus = 1;
                    }
                    break;
            }
        }

        /// <summary>
        /// Publishes a close-details request rather than calling OpenCloseMenu, so this view and
        /// every subscribed ItemGroup row all react to it.
        /// </summary>
        private void Expand_Click(object sender, RoutedEventArgs e)
        {
            _eventAggregator.GetEvent<Infrastructure.Events.ContactsDetailsOpenCloseEvent>()
                .Publish(2);
        }



        /// <summary>
        /// true gives the narrow strip: search, title and sort controls are hidden, the tab headers
        /// are hidden, and SelectedTabItem names the current tab, corporate for index 0 and
        /// personal otherwise. false restores the full header and the "TabItem" resource style.
        /// </summary>
        private void ExpandCollapseMasterVisibility(bool collapsed)
        {
            if (collapsed)
            {
                Expand.Visibility = System.Windows.Visibility.Visible;
                SearchBar.Visibility = System.Windows.Visibility.Hidden;
                SearchBox.Visibility = System.Windows.Visibility.Hidden;
                BigTitle.Visibility = System.Windows.Visibility.Hidden;
                SortingComboBox.Visibility = System.Windows.Visibility.Hidden;
                SearchAndAddGrid.Visibility = System.Windows.Visibility.Collapsed;
                DeleteSearchQueryBt.Visibility = System.Windows.Visibility.Collapsed;

                // A fresh style hides each tab header but keeps its height of 34, so the tab row
                // keeps its space.
                Style style = new Style(typeof(TabItem));
                style.Setters.Add(new Setter(TabItem.VisibilityProperty, Visibility.Hidden));
                style.Setters.Add(new Setter(TabItem.HeightProperty, 34.0));

                ContentTabControl.ItemContainerStyle = style;
                SelectedTabItem.Visibility = System.Windows.Visibility.Visible;
                if (ContentTabControl.SelectedIndex == 0)
                {
                    SelectedTabItem.Text = Infrastructure.embedded.Strings.CorporateContacts;
                }
                else
                {
                    SelectedTabItem.Text = Infrastructure.embedded.Strings.PersonalContacts;
                }
            }
            else
            {
                Expand.Visibility = System.Windows.Visibility.Hidden;
                SearchBar.Visibility = System.Windows.Visibility.Visible;
                SearchBox.Visibility = System.Windows.Visibility.Visible;
                // The clear button copies the text box's visibility, so it comes back only if the
                // search box was open.
                DeleteSearchQueryBt.Visibility = SearchTermTextBox.Visibility;
                BigTitle.Visibility = System.Windows.Visibility.Visible;
                SortingComboBox.Visibility = System.Windows.Visibility.Visible;
                SearchAndAddGrid.Visibility = System.Windows.Visibility.Visible;
                ContentTabControl.ItemContainerStyle = this.Resources["TabItem"] as Style;
                SelectedTabItem.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The key must name a Storyboard in this control's Resources; otherwise the cast gives
        /// null before Begin is called.
        /// </summary>
        private void ShowHideMenu(String storyboard)
        {
            Storyboard board = this.Resources[storyboard] as Storyboard;
            board.Begin();
        }


        #region Search box

        /// <summary>
        /// Swaps the search button for the text box and the clear button, hides the name label, and
        /// then moves both logical and keyboard focus into the text box so typing goes there at
        /// once.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            SearchButton.Visibility = System.Windows.Visibility.Collapsed;
            SearchTermTextBox.Visibility = System.Windows.Visibility.Visible;

            DeleteSearchQueryBt.Visibility = System.Windows.Visibility.Visible;
            NameLabel.Visibility = System.Windows.Visibility.Collapsed;

            Keyboard.ClearFocus();
            SearchTermTextBox.Focus();
            Keyboard.Focus(SearchTermTextBox);
        }

        /// <summary>
        /// Reverses ButtonBase_OnClick; the text is kept.
        /// </summary>
        private void CloseSearchBox()
        {
            SearchTermTextBox.Visibility = System.Windows.Visibility.Collapsed;
            SearchButton.Visibility = System.Windows.Visibility.Visible;
            DeleteSearchQueryBt.Visibility = System.Windows.Visibility.Collapsed;
            NameLabel.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Clearing takes two clicks: the first empties a non-empty query, and a click on an empty
        /// box closes it.
        /// </summary>
        private void DeleteSearchQueryBt_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (SearchTermTextBox.Text == String.Empty)
            {
                CloseSearchBox();
            }
            else
            {
                SearchTermTextBox.Text = String.Empty;
            }
        }

        #endregion

        /// <summary>
        /// The cast assumes DataContext is a ContactsMainViewModel; the loaded command runs before
        /// the search box gets focus.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ((ViewModels.ContactsMainViewModel)DataContext).ScreenLoadedCommand.Execute();
            SearchTermTextBox.Focus();
        }

        /// <summary>
        /// Takes EventArgs, the shape of a Storyboard Completed handler, and restores the full
        /// header.
        /// </summary>
        private void HideExpandButton(object sender, EventArgs e)
        {
            ExpandCollapseMasterVisibility(false);
        }

        /// <summary>
        /// Switches to the narrow strip and then fixes the menu column at 62 pixels; closing
        /// details in OpenCloseMenu sets it back to star width.
        /// </summary>
        private void HideMaster_Completed(object sender, EventArgs e)
        {
            ExpandCollapseMasterVisibility(true);
            GridMenuColumn.Width = new GridLength(62);
        }
    }
}
