/*
 * Animates a two-pane contacts layout, with a master list and a details panel, in response to two
 * aggregator events. Each event carries an int payload where 1 means open, 2 means close, and any
 * other value does nothing. Two flags remember which pane is open, and windowStatus records the
 * layout last reached, which decides whether closing the details brings the master back. Each
 * change plays a storyboard looked up by key in the control's resources.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Infrastructure.Events;
using Prism.Events;

namespace ContactsModule.Views
{
    /// <summary>
    /// Interaction logic for ContactsDual.xaml
    /// </summary>
    public partial class ContactsDual : UserControl
    {
        private IEventAggregator _eventAggregator;
        private bool masterOpen;
        private bool detailsOpen;
        public ContactsDual(IEventAggregator eventAggregator)
        {
            InitializeComponent();
            _eventAggregator = eventAggregator;

            // UIThread delivery is needed because the handlers start storyboards on this control.
            // With a null aggregator, no handler is subscribed.
            _eventAggregator?.GetEvent<ContactsDetailsOpenCloseEvent>().Subscribe(OpenCloseMenu, ThreadOption.UIThread);
            _eventAggregator?.GetEvent<MasterOpenCloseEvent>().Subscribe(OpenCloseMaster, ThreadOption.UIThread);
        }

        /// <summary>
        /// 1 means details closed, 2 means details open with master hidden, and 3 means both panes
        /// open.
        /// </summary>
        int windowStatus = 1;

        private void OpenCloseMaster(int type)
        {
            switch (type)
            {
                case 1:
                    if (!masterOpen)
                    {
                        masterOpen = true;
                        // With the details closed, no animation plays and only the flag and status
                        // change.
                        if (detailsOpen)
                        {
                            ShowHideMenu("sbShowMaster");
                            windowStatus=3;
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
                            ShowHideMenu("sbHideMaster");
                            windowStatus=2;
                        }
                        else
                        {
                            windowStatus = 1;
                        }
                    }
                    break;
            }
        }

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
                            windowStatus=2;
                        }
                        else
                        {
                            ShowHideMenu("sbShowMaster");
                            windowStatus = 3;
                        }
                    }
                    break;
                case 2:
                    if (detailsOpen)
                    {
                        detailsOpen = false;
                        ShowHideMenu("sbHideDetail");
                        // Example: opening the details while the master was closed played
                        // sbHideMaster and set status 2, so closing the details now plays
                        // sbShowMaster to restore it, while masterOpen stays false.
                        if (!masterOpen&&windowStatus==2)
                        {
                            ShowHideMenu("sbShowMaster");
                        }
                        windowStatus = 1;
                    }
                    break;
            }
        }

        /// <summary>
        /// The key must name a Storyboard in Resources; otherwise the as cast yields null and Begin
        /// throws.
        /// </summary>
        private void ShowHideMenu(string storyboard)
        {
            (Resources[storyboard] as Storyboard).Begin();
        }
    }
}
