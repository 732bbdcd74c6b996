/*
 * Animates the settings layout as two panes, a master menu and a details panel, in response to two
 * event-aggregator events delivered on the UI thread. MasterOpenCloseEvent drives
 * OpenCloseSettingMenu and SettingsDetailsOpenCloseEvent drives OpenCloseMenu. Both take 1 to open
 * and 2 to close, keep the masterOpen and detailsOpen flags and windowStatus in step, and start
 * storyboards from the control's resources. Storyboard completion handlers then swap the expand
 * button and the DND checkbox, and set the width of the menu column.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BogheControls.Contacts.Pictures.Microsoft;
using BogheCore.Services;
using Infrastructure.Animations;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Properties;
using Infrastructure.Services;
using Infrastructure.Services.Impl;
using Prism.Events;
using SettingModule.ViewModels;

namespace SettingModule.Views
{
    public partial class SettingsMain : UserControl
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IConfigurationService _configurationService;
        private bool masterOpen;
        private bool detailsOpen;

        public SettingsMain(IEventAggregator eventAggregator)
        {
            InitializeComponent();
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            // masterOpen starts from the global flag while detailsOpen starts false, so the first
            // open-details request always animates.
            masterOpen = Global.masterOpen;
            _eventAggregator = eventAggregator;
            // With keepSubscriberReferenceAlive set to false, Prism holds the handler weakly, so
            // the subscription does not by itself keep this control alive.
            _eventAggregator?.GetEvent<SettingsDetailsOpenCloseEvent>().Subscribe(OpenCloseMenu, ThreadOption.UIThread, false);
            _eventAggregator = eventAggregator;
            _eventAggregator?.GetEvent<MasterOpenCloseEvent>().Subscribe(OpenCloseSettingMenu, ThreadOption.UIThread, false);
        }

        /// <summary>
        /// Records the layout after the last transition: 1 with details closed, 2 with both panes
        /// shown, 3 with details shown and the master hidden.
        /// </summary>
        int windowStatus=1;
        private void OpenCloseSettingMenu(int type)
        {
            switch (type)
            {
                case 1: // open setting menu
                    // Repeated open requests are ignored while masterOpen is true. With details
                    // closed, only the flag and status change and no storyboard runs.
                    if (!masterOpen)
                    {
                        masterOpen = true;
                        if (!detailsOpen)
                        {
                            windowStatus = 1;
                        }
                        else
                        {
                            ShowHideMenu("sbShowMaster");
                            windowStatus = 2;
                        }
                    }
                    break;
                case 2: //close setting menu
                    if (masterOpen)
                    {
                        masterOpen = false;
                        // With details closed there is no animation; the expand button is hidden
                        // and the DND checkbox shown at once.
                        if (!detailsOpen)
                        {
                            windowStatus = 1;
                            ExpandCollapseMasterVisibility(false);
                        }
                        else
                        {
                            ShowHideMenu("sbHideMaster");
                            windowStatus = 3;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The key must name a Storyboard in this control's resources; a missing key yields null,
        /// and calling Begin on it throws.
        /// </summary>
        private void ShowHideMenu(string storyboard)
        {
            ((Storyboard)Resources[storyboard]).Begin();
        }

        private void OpenCloseMenu(int type) // 1 open detail menu, 2 close detail menu
        {
            switch (type)
            {
                case 1:
                    if (!detailsOpen)
                    {
                        detailsOpen = true;
                        ShowHideMenu("sbShowDetail");
                        if (masterOpen == false) // settings opend?
                        {
                            ShowHideMenu("sbHideMaster");
                            windowStatus = 3;
                        }
                        else
                        {
                            // sbShowMaster runs only when the last recorded layout was status 1;
                            // otherwise only the status moves to 2.
                            if (windowStatus == 1)
                            {
                                ShowHideMenu("sbShowMaster");
                            }
                            windowStatus = 2;
                        }
                    }
                    break;
                case 2: //hide details menu
                    if (detailsOpen)
                    {
                        detailsOpen = false;
                        // The menu column goes back to star sizing before the detail hides,
                        // replacing the fixed 62 width that HideMaster_Completed sets.
                        GridMenuColumn.Width = new GridLength(1, GridUnitType.Star);
                        ShowHideMenu("sbHideDetail");

                        // The master is shown again only when masterOpen is false and status 3
                        // says opening the details hid it. For example, open details with master
                        // closed (status 3), then close details: sbShowMaster runs and status
                        // becomes 1.
                        if (masterOpen == false && windowStatus == 3)
                        {
                            ShowHideMenu("sbShowMaster");
                        }
                        windowStatus = 1;
                    }
                    break;
            }
        }

        /// <summary>
        /// When collapsed is true the master pane is hidden, so the expand button replaces the DND
        /// checkbox; false swaps them back.
        /// </summary>
        private void ExpandCollapseMasterVisibility(bool collapsed)
        {
            if (collapsed)
            {
                Expand.Visibility = Visibility.Visible;
                DNDCheckBox.Visibility = Visibility.Hidden;
            }
            else
            {
                Expand.Visibility = Visibility.Hidden;
                DNDCheckBox.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs ScreenLoadedCommand only when the DataContext is a SettingsMainViewModel; any other
        /// context does nothing.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as SettingsMainViewModel)?.ScreenLoadedCommand.Execute();
        }

        private void Expand_Click(object sender, RoutedEventArgs e)
        {
            // Closing the details panel also brings the master back when the status is 3.
            OpenCloseMenu(2);
        }

        private void HideExpandButton(object sender, EventArgs e)
        {
            ExpandCollapseMasterVisibility(false);
        }

        /// <summary>
        /// Handler for a storyboard's Completed event: it shows the expand button and pins the menu
        /// column to 62 device-independent units.
        /// </summary>
        private void HideMaster_Completed(object sender, EventArgs e)
        {
            ExpandCollapseMasterVisibility(true);
            GridMenuColumn.Width = new GridLength(62);
        }
    }
}
