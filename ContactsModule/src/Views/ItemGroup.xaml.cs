/*
 * A header row for one contact group; its Value is the group index as a string. Index -1 shows the
 * favourites label, 0 or an unparsable value the default label, and any other index the name of
 * the group found through the contact service. For found groups it subscribes to the master and
 * details events, so the label is cut short when the details panel takes the space. The context
 * menu offers edit and delete only for indexes of 1 or more.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

using BogheCore.Model;
using BogheCore.Services;

using BogheControls;

using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Services.Impl;
using Prism.Events;

namespace ContactsModule.Views
{
    public partial class ItemGroup : BaseItem<String>
    {
        private Group group;
        private IEventAggregator _eventAggregator;
        private readonly IContactService _contactService;
        private log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ItemGroup));
        /// <summary>
        /// Example: "Marketing" becomes "Marke..."; a shorter name such as "HR" still gets the
        /// suffix, giving "HR...".
        /// </summary>
        int MasterClosedMaxCharLen = 5;

        public ItemGroup()
        {
            InitializeComponent();
            _eventAggregator = Global._eventAggregator;
            _contactService = Win32ServiceManager.SharedManager.ContactService;
            ValueLoaded += ItemGroup_ValueLoaded;
        }

        /// <summary>
        /// true truncates and false shows the full name; with no group looked up it does nothing.
        /// </summary>
        private void MakeLabelShorter(bool open)
        {
            if (group == null) return;
            String text = group.DisplayName;
            if (open)
                labelDisplayName.Content = text.Substring(0, text.Length < MasterClosedMaxCharLen ? text.Length : MasterClosedMaxCharLen) + "...";
            else
                labelDisplayName.Content = text;
        }

        private void OpenCloseMaster(int type)
        {
            switch (type)
            {
                // ContactsMain.detailsOpen is read here, so this relies on ContactsMain's handler
                // for the same event having already updated it.
                case 1: MakeLabelShorter(false); break; //Master Opened
                case 2:
                    if (ContactsMain.detailsOpen) MakeLabelShorter(true);
                    else MakeLabelShorter(false);
                    break; //Master Closed
            }
        }

        private void OpenCloseMenu(int type)
        {
            switch (type)
            {
                // The label is short only while details are open with the master closed.
                case 1: if (!ContactsMain.masterOpen) MakeLabelShorter(true); else MakeLabelShorter(false); break;
                case 2: MakeLabelShorter(false); break;
            }
        }

        private void ChangeGroupDesign(bool openMaster)
        {
        }

        private void ItemGroup_ValueLoaded(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Value))
                return;

            int index = 0;

            try
            {
                // A parse failure leaves index at 0, so the row shows the default group label.
                index = Int32.Parse(Value);
            }
            catch
            {

            }

            if (index == -1)
            {
                labelDisplayName.Content = Infrastructure.embedded.Strings.FavouriteGroup;
            }
            else if (index == 0)
            {
                labelDisplayName.Content = Infrastructure.embedded.Strings.DefaultGroup;
            }
            else
            {
                group = _contactService.GroupFindByIndex(index);                
                // An index with no group returns before the subscriptions, so that row never
                // reacts to layout events.
                if (group == null) {
                    return;
                }

                labelDisplayName.Content = group.DisplayName;
            }

            updateContextMenu(index);

            _eventAggregator?.GetEvent<Infrastructure.Events.MasterOpenCloseEvent>().Subscribe(OpenCloseMaster, ThreadOption.UIThread);
            _eventAggregator?.GetEvent<Infrastructure.Events.ContactsDetailsOpenCloseEvent>().Subscribe(OpenCloseMenu, ThreadOption.UIThread);
        }

        private void updateContextMenu(int index)
        {
            // Favourites (-1) and the default group (0) get no context menu.
            if(index < 1) {
                ctxMenu.Visibility = System.Windows.Visibility.Collapsed;
                return;
            } 
        }

        private void ctxMenu_EditGroup_Click(object sender, RoutedEventArgs e)
        {
            // Uses the group stored by ItemGroup_ValueLoaded; for favourites and default rows that
            // field is never set.
            new GroupManagementPopup(group.Name);
        }

        private void ctxMenu_DeleteGroup_Click(object sender, RoutedEventArgs e)
        {
            _contactService.GroupDelete(group);
        }
    }
}
