/*
 * Shows one history message thread as a list row. When the base ValueLoaded event fires, it copies
 * Value into _event and fills in the avatar, name, date and time, a preview of the first event,
 * the presence dot and the favourite star. It then marks the thread seen, saves it through the
 * history service, and hides context-menu entries that the account or a group thread cannot use.
 * Clicking the star toggles favourite state through the contact service and publishes
 * ChangeContactIsFavouriteEvent. The floatButtonClicked flag, shared with gridMouse_Click, stops
 * that same click from also opening the chat. Helper methods turn participant URIs, optionally
 * resolved through LDAP, into the display name, and update the label through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using BogheControls.Utils;
using BogheCore;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Utils;
using Infrastructure.Events;
using Infrastructure.Events.Model;
using Infrastructure.Global;
using Infrastructure.Popups;
using Infrastructure.Services;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using log4net;
using Prism.Commands;
using Prism.Events;
using UriUtils = BogheCore.Utils.UriUtils;
using Window = System.Windows.Window;
using embedded = Infrastructure.embedded;

namespace ChatModule.Views
{
	/// <summary>
	/// Interaction logic for ItemHistoryMessageThread.xaml
	/// </summary>
	public partial class ItemHistoryMessageThread
	{
		/// <summary>
		/// Logger that GetLdapName uses to record exceptions raised while it replaces participant
		/// names.
		/// </summary>
		private static readonly ILog Log = LogManager.GetLogger(typeof(ItemHistoryMessageThread));
		
		private readonly IHistoryService _historyService;
		/// <summary>
		/// Thread being shown, taken from Value on each ValueLoaded; almost every handler below
		/// reads it.
		/// </summary>
		private HistoryMessageThread _event;
		/// <summary>
		/// Participant names built from ThreadUris by ResolveAllParticipantNames; GetLdapName may
		/// overwrite entries in place at the same index.
		/// </summary>
		private List<string> _participantNames;
		private readonly List<IAccount> _accountServiceCollection;
		private readonly IContactService _contactService;
		/// <summary>
		/// Starts as the thread's CorporateContact and is replaced by the favourite toggle or an
		/// LDAP lookup; null means no contact is known, and every use checks for that.
		/// </summary>
		private Contact _contact;
        /// <summary>
        /// Set by the star's MouseUp handler so that the next gridMouse_Click only clears it
        /// instead of opening the chat.
        /// </summary>
        private bool floatButtonClicked = false;
		private readonly IPresenceStorageService _presenceStorageService;


		public ItemHistoryMessageThread()
		{
			InitializeComponent();
			_historyService = Win32ServiceManager.SharedManager.HistoryService;
			_accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
			_contactService = Win32ServiceManager.SharedManager.ContactService;
			_presenceStorageService = Win32ServiceManager.SharedManager.PresenceStorageService;
			// The row is filled only when a value arrives through ValueLoaded, not at
			// construction, so the services above must already be available.
			base.ValueLoaded += ItemHistoryMessageThread_ValueLoaded;
		}

		private void ItemHistoryMessageThread_ValueLoaded(object sender, EventArgs e)
		{
			_event = Value;

            _contact = _event.CorporateContact;

            // Avatar precedence is the contact's avatar, then the thread's own avatar; if neither
            // is set, the image keeps its current source.
            if (_contact != null && !string.IsNullOrEmpty(_contact.Avatar))
            {
                MyImageConverter.FromLdapBase64(_contact.Avatar, ImageAvatar);
            }
            else if (_event != null && !string.IsNullOrEmpty(_event.Avatar))
			{
				MyImageConverter.FromLdapBase64(_event.Avatar, ImageAvatar);
			}

            // DisplayName
            if (_event != null && !string.IsNullOrEmpty(_event.DisplayName))
			{
				LabelDisplayName.Content = _event.DisplayName;
			}
			else if (_event != null && !string.IsNullOrEmpty(_event.Number))
			{
				LabelDisplayName.Content = _event.Number;
			}
			// Must run after _contact has been assigned above, because the star depends on the
			// contact's IsFavourite.
			SetFavouriteStar();
			SetPresenceStuff();
			LabelDate.Content = Global.GetFriendlyDateString(_event.Date, true, false);
			LabelTime.Content = Global.GetFriendlyDateString(_event.Date, false, true);

			// content
			LabelMessage.Document.Blocks.Clear();
			Paragraph paragraph = new Paragraph();
			// Only the first entry of AllEvents is previewed; when the list is empty, the
			// paragraph stays blank and Seen is not changed.
			if (_event.AllEvents.Count > 0)
			{
				HistoryEvent historyEvent = _event.AllEvents[0];
				try
				{
					// Any exception in this block, including the cast failing because the first
					// event is not a short message, falls through to the file-transfer text in the
					// catch.
					HistoryShortMessageEvent historyShortMessageEvent = (HistoryShortMessageEvent)historyEvent;
					// Long content is cut to its first 50 characters plus "...": an 80-character
					// message shows 53 characters, while a message of exactly 50 is shown whole.
					if (historyShortMessageEvent.Content.Length > 50)
					{
						paragraph = EmoticonRender.GetRichTextBoxFromString(historyShortMessageEvent.Content.Substring(0, Math.Min(historyShortMessageEvent.Content.Length, 50)) + "...");
					}
					else
					{
						paragraph = EmoticonRender.GetRichTextBoxFromString(historyShortMessageEvent.Content);
                    }
                }
				catch
				{
					paragraph.Inlines.Add(new Run(embedded.Strings.FileTransfer));
				}

				// Bold is applied only on the first render of an unseen missed event, because Seen
				// is set to true right after this check and then saved.
				if (!_event.Seen && historyEvent.Status == HistoryEvent.StatusType.Missed)
				{
					LabelMessage.FontWeight = FontWeights.Bold;
                }

				_event.Seen = true;
            }
			paragraph.LineHeight = 25;
			LabelMessage.Document.Blocks.Add(paragraph);

            // Saving runs on every load, so the Seen flag set above is persisted; it also runs
            // when there was no event to mark.
            _historyService.UpdateEvent(_event);

            // NaN lets the row size itself to its container instead of keeping a fixed width.
            Width = double.NaN;

			// Group threads lose every item that targets a single remote party, and their headers
			// keep the default text.
			if (_event.IsGroup)
			{
				CtxMenuMakeVoiceCall.Visibility = Visibility.Collapsed;
                CtxMenuMakeVideoCall.Visibility = Visibility.Collapsed;
                CtxMenuMakeRemoteCall.Visibility = Visibility.Collapsed;
                CtxMenuAddToContacts.Visibility = Visibility.Collapsed;
                CtxMenuSendInstantMessage.Visibility = Visibility.Collapsed;
                CtxMenuSendSms.Visibility = Visibility.Collapsed;
            }
			else
			{
				// ThreadNumbers is URL-decoded before it goes into each header; for example
				// "%2B123" becomes "+123".
				string remoteParty = System.Web.HttpUtility.UrlDecode(_event.ThreadNumbers);

			    CtxMenuMakeVoiceCall.Header = embedded.Strings.MakeVoiceCall + " " + remoteParty;
			    CtxMenuMakeVideoCall.Header = embedded.Strings.MakeVideoCall + " " + remoteParty;
			    CtxMenuMakeRemoteCall.Header = embedded.Strings.MakeRemoteCall + " " + remoteParty;
			    CtxMenuSendInstantMessage.Header = embedded.Strings.SendInstantMessage + " " + remoteParty;
			    CtxMenuSendSms.Header = embedded.Strings.SendSMS + " " + remoteParty;
            }

			// Right click menu
			if (!_accountServiceCollection[Global.SipAccountNumber].SmsEnabled)
			{
                CtxMenuSendSms.Visibility = Visibility.Collapsed;
            }

			// Instant messaging is hidden when presence is off or when the known contact is
			// Offline or Unaccessible; a null contact does not hide it.
			if (!_accountServiceCollection[Global.SipAccountNumber].PresenceEnabled ||
			    (_contact != null && (_contact.PresenceStatus == PresenceStatus.Offline ||
			                          _contact.PresenceStatus == PresenceStatus.Unaccessible)))
			{
			    CtxMenuSendInstantMessage.Visibility = Visibility.Collapsed;
            }

			if (!_accountServiceCollection[Global.SipAccountNumber].VideoEnabled)
			{
			    CtxMenuMakeVideoCall.Visibility = Visibility.Collapsed;
            }
		}

        /// <summary>
        /// Presence is looked up by the thread's Number. A missing tuple is treated as
        /// Unaccessible, and GetPresenceIcon then collapses the ellipse that was just made visible.
        /// </summary>
        private void SetPresenceStuff()
		{
			if (_accountServiceCollection[Global.SipAccountNumber].PresenceEnabled)
			{
				PresenceEllipse.Visibility = Visibility.Visible;
				PresenceTuple tuple = _presenceStorageService.GetPresenceTuple(_event.Number);
                if (tuple != null)
                {
                    GetPresenceIcon(tuple.Status);
                    PresenceEllipse.ToolTip = GetPresenceString(tuple.Status);
                }
                else
                {
                    GetPresenceIcon(PresenceStatus.Unaccessible);
                    PresenceEllipse.ToolTip = GetPresenceString(PresenceStatus.Unaccessible);
                }
			}
			else
			{
				PresenceEllipse.Visibility = Visibility.Collapsed;				
			}
		}

		/// <summary>
		/// Sets visibility and fill directly and returns nothing; Unaccessible hides the dot, and
		/// any other status gets the brush from Global.GetPresenceBrush.
		/// </summary>
		private void GetPresenceIcon(PresenceStatus status)
		{
			if (status == PresenceStatus.Unaccessible)
			{
				PresenceEllipse.Visibility = Visibility.Collapsed;
			}
			else
			{
				PresenceEllipse.Visibility = Visibility.Visible;
				PresenceEllipse.Fill = Global.GetPresenceBrush(status);
			}
		}

        public void SetFavouriteStar()
        {
            if (_contact != null && _contact.IsFavourite == true)
            {
                FavouriteStar.Visibility = Visibility.Visible;
                FavouriteStar.Text = "\uF005";
                FavouriteContact.ToolTip = embedded.Strings.CorporateRemoveFromFavourites;
                FavouriteContact.Opacity = 0.5;
            }
        }

        /// <summary>
        /// The star's current text decides the direction. Removing deletes corporate contacts but
        /// updates local ones. Adding looks up a local contact by number when _contact is
        /// non-corporate, and otherwise goes through LDAP, subject to the favourites limit.
        /// </summary>
        private void FavouriteContact_MouseUp(object sender, MouseButtonEventArgs e)
        {
            floatButtonClicked = true;
            if (FavouriteStar.Text == "\uF005")
            {
                FavouriteStar.Text = "\uF006";
                FavouriteContact.ToolTip = embedded.Strings.CorporateAddToFavourites;
                FavouriteContact.Opacity = 1;
                if (_contact != null)
                {
                    if (_contact.IsCorporate)
                    {
                        _contact.IsFavourite = false;
                        _contactService.ContactDelete(_contact);
                    }
                    else
                    {
                        _contact.IsFavourite = false;
                        // Restoring GroupSortingIndex from GroupIndex reverses the -1 assigned
                        // when the contact was made a favourite.
                        _contact.GroupSortingIndex = _contact.GroupIndex;
                        _contactService.ContactUpdate(_contact);
                    }
                    
                    Global._eventAggregator.GetEvent<ChangeContactIsFavouriteEvent>().Publish(_contact);
                }
            }
            else
            {
                if (_contact != null && !_contact.IsCorporate)
                {
                    // The contact is found by the thread's Number. If none is found, nothing
                    // changes and the star keeps showing the non-favourite text set earlier.
                    Contact localContact = UriUtils.ServiceManager.ContactService.ContactFind(_event.Number);
                    if (localContact != null) 
                    {
                        localContact.IsFavourite = true;
                        localContact.GroupSortingIndex = -1;
                        _contactService.ContactUpdate(localContact);
                        Global._eventAggregator.GetEvent<ChangeContactIsFavouriteEvent>().Publish(localContact);
                        _contact = localContact;
                        SetFavouriteStar();
                    }
                }
                else
                {
                    // A limit of -1 disables the check. Otherwise, the count of CorporateContacts
                    // is compared: with a limit of 20 and 20 corporate contacts, the notice is
                    // shown and nothing is added.
                    if (Constants.FavoritesLimit != -1 && _contactService.CorporateContacts.Count >= Constants.FavoritesLimit)
                    {
                        MyMessageBox.Show(embedded.Strings.AddToContacts, string.Format(embedded.Strings.FavoritesLimitationNotice, Constants.FavoritesLimit), MessageBoxButton.OK);
                    }
                    else
                    {
                        FavouriteLdapContact();
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the contact by Number and builds four SIP URIs in the form "sip:" + phone + "@"
        /// + RegistrarHost, so Work1Phone 1001 gives sip:1001@ followed by the host. The contact is
        /// then stored as a corporate favourite. The connection is closed whether or not it was
        /// connected.
        /// </summary>
        private void FavouriteLdapContact()
        {
            LdapConnect ldapConnect = new LdapConnect();
            if (ldapConnect.IsConnected())
            {
                _contact = ldapConnect.GetContact(_event.Number);
                if (_contact != null)
                {
                    FavouriteStar.Text = "\uF005";
                    FavouriteContact.ToolTip = embedded.Strings.CorporateRemoveFromFavourites;
                    FavouriteContact.Opacity = 0.5;
                    _contact.UriStringWork = @"sip:" + _contact.Work1Phone + "@" + Constants.RegistrarHost;
                    _contact.UriStringWorkShort = @"sip:" + _contact.Work1PhoneShort + "@" + Constants.RegistrarHost;
                    _contact.UriStringMobile = @"sip:" + _contact.MobilePhone + "@" + Constants.RegistrarHost;
                    _contact.UriStringMobileShort = @"sip:" + _contact.MobilePhoneShort + "@" + Constants.RegistrarHost;
                    _contact.IsFavourite = true;
                    _contact.IsCorporate = true;

                    _contactService.ContactAdd(_contact);
                    Global._eventAggregator.GetEvent<ChangeContactIsFavouriteEvent>().Publish(_contact);
                }
            }
            ldapConnect.CloseConnection();
        }

		/// <summary>
		/// Away and MediaAway share one label; any status not listed, including Unaccessible, gives
		/// Unavailable.
		/// </summary>
		private static string GetPresenceString(PresenceStatus status)
		{
			switch (status)
			{
				case PresenceStatus.Available:
					return embedded.Strings.Available;
				case PresenceStatus.Away:
				case PresenceStatus.MediaAway:
					return embedded.Strings.Away;
				case PresenceStatus.Busy:
					return embedded.Strings.Busy;
				case PresenceStatus.OnThePhone:
					return embedded.Strings.OnThePhone;
				case PresenceStatus.DoNotDisturb:
					return embedded.Strings.DoNotDisturb;
				case PresenceStatus.Offline:
					return embedded.Strings.Offline;
			}
			return embedded.Strings.Unavailable;
		}

		/// <summary>
		/// Converts each URI in ThreadUris to a name in the same order, then pushes the result to
		/// the label through ParticipantsNames.
		/// </summary>
		private void ResolveAllParticipantNames()
		{
			List<string> participantUris = StringUtils.GetListFromString(_event.ThreadUris);
			_participantNames = new List<string>();
			foreach (string uriString in participantUris)
			{
				_participantNames.Add(UriUtils.GetNameFromUri(uriString));
			}
			ParticipantsNames();
		}

		private void ParticipantsNames()
		{
			if (string.IsNullOrEmpty(_event.ThreadName))
			{
				// BeginInvoke queues the label update on the UI thread, so this can be called from
				// another thread. An explicit ThreadName always wins over the joined participant
				// list.
				Dispatcher.BeginInvoke(new ThreadStart(delegate
				{
					LabelDisplayName.Content = Uri.UnescapeDataString(StringUtils.GetStringFromList(_participantNames));
				}));
			}
			else
			{
                Dispatcher.BeginInvoke(new ThreadStart(delegate
                {
                    LabelDisplayName.Content = HttpUtility.UrlDecode(_event.ThreadName);
                }));
			}

			// Unlike the label, the avatar is set directly rather than through the Dispatcher.
			if (!string.IsNullOrEmpty(_event.Avatar))
			{
				MyImageConverter.FromLdapBase64(_event.Avatar, ImageAvatar);
			}
		}

		/// <summary>
		/// When connected, _contact is replaced by the LDAP result for Number, which can be null if
		/// there is no match; when not connected, _contact is unchanged.
		/// </summary>
		private void GetLdapContact()
		{
			LdapConnect ldapConnect = new LdapConnect();
			if (ldapConnect.IsConnected())
			{
				_contact = ldapConnect.GetContact(_event.Number);
				if (_contact != null)
				{
					_contact.IsCorporate = true;
				}
			}
			ldapConnect.CloseConnection();
		}

		/// <summary>
		/// Replaces each participant name that LDAP resolves with its DisplayName. It loops over a
		/// ToList copy, and the index i advances for every name, matched or not, so each write
		/// lands on the entry that was looked up. The label refresh runs even when not connected.
		/// </summary>
		private void GetLdapName()
		{
            LdapConnect ldapConnect = new LdapConnect();
            if (ldapConnect.IsConnected())
			{
			    int i = 0;

                try
                {
                    foreach (string name in _participantNames.ToList())
                    {
                        Contact c = ldapConnect.GetContact(name);
                        if (c != null)
                        {
                            string dispName = c.DisplayName;


                            try
                            {
                                _participantNames[i] = dispName;
                            }
                            catch (Exception ex)
                            {
                                Log.Error("GetLdapName, insert name: " + ex);
                            }

                        }
                        i++;
                    }

                }
                catch (Exception e)
                {
                    Log.Error("GetLdapName: " + e);
                }

			}

			ParticipantsNames();
			ldapConnect.CloseConnection();
		}

		/// <summary>
		/// Navigates the ChatContent region to Chat first, then publishes the thread's id, name,
		/// URI list and media type, followed by ChatDetailsOpenCloseEvent with 1.
		/// </summary>
		private void ctxMenu_ShowChat_Click(object sender, RoutedEventArgs e)
		{
			Global._regionManager.RequestNavigate("ChatContent", "Chat");
			Global._eventAggregator.GetEvent<OpenMessagesEvent>().Publish(new MessagesData(_event.ThreadId, _event.ThreadName, StringUtils.GetListFromString(_event.ThreadUris), _event.MediaType));
            Global._eventAggregator.GetEvent<ChatDetailsOpenCloseEvent>().Publish(1); 
		}

		/// <summary>
		/// One handler serves two menu items: the voice-call item passes false, and any other
		/// sender passes true, with the same SIP URI built from Number.
		/// </summary>
		private void ctxMenu_MakeVoiceCall_Click(object sender, RoutedEventArgs e)
		{
			if ((sender as MenuItem).Name.Equals(CtxMenuMakeVoiceCall.Name))
			{
				Global.MakeAudioCall(@"sip:" + _event.Number + "@" + Constants.RegistrarHost, false);
			}
			else
			{
				Global.MakeAudioCall(@"sip:" + _event.Number + "@" + Constants.RegistrarHost, true);
			}
		}

		private void ctxMenu_MakeVideoCall_Click(object sender, RoutedEventArgs e)
		{
		}

		private void ctxMenu_SendFile_Click(object sender, RoutedEventArgs e)
		{
		}

		private void ctxMenu_StartChat_Click(object sender, RoutedEventArgs e)
		{
		}

		private void ctxMenu_SendInstantMessage_Click(object sender, RoutedEventArgs e)
		{
			// The message is addressed using the raw ThreadUris string rather than the decoded
			// number.
			Global.SendInstantMessage(_event.ThreadUris);
		}

		private void ctxMenu_SendSMS_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// A known contact's name, organisation, avatar and phone fields are copied into a new
		/// Contact; without one, only Work1Phone is set, from the URL-decoded Number.
		/// </summary>
		private void ctxMenu_AddToContacts_Click(object sender, RoutedEventArgs e)
		{
			Contact contact = new Contact();                 

			if (_contact != null) // if in corporate dir
			{
                contact.Title = _contact.Title;
                contact.Department = _contact.Department;
                contact.Avatar = _contact.Avatar;
                contact.DisplayFirstName = _contact.DisplayFirstName;
                contact.DisplayLastName = _contact.DisplayLastName;
                contact.DisplayMiddleName = _contact.DisplayMiddleName;
                contact.DisplayName = _contact.DisplayName;
				contact.Work1Phone = _contact.Work1Phone;
				contact.Work1PhoneShort = _contact.Work1PhoneShort;
                contact.HomePhone = _contact.HomePhone;
                contact.MobilePhone = _contact.MobilePhone;
				contact.MobilePhoneShort = _contact.MobilePhoneShort;
                contact.Additional1Phone = _contact.Additional1Phone;
                contact.Additional2Phone = _contact.Additional2Phone;
                contact.Additional3Phone = _contact.Additional3Phone;
                contact.Additional4Phone = _contact.Additional4Phone;
                contact.Additional5Phone = _contact.Additional5Phone;
			}
			else
			{
				contact.Work1Phone = HttpUtility.UrlDecode(_event.Number);
			}
		}

		/// <summary>
		/// The event is deleted before publishing; ChatDetailsOpenCloseEvent with 2 is published
		/// only when the aggregator exists.
		/// </summary>
		private void ctxMenu_DeleteHistoryEvent_Click(object sender, RoutedEventArgs e)
		{
			_historyService.DeleteEvent(_event);
			IEventAggregator eventAggregator = Global._eventAggregator;
			if (eventAggregator == null)
			{
				return;
			}
			eventAggregator.GetEvent<ChatDetailsOpenCloseEvent>().Publish(2);
		}

		/// <summary>
		/// If the star set the flag on this click, the flag is only cleared; otherwise the chat
		/// opens as if Show Chat had been chosen.
		/// </summary>
		private void gridMouse_Click(object sender, MouseButtonEventArgs e)
		{
            if (floatButtonClicked) floatButtonClicked = false;
            else
            {
                ctxMenu_ShowChat_Click(null, null);
            }
		}
    }
}
