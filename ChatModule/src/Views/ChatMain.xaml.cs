/*
 * Animates and sizes a two-column master/detail chat layout. Open and close events from the event
 * aggregator set the masterOpen and detailsOpen flags, start a storyboard, and record the layout
 * in the static windowStatus. Each storyboard's Completed handler then sets the columns' widths
 * and limits, the splitter and the master header once the animation ends. Splitter drags save the
 * column widths to the configuration service, and the constructor reads them back as star weights.
 * A search box in the master header opens and closes by swapping control visibility, and load,
 * unload, size and scroll events go to the view model.
 */
using BogheCore.Extensions;
using BogheCore.Model;
using ChatModule.ViewModels;
using Infrastructure.Animations;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Services.Impl;
using Prism.Events;
using System;
using BogheCore.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Storyboard = System.Windows.Media.Animation.Storyboard;
using UserControl = System.Windows.Controls.UserControl;
using log4net;

namespace ChatModule.Views
{
    /// <summary>
    /// Interaction logic for ChatMain.xaml
    /// </summary>
    public partial class ChatMain : UserControl
    {
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Whether the master column is shown in full. It is seeded from Global.masterOpen and
        /// changed only by OpenCloseMaster.
        /// </summary>
        private bool masterOpen;
        /// <summary>
        /// Whether the detail column is open. It starts false and is changed only by OpenCloseMenu.
        /// </summary>
        private bool detailsOpen;
        private ChatMainViewModel vm;
        /// <summary>
        /// Lower limit in pixels for either column while it is shown in full.
        /// </summary>
        private const int _minColumnWidth = 330;
        /// <summary>
        /// Pixel cap on the master while it is hidden beside open details, leaving room for its
        /// expand button.
        /// </summary>
        private const int _hiddenMasterColumnWidth = 62;
        private readonly IConfigurationService _configurationService;

        private int _lastMasterAnimation =
            0; // 0 :: nothing to hide or to show; 1 :: lastAnimation was show; 2 :: lastAnimation was hide;

        private static readonly ILog Log = LogManager.GetLogger(typeof(ChatMainViewModel));

        #region ColumnSizes

        /// <summary>
        /// Saved star weights of the columns, taken from pixel widths. For example, a 400 px master
        /// and a 600 px detail saved as 400* and 600* keep a 40/60 split at any window size.
        /// </summary>
        private GridLength _detailColumnWidth;
        private GridLength _menuColumnWidth;

        /// <summary>
        /// Set by the open/close handlers: 1 whenever details are closed; 2 when details open
        /// beside the master, or the master reopens beside them; 3 when details are open and the
        /// master is hidden. Being static, it is shared by every instance.
        /// </summary>
        public static int windowStatus = 1; //1 :: master open; 2 :: details open; 3 :: free resizable both

        public ChatMain(IEventAggregator eventAggregator)
        {
            _detailColumnWidth = new GridLength(1, GridUnitType.Star);
            _menuColumnWidth = new GridLength(1, GridUnitType.Star);
            InitializeComponent();
            masterOpen = Global.masterOpen;
            vm = (ChatMainViewModel) DataContext;

            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            // Stored widths replace the 1* defaults set above. When nothing is stored, each gets
            // 1, giving an even split.
            _menuColumnWidth = new GridLength(_configurationService.Get(Configuration.ConfFolder.GUI, Configuration.ConfEntry.masterColumnWidth, 1), GridUnitType.Star);
            _detailColumnWidth = new GridLength(_configurationService.Get(Configuration.ConfFolder.GUI, Configuration.ConfEntry.detailColumnWidth, 1), GridUnitType.Star);

            _eventAggregator = eventAggregator;
            _eventAggregator?.GetEvent<ChatDetailsOpenCloseEvent>().Subscribe(OpenCloseMenu, ThreadOption.UIThread);
            _eventAggregator?.GetEvent<MasterOpenCloseEvent>().Subscribe(OpenCloseMaster, ThreadOption.UIThread);
        }

        /// <summary>
        /// Type 1 opens and type 2 closes; a request for the state already held is ignored. Only
        /// with details open is anything animated. Closing without details keeps the master's full
        /// header, since it fills the layout alone.
        /// </summary>
        private void OpenCloseMaster(int type)
        {
            if (type == 1 && !masterOpen)
            {
                masterOpen = true;
                if (detailsOpen)
                {
                    StartShowMasterAnimation();
                    ShowHideMenu("sbShowHeader");
                    windowStatus = 2;
                }
                else
                {
                    windowStatus = 1;
                }
            }
            else if (type == 2 && masterOpen)
            {
                masterOpen = false;
                if (detailsOpen)
                {
                    StartHideMasterAnimation();
                    windowStatus = 3;
                }
                else
                {
                    windowStatus = 1;
                    ExpandCollapseMasterVisibility(false);
                }
            }
        }

        private void StartShowMasterAnimation()
        {
            _lastMasterAnimation = 1;

            // Lifts the 62 px cap set while hidden, so the storyboard can widen the master.
            GridMenuColumn.MaxWidth = Double.PositiveInfinity; // Remove max width

            ShowHideMenu("sbShowMaster");
        }

        private void StartHideMasterAnimation()
        {
            _lastMasterAnimation = 2;

            // The master may shrink no lower than 62, and the detail cap is lifted so the detail
            // can take the freed space.
            GridMenuColumn.MinWidth = _hiddenMasterColumnWidth;
            Detail.MaxWidth = Double.PositiveInfinity; // Remove max width

            ShowHideMenu("sbHideMaster");
        }

        private void StartShowDetailAnimation()
        {
            // Target width for the opening detail, from the saved weights. A 1000 px grid with
            // 600* detail and 400* master gives 600; a 500 px grid at 1:1 gives 250, which is
            // raised to the 330 minimum.
            var proportionalWidth = ChatGrid.ActualWidth *
                                    (_detailColumnWidth.Value / (_detailColumnWidth.Value + _menuColumnWidth.Value));

            vm.DetailColumnActualWidth = proportionalWidth > _minColumnWidth ? proportionalWidth : _minColumnWidth;

            ShowHideMenu("sbShowDetail");
        }

        private void StartShowDetailAndHideMasterAnimation()
        {
            // With the master closed, the detail opens at 1* and the master is animated down to
            // its hidden strip instead.
            Detail.Width = new GridLength(1, GridUnitType.Star);

            StartHideMasterAnimation();
        }

        private void StartHideDetailAnimation()
        {
            // Limits are lifted so the detail can shrink to 0 and the master can grow into its
            // space. The list stays disabled until HideDetail_Completed turns it back on.
            Detail.MinWidth = 0;
            GridMenuColumn.MaxWidth = Double.PositiveInfinity; // Remove max width
            vm.DetailColumnActualWidth = Detail.ActualWidth;
            ListBox.IsEnabled = false;

            ShowHideMenu("sbHideDetail");
        }

        private void ShowMaster_Completed(object sender, EventArgs e)
        {
            // Ignored when a hide was started after this show, so a stale completion cannot undo
            // the newer layout; HideMaster_Completed does the same for the reverse case.
            if (_lastMasterAnimation == 2) return;

            ExpandCollapseMasterVisibility(false);

            GridMenuColumn.MinWidth = _minColumnWidth;
            Detail.MinWidth = _minColumnWidth;

            //set the max width, because we removed this earlier in storyboard
            Detail.MaxWidth = ((ChatMain) ((Grid) GridMenuColumn.Parent).Parent).ActualWidth -
                              GridMenuColumn.MinWidth - 5;
            // With details open, the saved widths are restored and the splitter is allowed;
            // otherwise the splitter stays off.
            if (detailsOpen)
            {
                SetColumnsWidth();
                Splitter.IsEnabled = true;
            }
            else
            {
                Splitter.IsEnabled = false;
            }

            // Cleared so that later completions are not filtered out.
            _lastMasterAnimation = 0;
        }

        private void HideMaster_Completed(object sender, EventArgs e)
        {
            if (_lastMasterAnimation == 1) return;

            // The master shows only its expand button and is capped at 62, and the detail takes
            // its saved weight. The splitter is off while the master is hidden.
            ExpandCollapseMasterVisibility(true);

            GridMenuColumn.MaxWidth = _hiddenMasterColumnWidth;
            Detail.Width = _detailColumnWidth;
            Splitter.IsEnabled = false;

            _lastMasterAnimation = 0;
        }

        private void ShowDetail_Completed(object sender, EventArgs e)
        {
            ExpandCollapseMasterVisibility(false);

            // The saved weight replaces whatever width the storyboard left. Both weights are
            // applied, and the splitter enabled, only when the master is also open.
            Detail.Width = _detailColumnWidth;
            Detail.MinWidth = _minColumnWidth;

            if (masterOpen)
            {
                SetColumnsWidth();
                Splitter.IsEnabled = true;
            }
            else
            {
                Splitter.IsEnabled = false;
            }
        }

        private void HideDetail_Completed(object sender, EventArgs e)
        {
            ExpandCollapseMasterVisibility(false);

            // Collapses the detail to 0*. The storyboard is removed so that values it still holds
            // stop overriding the local widths set here.
            Detail.Width = new GridLength(0, GridUnitType.Star);
            (Resources["sbHideDetail"] as Storyboard).Remove(); // Remove storyboard animation
            ListBox.IsEnabled = true;

            // The master returns to its 330 minimum now that it stands alone.
            GridMenuColumn.MinWidth = _minColumnWidth;

            Splitter.IsEnabled = false;
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the detail from squeezing the master below its current minimum. A 1200 px
            // control with a 330 px master minimum caps the detail at 865, or at 1133 while the
            // master is hidden at 62.
            Detail.MaxWidth =
                ((ChatMain) ((Grid) GridMenuColumn.Parent).Parent).ActualWidth - GridMenuColumn.MinWidth -
                5; //dunno why exactly I needed the 5 px, but without tem, the detail is supersized
        }

        private void SaveColumnsWidth()
        {
            // Pixel widths become star weights and are stored as integers, so fractions are
            // dropped.
            _detailColumnWidth = new GridLength(Detail.ActualWidth, GridUnitType.Star);
            _menuColumnWidth = new GridLength(GridMenuColumn.ActualWidth, GridUnitType.Star);
            _configurationService.Set(Configuration.ConfFolder.GUI, Configuration.ConfEntry.masterColumnWidth, (int)_menuColumnWidth.Value);
            _configurationService.Set(Configuration.ConfFolder.GUI, Configuration.ConfEntry.detailColumnWidth, (int)_detailColumnWidth.Value);
        }

        private void SetColumnsWidth()
        {
            Detail.Width = _detailColumnWidth;
            GridMenuColumn.Width = _menuColumnWidth;
        }

        #endregion

        /// <summary>
        /// Opens or closes the details: type 1 opens, type 2 closes, and repeats are ignored.
        /// Opening with the master closed hides the master to its strip and sets status 3;
        /// otherwise the status is 2.
        /// </summary>
        private void OpenCloseMenu(int type)
        {
            if (type == 1 && !detailsOpen)
            {
                detailsOpen = true;
                if (!masterOpen)
                {
                    StartShowDetailAndHideMasterAnimation();
                    windowStatus = 3;
                }
                else
                {
                    StartShowDetailAnimation();
                    windowStatus = 2;
                }
            }
            else if (type == 2 && detailsOpen)
            {
                detailsOpen = false;

                StartHideDetailAnimation();

                // While details are open, a status other than 2 means the master was hidden, so
                // its header storyboard starts as the detail closes.
                if (windowStatus != 2)
                {
                    ShowHideMenu("sbShowHeader");
                }

                if (!masterOpen && windowStatus == 2)
                {
                    StartShowMasterAnimation();
                }

                windowStatus = 1;
            }
        }

        /// <summary>
        /// True shows only the expand button. False shows the search bar, and the name label too
        /// unless the search box is open, which then keeps its place.
        /// </summary>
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
                if (!(SearchTermTextBox.Visibility == Visibility.Visible))
                {
                    NameLabel.Visibility = Visibility.Visible;
                }
                
            }
        }

        private void ShowHideMenu(string storyboard)
        {
            (Resources[storyboard] as Storyboard).Begin();
        }

        /// <summary>
        /// The expand button on the hidden master closes the details, which brings the master back
        /// through the hide-detail path.
        /// </summary>
        private void Expand_Click(object sender, RoutedEventArgs e)
        {
            OpenCloseMenu(2);
        }

        private void CloseSearchBox()
        {
            SearchTermTextBox.Visibility = Visibility.Collapsed;
            SearchButton.Visibility = Visibility.Visible;
            NameLabel.Visibility = Visibility.Visible;
            DeleteSearchQueryBt.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the search: the box and its delete button replace the search button and name
        /// label. Focus is cleared first and then given to the box.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            SearchButton.Visibility = Visibility.Collapsed;
            SearchTermTextBox.Visibility = Visibility.Visible;
            NameLabel.Visibility = Visibility.Collapsed;
            DeleteSearchQueryBt.Visibility = Visibility.Visible;

            System.Windows.Input.Keyboard.ClearFocus();
            SearchTermTextBox.Focus();
        }

        private void DeleteSearchQueryBt_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The first click clears the query; a click on an already empty box closes the search.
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
            vm?.ScreenLoadedCommand.Execute();
        }

        // The view model's commands and scroll handler, for the events the layout raises.
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            vm?.ScreenUnloadedCommand.Execute();
        }

        private void ListBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Passes the new size on as the command's parameter.
            vm?.SizeChangedCommand.Execute(e.NewSize);
        }

        private void ListBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only the list's own scrolling; the rows' text boxes raise this event too.
            if ((e.OriginalSource as ScrollViewer)?.TemplatedParent == ListBox)
            {
                vm?.ListBoxScrollChanged(sender, e);
            }
        }

        private void GridSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Widths are saved only when a splitter drag ends, so the stored weights match the
            // user's last resize.
            SaveColumnsWidth();
        }
    }
}
