// Stand-in for the SIP client core (BogheCore), written for this project: the presence and media kinds.
using System;

namespace BogheCore
{
    /// <summary>
    /// Presence states. The numeric order is the sort order of contacts by presence (most reachable first);
    /// look-alike names (DND/DoNotDisturb, Invisible/Hidden/AppearOffline, Unavailable/Unaccessible) are distinct states.
    /// </summary>
    public enum PresenceStatus
    {
        Available,
        Away,
        BeRightBack,
        Idle,
        MediaAway,
        Busy,
        OnThePhone,
        InCall,
        InCallAndBusy,
        DND,
        DoNotDisturb,
        OutOfOffice,
        Hidden,
        Invisible,
        AppearOffline,
        Offline,
        Unavailable,
        Unaccessible,
        Unknown,
        LoggedOut,
    }

    /// <summary>
    /// Media of a session or history event; AudioVideo and Messaging are unions used as masks.
    /// </summary>
    [Flags]
    public enum MediaType
    {
        Audio = 1,
        Video = 2,
        AudioVideo = Audio | Video,
        Sms = 4,
        Message = 8,
        Chat = 16,
        FileTransfer = 32,
        Messaging = Sms | Message | Chat | FileTransfer,
    }
}
