using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BogheCore;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Services.Impl;
using BogheCore.Sip;
using BogheCore.Utils;
using Infrastructure.Events;
using Infrastructure.Events.Model;
using Infrastructure.Services.Impl;
using log4net;
using Prism.Events;
using static BogheCore.Model.Configuration;

namespace Infrastructure.Services
{
    /// <summary>
    /// Puts sent and received messages into their threads in the history, refreshes the conversation on
    /// screen (RefreshMessage), and announces a message that arrives for a
    /// conversation not on screen (a sound and a small popup that opens it); one for the conversation on screen
    /// gets the sound.
    /// </summary>
    public class MessagesHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MessagesHelper));
        private readonly IEventAggregator _eventAggregator;
        // Whether the application is the active one (App publishes ChangeApplicationStatusEvent).
        private bool _applicationActive;
        // The kind of thread of the last conversation opened (OpenMessagesEvent); Global.currentMessagingUri tells whether it is on screen.
        private MediaType _openKind;

        public MessagesHelper(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _eventAggregator?.GetEvent<ChangeApplicationStatusEvent>().Subscribe(active => _applicationActive = active);
            _eventAggregator?.GetEvent<OpenMessagesEvent>().Subscribe(data => _openKind = MessageThreadHelper.ThreadKind(data.Type));
        }

        /// <summary>
        /// Raised with the number of incoming messages not yet seen (the main menu's Chats entry shows it).
        /// </summary>
        public static event Action<int> MessageCountChanged;

        /// <summary>
        /// Messages sent and not yet confirmed delivered.
        /// </summary>
        public List<HistoryEvent> PendingEvents { get; } = new List<HistoryEvent>();

        // Delivery reports asked for on outgoing MSRP sessions.
        public bool MsrpSuccessReport { get; set; } = true;
        public bool MsrpFailureReport { get; set; } = true;
        public bool MsrpOmaFinalDeliveryReport { get; set; }

        /// <summary>
        /// Files a message (short message or file transfer) into its thread (evt.ThreadId and kind), creating
        /// the thread for <paramref name="remoteUri"/> if needed, and saves it. If that conversation is on screen
        /// the view gets the event; an incoming one for another conversation is announced.
        /// </summary>
        public void AddMessagingEvent(HistoryEvent evt, string remoteUri)
        {
            if (evt == null)
            {
                return;
            }
            IHistoryService history = ((ServiceManager)Win32ServiceManager.SharedManager).HistoryService;
            string uris = string.IsNullOrEmpty(evt.RemoteParty) ? remoteUri ?? string.Empty : evt.RemoteParty;
            HistoryMessageThread thread = MessageThreadHelper.GetMessagingThread(evt.ThreadId, evt.ThreadName, uris,
                StringUtils.GetStringFromList(StringUtils.GetNumbersFromUris(StringUtils.GetListFromString(uris))), evt.IsGroup, evt.MediaType);
            thread.Status = evt.Status;
            thread.Date = evt.Date;
            thread.Seen = evt.Seen;
            history?.AddEvent(evt);

            bool onScreen = IsOnScreen(remoteUri, thread.MediaType) || IsOnScreen(thread.ThreadUris, thread.MediaType);
            if (onScreen)
            {
                _eventAggregator?.GetEvent<RefreshMessage>().Publish(evt);
            }
            if ((evt.Status & HistoryEvent.StatusType.Incoming) != 0)
            {
                if (!onScreen)
                {
                    Announce(thread, evt);
                }
                else
                {
                    PlayNotification(_applicationActive);
                }
                RefreshMessageCountBubble();
            }
        }

        /// <summary>
        /// True when the joined URIs and the kind of thread are those of the conversation on screen.
        /// </summary>
        public bool IsOnScreen(string uris, MediaType kind)
            => !string.IsNullOrEmpty(Global.Global.currentMessagingUri) && MessageThreadHelper.SameParticipants(Global.Global.currentMessagingUri, uris)
               && MessageThreadHelper.ThreadKind(kind) == _openKind;

        /// <summary>
        /// A pager message received on a SIP account: stored as an incoming SMS (content type
        /// application/vnd.3gpp.sms) or instant message in the sender's thread.
        /// </summary>
        public void OnIncomingMessage(string from, string contentType, byte[] data)
        {
            if (string.IsNullOrEmpty(from) || data == null)
            {
                return;
            }
            string type = (contentType ?? string.Empty).Split(';')[0].Trim();
            if (type.Equals("application/im-iscomposing+xml", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            MediaType kind = type.Equals("application/vnd.3gpp.sms", StringComparison.OrdinalIgnoreCase) ? MediaType.Sms : MediaType.Message;
            var evt = new HistoryShortMessageEvent(MessageThreadHelper.GetThreadId(from, kind), from, kind)
            {
                Status = HistoryEvent.StatusType.Incoming,
                Content = type.Length == 0 || type.StartsWith("text/", StringComparison.OrdinalIgnoreCase) || kind == MediaType.Sms
                    ? Encoding.UTF8.GetString(data)
                    : string.Format("{0} not supported as content type", type),
                Seen = IsOnScreen(from, kind)
            };
            AddMessagingEvent(evt, from);
        }

        /// <summary>
        /// Counts, in every thread, the unseen incoming messages newer than its newest seen one (a conversation
        /// opened marks the newest it shows seen), and raises MessageCountChanged.
        /// </summary>
        public void RefreshMessageCountBubble()
        {
            IHistoryService history = ((ServiceManager)Win32ServiceManager.SharedManager).HistoryService;
            int count = (history?.EventsIm ?? new List<HistoryEvent>()).OfType<HistoryMessageThread>()
                .Sum(t => t.AllEvents.TakeWhile(e => e == null || !e.Seen).Count(e => e != null && (e.Status & HistoryEvent.StatusType.Incoming) != 0));
            MessageCountChanged?.Invoke(count);
        }

        /// <summary>
        /// Closes the new-message popup if it is open.
        /// </summary>
        public void CloseMessagePopup()
        {
            try
            {
                MessagePopup.Close();
            }
            catch (Exception ex)
            {
                Log.Warn("CloseMessagePopup: " + ex.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Announce(HistoryMessageThread thread, HistoryEvent evt)
        {
            PlayNotification(false);
            var messages = new MessagesData(thread.ThreadId, thread.ThreadName, StringUtils.GetListFromString(thread.ThreadUris), thread.MediaType);
            string sender = !string.IsNullOrEmpty(thread.DisplayName) ? thread.DisplayName : UriUtils.GetNumberFromUri(evt.RemoteParty);
            string text = (evt as HistoryShortMessageEvent)?.Content ?? embedded.Strings.FileTransfer;
            int seconds = ((ServiceManager)Win32ServiceManager.SharedManager).ConfigurationService?
                .Get(ConfFolder.Sounds, ConfEntry.NewMessagePopupTimeout, DEFAULT_NEW_MESSAGE_POPUP_TIMEOUT) ?? DEFAULT_NEW_MESSAGE_POPUP_TIMEOUT;
            try
            {
                MessagePopup.Show(string.Format(embedded.Strings.NewMessageFrom, sender), text, seconds, () => Global.Global.OpenMessages(messages));
            }
            catch (Exception ex)
            {
                Log.Warn("New message popup: " + ex.Message);
            }
        }

        /// <summary>
        /// The new-message sound, unless muted on the phone, when busy, or while viewing the conversation (<paramref name="viewing"/>).
        /// </summary>
        private static void PlayNotification(bool viewing)
        {
            try
            {
                var manager = (ServiceManager)Win32ServiceManager.SharedManager;
                IConfigurationService config = manager.ConfigurationService;
                if (config == null || manager.SoundService == null)
                {
                    return;
                }
                if (config.Get(ConfFolder.Sounds, ConfEntry.MuteSoundForIMAndSMSWhenOnThePhone, DEFAULT_MUTE_SOUND_FOR_IM_AND_SMS_WHEN_ON_THE_PHONE)
                    && MyAVSessionManager.getNumberOfActiveSessions() > 0)
                {
                    return;
                }
                if (viewing && config.Get(ConfFolder.Sounds, ConfEntry.MuteSoundForIMAndSMSWhenViewing, DEFAULT_MUTE_SOUND_FOR_IM_AND_SMS_WHEN_VIEWING))
                {
                    return;
                }
                if (config.Get(ConfFolder.Sounds, ConfEntry.MuteSoundForIMAndSMSWhenBusy, DEFAULT_MUTE_SOUND_FOR_IM_AND_SMS_WHEN_BUSY) && Global.Global.IsBusy)
                {
                    return;
                }
                Stream sound = Properties.Resources.GetSound("notification_", config.Get(ConfFolder.C2DSounds, ConfEntry.NotificationTone, DEFAULT_NOTIFICATION_TONE), DEFAULT_NOTIFICATION_TONE);
                if (sound != null)
                {
                    manager.SoundService.PlaySample(sound);
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Notification sound: " + ex.Message);
            }
        }
    }
}
