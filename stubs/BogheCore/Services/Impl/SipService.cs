// Stand-in for the SIP client core (BogheCore), written for this project: the SIP side of one account with no network; it answers as a reachable phone system would and reports through the same events.
using System;
using System.Collections.Generic;
using System.Linq;
using BogheCore.Generated.parsedPBx;
using BogheCore.Model;
using BogheCore.Sip;
using BogheCore.Sip.Events;
using BogheCore.Utils;
using org.doubango.tinyWRAP;
using static BogheCore.Model.Configuration;

namespace BogheCore.Services.Impl
{
    /// <summary>
    /// One account's SIP service. Start reads the account section ("ACCOUNT"+n) of the configuration;
    /// Register needs the account's UserName and RegistrarHost. Calls, messages, presence, subscriptions,
    /// do-not-disturb and forwarding need registration; their outcome is kept here, written to the account and
    /// reported by onDoNotDisturbEvent / onForwardingEvent. Like a registrar and presence server, it routes a
    /// request addressed to an account registered in this process to that account (AccountAt).
    /// </summary>
    public class SipService : ISipService
    {
        private readonly ServiceManager _manager;
        private readonly HashSet<string> _subscribed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _unsubscribed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The URIs subscribed to as the corporate list.
        /// </summary>
        private List<string> _corporate = new List<string>();

        public SipService(ServiceManager manager, bool active, int accountIndex)
        {
            _manager = manager;
            IsActive = active;
            AccNum = accountIndex;
            SipStack = new MySipStack(this);
        }

        public bool IsActive { get; }
        public bool IsRegistered { get; private set; }
        public bool IsPublicationEnabled => IsRegistered;
        public string DisplayName { get; private set; }
        public string DefaultIdentity { get; private set; }
        public int AccNum { get; }
        public MySipStack SipStack { get; }
        /// <summary>
        /// Configuration section of the account, as given to Start.
        /// </summary>
        private string AccountSection { get; set; }

        private PresenceStatus PublishedStatus { get; set; } = PresenceStatus.Offline;
        private string PublishedFreeText { get; set; }

        public event EventHandler<RegistrationEventArgs> onRegistrationEvent;
        public event EventHandler<InviteEventArgs> onInviteEvent;
        public event EventHandler<MessagingEventArgs> onMessagingEvent;
        public event EventHandler<DoNotDisturbEvent> onDoNotDisturbEvent;
        public event EventHandler<ForwardingEvent> onForwardingEvent;
        public event EventHandler<PresenceEventArgs> onPresenceEvent;

        private ServiceManager Manager => _manager ?? ServiceManager.SharedManager;
        private IConfigurationService Config => Manager?.ConfigurationService;
        internal IHistoryService HistoryService => Manager?.HistoryService;
        internal IContactService ContactService => Manager?.ContactService;
        private string Section => AccountSection ?? "ACCOUNT" + (AccNum + 1);
        /// <summary>
        /// The account of this service (the manager's lists are index-parallel); null when it has none.
        /// </summary>
        private IAccount Account
        {
            get
            {
                var index = Manager?.SipServiceCollection?.IndexOf(this) ?? -1;
                var accounts = Manager?.AccountServiceCollection;
                return accounts != null && index >= 0 && index < accounts.Count ? accounts[index] : null;
            }
        }
        /// <summary>
        /// Section the client keeps the account's presence and mood in: "ACCOUNT" + (position in the manager's list + 1).
        /// </summary>
        private string PresenceSection { get { var i = Manager?.SipServiceCollection?.IndexOf(this) ?? -1; return i >= 0 ? "ACCOUNT" + (i + 1) : Section; } }

        public bool Start(string accountSection)
        {
            if (!IsActive)
            {
                return false;
            }
            AccountSection = string.IsNullOrEmpty(accountSection) ? Section : accountSection;
            SipStack.State = MySipStack.STACK_STATE.STARTING;
            var user = Read(ConfEntry.UserName);
            var host = Read(ConfEntry.RegistrarHost);
            var identity = Read(ConfEntry.PublicIdentity);
            if (string.IsNullOrEmpty(identity) && user.Length > 0 && host.Length > 0)
            {
                identity = "sip:" + user + "@" + host;
            }
            DefaultIdentity = identity;
            SipStack.PublicIdentity = identity;
            var name = Read(ConfEntry.DisplayName);
            DisplayName = name.Length > 0 ? name : user.Length > 0 ? user : identity;
            SipStack.State = MySipStack.STACK_STATE.STARTED;
            return true;
        }

        public bool Register(string accountSection)
        {
            if (SipStack.State != MySipStack.STACK_STATE.STARTED && !Start(accountSection))
            {
                return false;
            }
            RaiseRegistration(RegistrationEventTypes.Registering, 100);
            if (Read(ConfEntry.UserName).Length == 0 || Read(ConfEntry.RegistrarHost).Length == 0 || string.IsNullOrEmpty(DefaultIdentity) || !DefaultIdentity.Contains("@"))
            {
                IsRegistered = false;
                RaiseRegistration(RegistrationEventTypes.RegistrationFailed, 404);
                return false;
            }
            IsRegistered = true;
            RaiseRegistration(RegistrationEventTypes.Registered, 200);
            if (Account?.PresenceEnabled == true)
            {
                PresencePublish(false);
            }
            ResubscribeAllUnsubscribed();
            return true;
        }

        public bool UnRegister()
        {
            if (!IsRegistered)
            {
                return false;
            }
            RaiseRegistration(RegistrationEventTypes.Unregistering, 100);
            IsRegistered = false;
            RaiseRegistration(RegistrationEventTypes.Unregistered, 200);
            return true;
        }

        /// <summary>
        /// Hangs up this account's calls, unregisters and stops the stack; its subscriptions are sent again on the next registration.
        /// </summary>
        public bool StopStack()
        {
            foreach (var session in MyAVSessionManager.getActiveSessions().Where(s => s.Stack == SipStack))
            {
                session.HangUpCall();
            }
            if (SipStack.State == MySipStack.STACK_STATE.STARTED)
            {
                SipStack.State = MySipStack.STACK_STATE.STOPPING;
            }
            UnRegister();
            UnsubscribeAll();
            SipStack.State = MySipStack.STACK_STATE.STOPPED;
            return true;
        }

        /// <summary>
        /// Ranks a codec: hands the rank to the stack (tinyWRAP SipStack).
        /// </summary>
        public bool SetCodecPriority(tdav_codec_id_t codec, int priority) => org.doubango.tinyWRAP.SipStack.setCodecPriority(codec, priority);

        /// <summary>
        /// Publishes the stored presence of the account (presenceState, pref_freetext), or Offline when removing.
        /// </summary>
        public bool PresencePublish(bool removing)
        {
            var status = removing || !Enum.TryParse(Config?.Get(PresenceSection, ConfEntry.presenceState, DEFAULT_RCS_STATUS.ToString()), out PresenceStatus stored)
                ? (removing ? PresenceStatus.Offline : DEFAULT_RCS_STATUS)
                : stored;
            return PresencePublish(status, Config?.Get(PresenceSection, ConfEntry.pref_freetext, string.Empty) ?? string.Empty);
        }

        public bool PresencePublish(PresenceStatus status, string freeText)
        {
            if (!IsRegistered)
            {
                return false;
            }
            PublishedStatus = status;
            PublishedFreeText = freeText ?? string.Empty;
            foreach (var watcher in Manager?.SipServiceCollection?.OfType<SipService>().Where(s => s.IsRegistered).ToList() ?? new List<SipService>())
            {
                List<string> watched;
                lock (watcher._subscribed)
                {
                    watched = watcher._subscribed.Where(uri => AccountAt(uri) == this).ToList();
                }
                foreach (var uri in watched)
                {
                    watcher.Notify(uri, this);
                }
            }
            return true;
        }

        public void ManageNumbersSubscription(List<string> uris, bool subscribe)
        {
            if (uris == null)
            {
                return;
            }
            var added = new List<string>();
            lock (_subscribed)
            {
                foreach (var uri in uris.Where(u => !string.IsNullOrEmpty(u)))
                {
                    if (subscribe && IsRegistered && _subscribed.Add(uri))
                    {
                        added.Add(uri);
                    }
                    else if (!subscribe)
                    {
                        _subscribed.Remove(uri);
                    }
                }
            }
            NotifyCurrent(added);
        }

        /// <summary>
        /// The corporate presence list, which is the accounts registered in this process: subscribes to each of them, or ends those subscriptions.
        /// </summary>
        public void SubscribeToCorporate(bool subscribe)
        {
            if (subscribe)
            {
                _corporate = Manager?.SipServiceCollection?.OfType<SipService>().Where(s => s.IsRegistered).Select(s => s.DefaultIdentity).ToList() ?? new List<string>();
            }
            ManageNumbersSubscription(_corporate, subscribe);
        }

        public void UnsubscribeAll()
        {
            lock (_subscribed)
            {
                _unsubscribed.UnionWith(_subscribed);
                _subscribed.Clear();
            }
        }

        public void ResubscribeAllUnsubscribed()
        {
            if (!IsRegistered)
            {
                return;
            }
            List<string> added;
            lock (_subscribed)
            {
                added = _unsubscribed.Where(_subscribed.Add).ToList();
                _unsubscribed.Clear();
            }
            NotifyCurrent(added);
        }

        /// <summary>
        /// The account registered in this process that a request to uri reaches: same user part as its identity and,
        /// when uri names a host, the same host; null for any other address.
        /// </summary>
        internal SipService AccountAt(string uri)
        {
            var user = UriUtils.GetNumberFromUri(uri);
            var host = HostOf(uri);
            return Manager?.SipServiceCollection?.OfType<SipService>().FirstOrDefault(s => s.IsRegistered && user.Length > 0
                && string.Equals(UriUtils.GetNumberFromUri(s.DefaultIdentity), user, StringComparison.OrdinalIgnoreCase)
                && (host.Length == 0 || string.Equals(HostOf(s.DefaultIdentity), host, StringComparison.OrdinalIgnoreCase)));
        }

        private static string HostOf(string uri)
        {
            var text = uri ?? string.Empty;
            var at = text.IndexOf('@');
            if (at < 0)
            {
                return string.Empty;
            }
            var end = text.IndexOfAny(new[] { ';', '>', '?', ':' }, at);
            return (end >= 0 ? text.Substring(at + 1, end - at - 1) : text.Substring(at + 1)).Trim();
        }

        /// <summary>
        /// The first notification of new subscriptions to accounts of this process: their current presence.
        /// </summary>
        private void NotifyCurrent(IEnumerable<string> uris)
        {
            foreach (var uri in uris)
            {
                var presentity = AccountAt(uri);
                if (presentity != null)
                {
                    Notify(uri, presentity);
                }
            }
        }

        private void Notify(string uri, SipService presentity) =>
            Raise(onPresenceEvent, new PresenceEventArgs(uri, presentity.PublishedStatus, presentity.PublishedFreeText));

        public bool SubscibeToDnd(bool enable, int accountIndex)
        {
            if (!IsRegistered)
            {
                return false;
            }
            var accounts = Manager?.AccountServiceCollection;
            if (accounts != null && accountIndex >= 0 && accountIndex < accounts.Count && accounts[accountIndex] != null)
            {
                accounts[accountIndex].IsDoNotDisturbEnabled = enable;
            }
            Raise(onDoNotDisturbEvent, new DoNotDisturbEvent { doNotDisturbOn = enable ? "true" : "false" });
            return true;
        }

        public bool SubscibeToPbxUnconditional(bool enable, string target) =>
            Forward("forwardImmediate", enable, target, null, a => a.IsPbxUnconditionalEnabled = enable);

        public bool SubscibeToPbxBusy(bool enable, string target) =>
            Forward("forwardBusy", enable, target, null, a => a.IsPbxBusyEnabled = enable);

        public bool SubscibeToPbxNoReply(bool enable, string target, string delay) =>
            Forward("forwardNoAns", enable, target, delay, a => a.IsPbxNoReplyEnabled = enable);

        /// <summary>
        /// Remote call control needs registration; no desk phone answers it here.
        /// </summary>
        public bool SubscibeToRcc(bool enable, int accountIndex) => IsRegistered;

        /// <summary>
        /// Forwarding is refused when not registered, or when switching on with no target; the state is reported, not stored here.
        /// </summary>
        private bool Forward(string type, bool enable, string target, string delay, Action<IAccount> setFlag)
        {
            if (!IsRegistered || (enable && string.IsNullOrEmpty(target)))
            {
                return false;
            }
            if (Account != null)
            {
                setFlag(Account);
            }
            Raise(onForwardingEvent, new ForwardingEvent
            {
                forwardingType = type,
                forwardStatus = enable ? "true" : "false",
                forwardTo = target ?? string.Empty,
                ringCount = delay,
            });
            return true;
        }

        private string Read(string entry) => Config?.Get(Section, entry, string.Empty) ?? string.Empty;

        private void RaiseRegistration(RegistrationEventTypes type, short code) =>
            Raise(onRegistrationEvent, new RegistrationEventArgs(type, code));

        internal void RaiseInvite(InviteEventArgs args) => Raise(onInviteEvent, args);

        internal void RaiseMessaging(MessagingEventArgs args) => Raise(onMessagingEvent, args);

        private void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler == null)
            {
                return;
            }
            if (Manager != null)
            {
                Manager.Raise(() => handler(this, args));
            }
            else
            {
                handler(this, args);
            }
        }
    }
}
