/*
 * Shows one ongoing call as a list row. On load it takes the name from the call's history event,
 * falling back to the remote party, and shows a hold marker for local hold. When no stored contact
 * matches the remote number, it starts a thread that looks the number up in LDAP to get an avatar.
 * Clicking the row selects this session and opens the call window.
 */
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Sip;
using BogheCore.Utils;
using BogheControls;
using BogheControls.Utils;
using BogheControls.Windows_Phone.Log;
using Infrastructure;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Structures;
using Prism.Events;
using Prism.Regions;
using System;
using System.Threading;
using System.Windows.Input;

namespace CallModule.Views
{
    public partial class ItemOngoingCall : BaseItem<MyAVSession>
    {
        private MyAVSession item;
        private IEventAggregator _eventAggregator;

        public ItemOngoingCall()
        {
            InitializeComponent();
            ValueLoaded += ItemOngoingCall_ValueLoaded;
        }

        private void ItemOngoingCall_ValueLoaded(object sender, EventArgs e)
        {
            item = Value;
            // A null value leaves the row unfilled.
            if (item == null)
            {
                return;
            }
            if (item.AvHistoryEvent != null && !String.IsNullOrEmpty(item.AvHistoryEvent.DisplayName))
            {
                LabelDisplayName.Content = item.AvHistoryEvent.DisplayName;
            }
            else
            {
                LabelDisplayName.Content = item.RemotePartyDisplayName;
            }
            // Only a local hold shows the marker.
            if (item.IsLocalHold)
            {
                HoldGrid.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                HoldGrid.Visibility = System.Windows.Visibility.Collapsed;
            }

            // When using LDAP lookup for unknown numbers
            string uriNumber = UriUtils.GetNumberFromUri(item.RemotePartyUri);
            // The lookup key is the number part of the remote URI.
            Contact contact = UriUtils.ServiceManager.ContactService.ContactFind(uriNumber);
            if (contact == null)
            {
                // LDAP query takes too much time at call establishes time
                new Thread(new ThreadStart(() =>
                {
                    // Only the avatar is taken from the LDAP result; the name label keeps the
                    // value set above.
                    var ldapClient = new Infrastructure.Support.LdapConnect();
                    if (ldapClient.IsConnected())
                    {
                        contact = ldapClient.GetContact(uriNumber);
                    }

                    if (contact != null)
                    {
                        MyImageConverter.FromLdapBase64(contact.Avatar, ImageAvatar);
                    }
                })).Start();
            }
        }

        private void gridMouse_Click(object sender, MouseButtonEventArgs e)
		{
            // The session is selected before navigating so that the refreshed call window shows
            // this call.
            MyAVSessionManager.selectSession(item);

            Global._regionManager.RequestNavigate("CallContent", "CallWindow");
            Global._eventAggregator.GetEvent<RefreshCallWindow>().Publish();
            Global._eventAggregator.GetEvent<CallDetailsOpenCloseEvent>().Publish(1);
		}
    }
}
