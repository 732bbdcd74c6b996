// Stand-in for the SIP client core (BogheCore), written for this project: the service contracts.
using System;
using System.Collections.Generic;
using System.IO;
using BogheCore.Events;
using BogheCore.Events.Contact;
using BogheCore.Generated.parsedPBx;
using BogheCore.Model;
using BogheCore.Sip;
using BogheCore.Sip.Events;
using org.doubango.tinyWRAP;

namespace BogheCore.Services
{
    /// <summary>
    /// What one SIP account may do, as provisioned, and the state of its phone-system services.
    /// </summary>
    public interface IAccount
    {
        bool PresenceEnabled { get; set; }
        bool VideoEnabled { get; set; }
        bool SmsEnabled { get; set; }
        bool ImEnabled { get; set; }
        bool PbxEnabled { get; set; }
        bool FileTransferEnabled { get; set; }
        bool ScreenShareEnabled { get; set; }
        /// <summary>
        /// Largest file to send, in MB.
        /// </summary>
        int FileTransferMaxSize { get; set; }
        bool IsPbxUnconditionalEnabled { get; set; }
        bool IsPbxBusyEnabled { get; set; }
        bool IsPbxNoReplyEnabled { get; set; }
        bool IsRccEnabled { get; set; }
        bool IsDoNotDisturbEnabled { get; set; }
        List<Terminal> RccTerminals { get; set; }
        UICC_Code UiccIdentifier { get; set; }
    }

    /// <summary>
    /// Settings by folder (or per-account section "ACCOUNT"+n) and entry. Values are kept as text and
    /// converted to the type of the default on reading; a missing or unreadable value gives the default.
    /// </summary>
    public interface IConfigurationService
    {
        T Get<T>(string folder, string entry, T defaultValue);
        bool Set<T>(string folder, string entry, T value);
        /// <summary>
        /// Path of a file in the data folder; "" gives the folder itself (ending in a separator).
        /// </summary>
        string GetFullPath(string fileName);
        event EventHandler<ConfigurationEventArgs> onConfigurationEvent;
    }

    public interface IContactService
    {
        /// <summary>
        /// Personal contacts.
        /// </summary>
        MyObservableCollection<Contact> Contacts { get; }
        /// <summary>
        /// Corporate contacts kept as favourites.
        /// </summary>
        List<Contact> CorporateContacts { get; }
        IList<Group> Groups { get; }

        Contact ContactFind(string numberOrUri);
        Contact CorporateContactFind(string numberOrUri);
        Contact CorporateContactFindUris(string uri);
        Contact ContactFindFromFullName(string displayName);
        /// <summary>
        /// Adds to the corporate list when IsCorporate is set, else to the personal one.
        /// </summary>
        bool ContactAdd(Contact contact);
        bool ContactUpdate(Contact contact);
        /// <summary>
        /// Replaces CorporateContacts[index].
        /// </summary>
        bool ContactUpdate(Contact contact, int index);
        bool ContactDelete(Contact contact);

        Group GroupFind(string name);
        Group GroupFindByIndex(int index);
        bool GroupAdd(Group group);
        bool GroupUpdate(Group group);
        bool GroupDelete(Group group);

        void GetExchangeContacts(string user, string mail, string password);
        void SyncExchangeContacts(string user, string mail, string password);
        /// <summary>
        /// Called once SIP services exist (after login).
        /// </summary>
        void StartWithSip();

        event EventHandler<ContactEventArgs> onContactEvent;
        event EventHandler<ContactEventArgs> onCorporateContactEvent;
        event EventHandler<ContactSyncEventArgs> onExchangeSyncEvent;
    }

    public interface IHistoryService
    {
        /// <summary>
        /// Every record (calls and message threads), newest first.
        /// </summary>
        List<HistoryEvent> Events { get; }
        /// <summary>
        /// Threads of pager messages and file transfers.
        /// </summary>
        List<HistoryEvent> EventsIm { get; }
        List<HistoryEvent> EventsSms { get; }
        List<HistoryEvent> EventsChat { get; }
        bool AreMissedEvents { get; set; }
        List<MediaType> MissedEventTypes { get; set; }

        /// <summary>
        /// Adds a call or a thread, or files a message into its thread (made when missing) by media and ThreadId.
        /// Raises ADDED (or UPDATED for a message into an existing thread), then HistoryCompleteAdded.
        /// </summary>
        void AddEvent(HistoryEvent historyEvent);
        /// <summary>
        /// Saves a record changed in place; raises no event (item views call it when shown).
        /// </summary>
        void UpdateEvent(HistoryEvent historyEvent);
        void DeleteEvent(HistoryEvent historyEvent);
        void ClearCalls();
        void ClearSMS();
        void ClearIM();
        void Clear();

        event EventHandler<HistoryEventArgs> onHistoryEvent;
    }

    /// <summary>
    /// One SIP account's connection to the phone system.
    /// </summary>
    public interface ISipService
    {
        bool IsActive { get; }
        bool IsRegistered { get; }
        bool IsPublicationEnabled { get; }
        string DisplayName { get; }
        string DefaultIdentity { get; }
        int AccNum { get; }
        MySipStack SipStack { get; }

        bool Start(string accountSection);
        bool Register(string accountSection);
        bool UnRegister();
        bool StopStack();

        bool SetCodecPriority(tdav_codec_id_t codec, int priority);

        bool PresencePublish(bool removing);
        bool PresencePublish(PresenceStatus status, string freeText);
        void ManageNumbersSubscription(List<string> uris, bool subscribe);
        void SubscribeToCorporate(bool subscribe);
        void UnsubscribeAll();
        void ResubscribeAllUnsubscribed();

        bool SubscibeToDnd(bool enable, int accountIndex);
        bool SubscibeToPbxUnconditional(bool enable, string target);
        bool SubscibeToPbxBusy(bool enable, string target);
        bool SubscibeToPbxNoReply(bool enable, string target, string delay);
        bool SubscibeToRcc(bool enable, int accountIndex);

        event EventHandler<RegistrationEventArgs> onRegistrationEvent;
        event EventHandler<InviteEventArgs> onInviteEvent;
        event EventHandler<MessagingEventArgs> onMessagingEvent;
        event EventHandler<DoNotDisturbEvent> onDoNotDisturbEvent;
        event EventHandler<ForwardingEvent> onForwardingEvent;
        /// <summary>
        /// A presence notified to a subscription of this account.
        /// </summary>
        event EventHandler<PresenceEventArgs> onPresenceEvent;
    }

    public interface ISoundService
    {
        void PlayRingTone(bool loop);
        void StopRingTone();
        void PlaySample(Stream sound);
        void StopSample();
    }
}
