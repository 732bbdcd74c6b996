/*
 * Subscribes once to every SIP service the shared service manager lists, and turns their
 * registration, messaging, forwarding, do-not-disturb and presence callbacks into Prism events,
 * history updates, configuration writes and account flag changes. Hooking runs at construction and
 * again whenever the manager reports changed services or a SipAccountsEvent is published. A set of
 * already-hooked services keeps repeated hooking from adding handlers twice. The account for an
 * event is found by the sending service's position in the service list, which is read as
 * index-parallel with the account list. The outcome of a sent message is matched to a pending
 * history event by its recipient.
 */
using System.Collections.Generic;
using System.Linq;
using BogheCore.Generated.parsedPBx;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Sip.Events;
using Infrastructure.Events;
using Infrastructure.Services;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Prism.Events;
using static BogheCore.Model.Configuration;

namespace Infrastructure.Global
{
    /// <summary>
    /// The bridge from the SIP accounts' events to the application: registration progress and errors for
    /// the login screen, received messages for the message threads, notified presence for the presence storage,
    /// and the phone system's forwarding and do-not-disturb notifications for the accounts, the header and the
    /// services page. Also the current
    /// account number (the same as Global.SipAccountNumber).
    /// </summary>
    public class SipEvents
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly MessagesHelper _messagesHelper;
        /// <summary>
        /// Services that already have handlers; HashSet.Add returning false is how HookServices
        /// skips them, so each callback fires once per service however often hooking reruns, and
        /// entries are never removed.
        /// </summary>
        private readonly HashSet<ISipService> _hooked = new HashSet<ISipService>();

        public SipEvents(IEventAggregator eventAggregator, MessagesHelper messagesHelper)
        {
            _eventAggregator = eventAggregator;
            _messagesHelper = messagesHelper;
            // Hooking reruns on two triggers because services can appear after construction; the
            // Prism subscription runs on the publishing thread and passes true so the subscriber
            // reference is kept alive.
            Win32ServiceManager.SharedManager.SipServicesChanged += (s, e) => HookServices();
            eventAggregator.GetEvent<SipAccountsEvent>().Subscribe(_ => HookServices(), ThreadOption.PublisherThread, true);
            // Hooks whatever services already exist at construction.
            HookServices();
        }

        /// <summary>
        /// Read through to Global on every access, so a change made directly to
        /// Global.SipAccountNumber shows here as well.
        /// </summary>
        public int SipAccountNumber => Global.SipAccountNumber;

        /// <summary>
        /// Makes another account the current one and shows its forwarding states.
        /// </summary>
        public void SetSipAccountNumber(int number)
        {
            // The number is stored even when it falls outside the account list, and only the
            // refresh below is skipped: with two accounts, 5 is stored but no account is updated.
            Global.SipAccountNumber = number;
            List<IAccount> accounts = Win32ServiceManager.SharedManager.AccountServiceCollection;
            if (accounts != null && number >= 0 && number < accounts.Count)
            {
                (accounts[number] as Account)?.UpdateThisAccount();
            }
        }

        private void HookServices()
        {
            List<ISipService> services = Win32ServiceManager.SharedManager.SipServiceCollection;
            // A null list means there are no services yet; a later trigger hooks them.
            if (services == null)
            {
                return;
            }
            // Iterates over a copy so a change to the manager's list during hooking cannot break
            // the enumeration.
            foreach (ISipService service in services.ToList())
            {
                if (service == null || !_hooked.Add(service))
                {
                    continue;
                }
                service.onRegistrationEvent += OnRegistration;
                service.onMessagingEvent += OnMessaging;
                service.onForwardingEvent += OnForwarding;
                service.onDoNotDisturbEvent += OnDoNotDisturb;
                // Presence notifications go straight to the shared presence storage with URI,
                // status and note, passing null as the last argument.
                service.onPresenceEvent += (s, e) => Win32ServiceManager.SharedManager.PresenceStorageService.SetPresence(e.Uri, e.Status, e.Note, null);
                // A registration that finished before this bridge existed (the offline auto-login runs while the modules
                // start, and App makes the bridge after them) is reported now, so it reaches the login screen and MainModule.
                if (service.IsRegistered)
                {
                    // The synthetic event carries code 200 and takes the same Registered path as a
                    // live one, so the hide, refresh and pending-request steps all run.
                    OnRegistration(service, new RegistrationEventArgs(RegistrationEventTypes.Registered, 200));
                }
            }
        }

        /// <summary>
        /// The account of a SIP service (the lists are index-parallel); null when it is no longer listed.
        /// </summary>
        private static IAccount AccountOf(object sipService)
        {
            // A sender that is not an ISipService is looked up as null; an index of -1, or one
            // past the end of the account list, gives null, so a removed service yields no
            // account.
            var manager = Win32ServiceManager.SharedManager;
            int index = manager.SipServiceCollection?.IndexOf(sipService as ISipService) ?? -1;
            List<IAccount> accounts = manager.AccountServiceCollection;
            return index >= 0 && accounts != null && index < accounts.Count ? accounts[index] : null;
        }

        private void OnRegistration(object sender, RegistrationEventArgs e)
        {
            // Each registration state maps to UI events; any other type is ignored.
            switch (e.Type)
            {
                case RegistrationEventTypes.Registering:
                    _eventAggregator.GetEvent<LoginProgressVisibilityEvent>().Publish(true);
                    break;
                case RegistrationEventTypes.Registered:
                    _eventAggregator.GetEvent<LoginProgressVisibilityEvent>().Publish(false);
                    _eventAggregator.GetEvent<HideLoadingEvent>().Publish(string.Empty);
                    _eventAggregator.GetEvent<RefreshPresenceEvent>().Publish();
                    DraratorUriScheme.HandlePending();
                    break;
                case RegistrationEventTypes.RegistrationFailed:
                    _eventAggregator.GetEvent<LoginProgressVisibilityEvent>().Publish(false);
                    // The SIP response code picks the text: 401, 403 or 407 give the
                    // wrong-credentials message, and any other code, such as 408 or 503, gives the
                    // generic service error.
                    _eventAggregator.GetEvent<LoginErrorMessageEvent>().Publish(RegistrationError(e.Code));
                    break;
                case RegistrationEventTypes.Unregistered:
                    _eventAggregator.GetEvent<RefreshPresenceEvent>().Publish();
                    break;
            }
        }

        /// <summary>
        /// The login error shown for a failed registration: wrong credentials for 401/403, else the generic error.
        /// </summary>
        public static string RegistrationError(short code)
            => code == 401 || code == 403 || code == 407 ? embedded.Strings.WrongCredentials : embedded.Strings.ErrorServiceCannotBePerformed;

        private void OnMessaging(object sender, MessagingEventArgs e)
        {
            // A missing or non-string extra becomes null here.
            string from = e.GetExtra("from") as string;
            string to = e.GetExtra("to") as string;
            switch (e.Type)
            {
                case MessagingEventTypes.Incoming:
                    // The payload is passed as raw bytes with its content type; without a helper
                    // the message is dropped.
                    _messagesHelper?.OnIncomingMessage(from, e.GetExtra("content-type") as string, e.GetExtra("data") as byte[]);
                    break;
                case MessagingEventTypes.Success:
                case MessagingEventTypes.Failure:
                    if (_messagesHelper == null)
                    {
                        break;
                    }
                    HistoryEvent sent;
                    // The pending list itself is the lock, so this removal cannot interleave with
                    // other code that locks the same list.
                    lock (_messagesHelper.PendingEvents)
                    {
                        // The first pending event whose remote party has the same participants as
                        // the recipient is taken as the one this result belongs to, so two
                        // unconfirmed messages to one party are settled in list order.
                        sent = _messagesHelper.PendingEvents.FirstOrDefault(p => MessageThreadHelper.SameParticipants(p.RemoteParty, to));
                        if (sent != null)
                        {
                            _messagesHelper.PendingEvents.Remove(sent);
                        }
                    }
                    // A success only removes the pending entry; a failure also marks the history
                    // event failed and saves it when a history service exists, and a result with
                    // no matching entry changes nothing.
                    if (sent != null && e.Type == MessagingEventTypes.Failure)
                    {
                        sent.Status = HistoryEvent.StatusType.OutgoigFailed;
                        Win32ServiceManager.SharedManager.HistoryService?.UpdateEvent(sent);
                    }
                    break;
            }
        }

        private void OnForwarding(object sender, ForwardingEvent e)
        {
            // A null event is dropped before anything is published.
            if (e == null)
            {
                return;
            }
            IAccount account = AccountOf(sender);
            if (account != null)
            {
                // Any status containing "true" in any case, such as "True", turns the forwarding
                // on; null or anything else turns it off.
                bool on = (e.forwardStatus ?? string.Empty).ToLower().Contains("true");
                string entry = null;
                // Unknown forwarding types leave entry null, so no target is stored and no flag
                // changes, though the account is still refreshed and the event still published.
                switch (e.forwardingType)
                {
                    case "forwardImmediate": entry = ConfEntry.ForwardUnconditionalNumber; break;
                    case "forwardBusy": entry = ConfEntry.ForwardBusyNumber; break;
                    case "forwardNoAns": entry = ConfEntry.ForwardNoReplyNumber; break;
                }
                // The target the phone system reports is stored as the services page's number, which the header toggles with.
                if (entry != null && !string.IsNullOrEmpty(e.forwardTo) && account is Account own)
                {
                    // Targets are written only for accounts of the concrete Account type, into
                    // that account's configuration section.
                    IConfigurationService config = Win32ServiceManager.SharedManager.ConfigurationService;
                    config.Set(own.Section, entry, e.forwardTo);
                    // The ring count is stored only for no-answer forwarding, and only when one is
                    // reported.
                    if (entry == ConfEntry.ForwardNoReplyNumber && !string.IsNullOrEmpty(e.ringCount))
                    {
                        config.Set(own.Section, ConfEntry.ForwardNoReplyDelay, e.ringCount);
                    }
                }
                switch (e.forwardingType)
                {
                    case "forwardImmediate": account.IsPbxUnconditionalEnabled = on; break;
                    case "forwardBusy": account.IsPbxBusyEnabled = on; break;
                    case "forwardNoAns": account.IsPbxNoReplyEnabled = on; break;
                }
                (account as Account)?.UpdateThisAccount();
            }
            // Published even when no account matches the sender, so listeners still receive the
            // notification.
            _eventAggregator.GetEvent<CallForwardingServiceEvent>().Publish(e);
        }

        private void OnDoNotDisturb(object sender, DoNotDisturbEvent e)
        {
            if (e == null)
            {
                return;
            }
            IAccount account = AccountOf(sender);
            if (account != null)
            {
                // Uses the same case-insensitive "true" substring rule as the forwarding status,
                // with null meaning off.
                account.IsDoNotDisturbEnabled = (e.doNotDisturbOn ?? string.Empty).ToLower().Contains("true");
            }
            _eventAggregator.GetEvent<DoNotDisturbServiceEvent>().Publish(e);
        }
    }
}
