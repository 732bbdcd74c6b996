// Stand-in for the SIP client core (BogheCore), written for this project: event arguments of the SIP side.
using System;
using BogheCore.Events;

namespace BogheCore.Sip.Events
{
    public enum MsrpEventTypes
    {
        Data,
        DataTransfer,
        ErrorResponse,
        Closed,
    }

    /// <summary>
    /// MSRP session event. Extras: "session" (MyMsrpSession), "byte-start"/"byte-end"/"byte-total" (long),
    /// "response-code" (short), "data" (byte[]), "content-type", "w-content-type", "from", "to" (string).
    /// </summary>
    public class MsrpEventArgs : ExtrasEventArgs
    {
        public MsrpEventArgs(long sessionId, MsrpEventTypes type)
        {
            SessionId = sessionId;
            Type = type;
        }

        public long SessionId { get; }
        public MsrpEventTypes Type { get; }
    }

    public enum InviteEventTypes
    {
        Incoming,
        InProgress,
        Ringing,
        Connected,
        LocalHold,
        LocalResume,
        Terminated,
    }

    /// <summary>
    /// Call (INVITE) session event. Extras: "session" (MyInviteSession).
    /// </summary>
    public class InviteEventArgs : ExtrasEventArgs
    {
        public InviteEventArgs(long sessionId, InviteEventTypes type)
        {
            SessionId = sessionId;
            Type = type;
        }

        public long SessionId { get; }
        public InviteEventTypes Type { get; }
    }

    public enum RegistrationEventTypes
    {
        Registering,
        Registered,
        RegistrationFailed,
        Unregistering,
        Unregistered,
    }

    public class RegistrationEventArgs : EventArgs
    {
        public RegistrationEventArgs(RegistrationEventTypes type, short code)
        {
            Type = type;
            Code = code;
        }

        public RegistrationEventTypes Type { get; }
        /// <summary>
        /// SIP status code of the outcome (200 when it worked).
        /// </summary>
        public short Code { get; }
    }

    public enum MessagingEventTypes
    {
        Incoming,
        Success,
        Failure,
    }

    /// <summary>
    /// Pager message event. Extras: "from", "to", "content-type" (string), "data" (byte[]).
    /// </summary>
    public class MessagingEventArgs : ExtrasEventArgs
    {
        public MessagingEventArgs(MessagingEventTypes type) => Type = type;

        public MessagingEventTypes Type { get; }
    }

    /// <summary>
    /// A presence notification (NOTIFY) for a subscribed address.
    /// </summary>
    public class PresenceEventArgs : EventArgs
    {
        public PresenceEventArgs(string uri, PresenceStatus status, string note)
        {
            Uri = uri;
            Status = status;
            Note = note;
        }

        /// <summary>
        /// The address as it was subscribed.
        /// </summary>
        public string Uri { get; }
        public PresenceStatus Status { get; }
        public string Note { get; }
    }
}
