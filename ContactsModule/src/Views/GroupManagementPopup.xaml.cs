using System;
using System.Windows;
using System.Windows.Input;
using BogheCore.Model;
using BogheCore.Services;
using Infrastructure.embedded;
using Infrastructure.Services.Impl;
using log4net;

namespace ContactsModule.Views
{
    /// <summary>
    /// Interaction logic for GroupManagementPopup.xaml
    /// </summary>
    public partial class GroupManagementPopup
    {
        /// <summary>
        /// Errors during group edits are logged and the dialog still closes.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(GroupManagementPopup));

        // Load the service that manages contacts.
        private readonly IContactService _contactService;

        // The group being edited (null if none)
        private Group _editGroup;

        /// <summary>
        /// Pass the name of the group to rename. A null or empty name means no group is being
        /// edited.
        /// </summary>
        public GroupManagementPopup(string editGroup)
        {
            InitializeComponent();
            _contactService = Win32ServiceManager.SharedManager.ContactService;
            _editGroup = _contactService.GroupFind(editGroup);
            if (!string.IsNullOrEmpty(editGroup))
            {
                // If a non-empty name matches no group, GroupFind's result is used directly here.
                TextBoxGroupName.Text = _editGroup.DisplayName;
            }
            TextBoxGroupName.Focus();

            //Set the main window as owner
            Owner = System.Windows.Application.Current.MainWindow;

            //Bring this window to top of user's attention
            Topmost = true;
            Activate();
            // ShowDialog blocks until the dialog closes, so InitializeGroups below runs only
            // after the user is done.
            ShowDialog();

            // Initialize groups if there is no group yet.
            InitializeGroups();
        }

        private void InitializeGroups()
        {
            // This keeps at least one group available, with the default group's name used as both
            // of its constructor arguments.
            if (_contactService.Groups.Count == 0)
            {
                //Default group
                var group = new Group(Strings.DefaultGroup,Strings.DefaultGroup);
                _contactService.GroupAdd(group);
            }
        }

        private void groupName_KeyDown(object sender, KeyEventArgs e)
        {
            // Handle Enter key
            if (e.Key == Key.Return && !string.IsNullOrEmpty(TextBoxGroupName.Text))
            {
                // Enter takes the same path as OK but only when the text is non-empty. The OK
                // button itself accepts an empty name.
                OK_Click(null, null);
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            var groupName = TextBoxGroupName.Text;

            try
            {
                // Step 1. Clean out existing groups that have no displayName
                for (var i = _contactService.Groups.Count - 1; i >= 0; i--)
                {
                    // The loop runs backwards so that deleting an entry does not shift the indexes
                    // still to be visited.
                    var existingGroup = _contactService.Groups[i];
                    if (string.IsNullOrEmpty(existingGroup.DisplayName))
                    {
                        _contactService.GroupDelete(existingGroup);
                    }
                }

                // Step 2. Ignore if the name is one of the existing groups.
                foreach (var group in _contactService.Groups)
                {
                    // The match is exact and case-sensitive, and renaming a group to its current
                    // name also lands here.
                    if (group.DisplayName.Equals(groupName))
                    {
                        // Ignore silently just close dialog.
                        Close();
                        // Return here so Close is not called a second time at the end.
                        return;
                    }
                }

                // Step 3. Modify the edited group, or add one when none is edited; an empty name
                // changes nothing, as step 1 would delete the group it names.
                if (_editGroup != null && !string.IsNullOrEmpty(groupName))
                {
                    //Edit group
                    _editGroup.DisplayName = groupName;
                    _contactService.GroupUpdate(_editGroup);
                }
                else if (!string.IsNullOrEmpty(groupName))
                {
                    _contactService.GroupAdd(new Group(groupName, groupName));
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error while adding new group or modifying existing one:", ex);
            }

            // The dialog closes even after an error, and the failure is only logged.
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Popup_Closed(object sender, EventArgs e) { }

    }
}
