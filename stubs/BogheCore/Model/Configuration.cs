// Stand-in for the SIP client core (BogheCore), written for this project: configuration folders, entries and defaults.
namespace BogheCore.Model
{
    /// <summary>
    /// Names of configuration folders and entries (plain strings, so they work as switch labels and
    /// per-account sections "ACCOUNT"+n can be used in their place), and the defaults callers pass to Get.
    /// </summary>
    public class Configuration
    {
        public static class ConfFolder
        {
            public const string
                GENERAL = "GENERAL", GUI = "GUI", ACCOUNT = "ACCOUNT", USER = "USER",
                NETWORK = "NETWORK", GENERAL_SETTINGS = "GENERAL_SETTINGS",
                SIP_MEDIA_SERVICE = "SIP_MEDIA_SERVICE", TSM_SERVICE = "TSM_SERVICE", VPN = "VPN",
                VPN_MEDIA_SERVICE = "VPN_MEDIA_SERVICE", Sounds = "Sounds", C2DSounds = "C2DSounds";
            /// <summary>
            /// Spelling variant of GENERAL: the same folder.
            /// </summary>
            public const string General = GENERAL;
        }

        /// <summary>
        /// Entry names; each is stored under its own name.
        /// </summary>
        public static class ConfEntry
        {
            public const string
                ACCOUNT_PASSWORD = "ACCOUNT_PASSWORD", DISPLAY_NAME = "DISPLAY_NAME",
                CELLULAR_DATA = "CELLULAR_DATA", IDMS_DISPLAY_NAME = "IDMS_DISPLAY_NAME",
                IDMS_SERVER_SIP_PREFIX = "IDMS_SERVER_SIP_PREFIX", APPLICATION_USER_AGENT = "APPLICATION_USER_AGENT",
                DISPLAY_LANGUAGE = "DISPLAY_LANGUAGE",
                EXCHANGE_SYNC_HASH = "EXCHANGE_SYNC_HASH",
                ARE_MISSED_EVENTS = "ARE_MISSED_EVENTS",
                MISSED_EVENT_TYPES = "MISSED_EVENT_TYPES", masterColumnWidth = "masterColumnWidth",
                detailColumnWidth = "detailColumnWidth",
                SavedUserNameExchange = "SavedUserNameExchange", ApplicationVolume = "ApplicationVolume",
                AddressBookShowAvatars = "AddressBookShowAvatars",
                AddressBookCallOnDoubleClick = "AddressBookCallOnDoubleClick",
                ContactsShowAvatars = "ContactsShowAvatars", MinimizeToNotification = "MinimizeToNotification",
                ExitWithX = "ExitWithX", AutoStart = "AutoStart", AutoLogin = "AutoLogin",
                StartForeground = "StartForeground", SyncWithExchangeIsChecked = "SyncWithExchangeIsChecked",
                EnableC2D = "EnableC2D", VideoAlwaysAccept = "VideoAlwaysAccept", AwayTimeoutDelay = "AwayTimeoutDelay", C2DSelectionIndex = "C2DSelectionIndex",
                C2DKeybindingsIndex = "C2DKeybindingsIndex", C2DKeybindingsString = "C2DKeybindingsString",
                selectedAccount = "selectedAccount", wpUsername = "wpUsername",
                wpPassword = "wpPassword", exchangePass = "exchangePass",
                pref_video_size = "pref_video_size", LICENSE_KEY = "LICENSE_KEY",
                PRESENCE_ENABLED = "PRESENCE_ENABLED", IM_ENABLED = "IM_ENABLED", FT_ENABLED = "FT_ENABLED",
                FT_MAX_SIZE = "FT_MAX_SIZE", SCREEN_SHARE_ENABLED = "SCREEN_SHARE_ENABLED",
                STUN_SERVER_NAME = "STUN_SERVER_NAME", STUN_SERVER_PORT = "STUN_SERVER_PORT",
                STUN_USERNAME = "STUN_USERNAME", STUN_PASSWORD = "STUN_PASSWORD",
                STUN_SESSION_TIMEOUT = "STUN_SESSION_TIMEOUT", USE_IM = "USE_IM",
                USE_3GPP_HEADERS = "USE_3GPP_HEADERS", SipRegistrarHost = "SipRegistrarHost", ItHost = "ItHost",
                TSM_ENABLE = "TSM_ENABLE", TSM_PORT = "TSM_PORT", TSM_TUNNEL_IP = "TSM_TUNNEL_IP",
                TSM_REDUNDANCY_LEVEL = "TSM_REDUNDANCY_LEVEL", TSM_TRASPORT_TYPE = "TSM_TRASPORT_TYPE",
                TSM_SIP_SERVER_IP = "TSM_SIP_SERVER_IP", tunnelEnabled = "tunnelEnabled",
                TSM_VPN_ENABLED = "TSM_VPN_ENABLED", TSM_VPN_CONFIG = "TSM_VPN_CONFIG",
                MuteSoundForIMAndSMSWhenViewing = "MuteSoundForIMAndSMSWhenViewing",
                MuteSoundForIMAndSMSWhenBusy = "MuteSoundForIMAndSMSWhenBusy",
                MuteSoundForIMAndSMSWhenOnThePhone = "MuteSoundForIMAndSMSWhenOnThePhone",
                MuteSoundForVoiceWhenBusy = "MuteSoundForVoiceWhenBusy",
                NewMessagePopupTimeout = "NewMessagePopupTimeout", EnableC2DSounds = "EnableC2DSounds",
                Ringtone = "Ringtone", NotificationTone = "NotificationTone", presenceState = "presenceState",
                pref_freetext = "pref_freetext", CallControlTerminal = "CallControlTerminal",
                ForwardUnconditionalNumber = "ForwardUnconditionalNumber", ForwardBusyNumber = "ForwardBusyNumber",
                ForwardNoReplyNumber = "ForwardNoReplyNumber", ForwardNoReplyDelay = "ForwardNoReplyDelay",
                UserName = "UserName", Password = "Password", RegistrarHost = "RegistrarHost",
                PublicIdentity = "PublicIdentity", AuthUserName = "AuthUserName", DisplayName = "DisplayName",
                RegistrarPort = "RegistrarPort", Transport = "Transport", UseEarlyIms = "UseEarlyIms",
                RegistrationTimeout = "RegistrationTimeout", UseStunForSip = "UseStunForSip",
                UseStunForIce = "UseStunForIce", UseTurnForIce = "UseTurnForIce", UseIce = "UseIce",
                StunServer = "StunServer", StunPort = "StunPort", StunUserName = "StunUserName",
                StunPassword = "StunPassword", UseSymetricRtp = "UseSymetricRtp", TerminalId = "TerminalId",
                AudioCodecs = "AudioCodecs", VideoCodecs = "VideoCodecs", Codecs = "Codecs", Video = "Video";
        }

        public const bool DEFAULT_ARE_MISSED_EVENTS = false;
        public const bool DEFAULT_CELLULAR_DATA = false;
        public const bool DEFAULT_AUTO_LOGIN = false;
        public const bool DEFAULT_VPN_TUNNEL_ENABLED = false;
        public const bool DEFAULT_ADDRESS_BOOK_SHOW_AVATARS = true;
        public const bool DEFAULT_ADDRESS_BOOK_CALL_ON_DOUBLE_CLICK = false;
        public const bool DEFAULT_CONTACTS_SHOW_AVATARS = true;
        public const bool DEFAULT_MINIMIZE_TO_NOTIFICATION = false;
        public const bool DEFAULT_EXIT_WITH_X = true;
        public const bool DEFAULT_AUTOSTART = false;
        public const bool DEFAULT_START_FOREGROUND = true;
        public const bool DEFAULT_MUTE_SOUND_FOR_IM_AND_SMS_WHEN_VIEWING = false;
        public const bool DEFAULT_MUTE_SOUND_FOR_IM_AND_SMS_WHEN_BUSY = false;
        public const bool DEFAULT_MUTE_SOUND_FOR_IM_AND_SMS_WHEN_ON_THE_PHONE = false;
        public const bool DEFAULT_MUTE_SOUND_FOR_VOICE_WHEN_BUSY = false;
        public const bool DEFAULT_NOTIFY_KEY_DOWN = false;
        public const bool DEFAULT_C2D_ENABLE = false;

        /// <summary>
        /// Accounts are numbered from 1.
        /// </summary>
        public const int DEFAULT_SELECTED_ACCOUNT = 1;
        /// <summary>
        /// Minutes of idle input before the user counts as away.
        /// </summary>
        public const int DEFAULT_AWAY_TIMEOUT_DELAY = 5;
        public const int DEFAULT_APPLICATION_VOLUME = 100;
        /// <summary>
        /// Seconds a new-message popup stays open.
        /// </summary>
        public const int DEFAULT_NEW_MESSAGE_POPUP_TIMEOUT = 10;
        public const int DEFAULT_CALL_FORWARD_NO_REPLY_DELAY = 1;

        /// <summary>
        /// Display names of the sounds (resource key without its prefix, "_" shown as " ").
        /// </summary>
        public const string DEFAULT_RINGTONE = "Classic Ring";
        public const string DEFAULT_NOTIFICATION_TONE = "Classic Notification";

        public const PresenceStatus DEFAULT_RCS_STATUS = PresenceStatus.Available;
    }
}
