// Hand-written designer class for embedded/Strings.resx (public, so views in other assemblies can use {x:Static}).
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Infrastructure.embedded
{
    /// <summary>The client's display texts (English); a Strings.&lt;culture&gt;.resx beside it would localize them for that culture.</summary>
    public class Strings
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Strings() { }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Infrastructure.embedded.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>The culture the texts are read for; null = the thread's UI culture.</summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>"Add to contacts"</summary>
        public static string AddToContacts => ResourceManager.GetString("AddToContacts", resourceCulture);

        /// <summary>"All calls"</summary>
        public static string AllCalls => ResourceManager.GetString("AllCalls", resourceCulture);

        /// <summary>"Answered elsewhere"</summary>
        public static string AnsweredElsewhere => ResourceManager.GetString("AnsweredElsewhere", resourceCulture);

        /// <summary>"Version {0} of the application is available. Open the download page?"</summary>
        public static string ApplicationUpgrade => ResourceManager.GetString("ApplicationUpgrade", resourceCulture);

        /// <summary>"Available"</summary>
        public static string Available => ResourceManager.GetString("Available", resourceCulture);

        /// <summary>"Away"</summary>
        public static string Away => ResourceManager.GetString("Away", resourceCulture);

        /// <summary>"Build date"</summary>
        public static string BuildDate => ResourceManager.GetString("BuildDate", resourceCulture);

        /// <summary>"Busy"</summary>
        public static string Busy => ResourceManager.GetString("Busy", resourceCulture);

        /// <summary>"Call continuity"</summary>
        public static string CallContinuity => ResourceManager.GetString("CallContinuity", resourceCulture);

        /// <summary>"Enter a number"</summary>
        public static string CallNumber => ResourceManager.GetString("CallNumber", resourceCulture);

        /// <summary>"Messages cannot be sent to an anonymous party."</summary>
        public static string ChatAnonymousError => ResourceManager.GetString("ChatAnonymousError", resourceCulture);

        /// <summary>"Copyright © {0}. All rights reserved."</summary>
        public static string Copyright => ResourceManager.GetString("Copyright", resourceCulture);

        /// <summary>"Add to favourites"</summary>
        public static string CorporateAddToFavourites => ResourceManager.GetString("CorporateAddToFavourites", resourceCulture);

        /// <summary>"Corporate contacts"</summary>
        public static string CorporateContacts => ResourceManager.GetString("CorporateContacts", resourceCulture);

        /// <summary>"Remove from favourites"</summary>
        public static string CorporateRemoveFromFavourites => ResourceManager.GetString("CorporateRemoveFromFavourites", resourceCulture);

        /// <summary>""</summary>
        public static string DefaultFreeText => ResourceManager.GetString("DefaultFreeText", resourceCulture);

        /// <summary>"Contacts"</summary>
        public static string DefaultGroup => ResourceManager.GetString("DefaultGroup", resourceCulture);

        /// <summary>"Do not disturb"</summary>
        public static string DoNotDisturb => ResourceManager.GetString("DoNotDisturb", resourceCulture);

        /// <summary>"Duration unavailable"</summary>
        public static string DurationUnavailable => ResourceManager.GetString("DurationUnavailable", resourceCulture);

        /// <summary>"The contact does not want to be disturbed."</summary>
        public static string ErrorChatDND => ResourceManager.GetString("ErrorChatDND", resourceCulture);

        /// <summary>"The contact is not available for messages."</summary>
        public static string ErrorChatInvisible => ResourceManager.GetString("ErrorChatInvisible", resourceCulture);

        /// <summary>"The contact is offline."</summary>
        public static string ErrorChatOffline => ResourceManager.GetString("ErrorChatOffline", resourceCulture);

        /// <summary>"The contact is away."</summary>
        public static string ErrorChatUnavalible => ResourceManager.GetString("ErrorChatUnavalible", resourceCulture);

        /// <summary>"Do not disturb could not be changed."</summary>
        public static string ErrorDND => ResourceManager.GetString("ErrorDND", resourceCulture);

        /// <summary>"Disconnect the mobile broadband connection, or allow cellular data, to log in."</summary>
        public static string ErrorDisconectDongle => ResourceManager.GetString("ErrorDisconectDongle", resourceCulture);

        /// <summary>"Enter the user name, the password and the server."</summary>
        public static string ErrorMissingCredentials => ResourceManager.GetString("ErrorMissingCredentials", resourceCulture);

        /// <summary>"No camera was found."</summary>
        public static string ErrorNoCameras => ResourceManager.GetString("ErrorNoCameras", resourceCulture);

        /// <summary>"There is no connection to the Internet."</summary>
        public static string ErrorNoConnectionToInternet => ResourceManager.GetString("ErrorNoConnectionToInternet", resourceCulture);

        /// <summary>"Enter the number to forward calls to."</summary>
        public static string ErrorNoDestinationNumber => ResourceManager.GetString("ErrorNoDestinationNumber", resourceCulture);

        /// <summary>"The service cannot be performed."</summary>
        public static string ErrorServiceCannotBePerformed => ResourceManager.GetString("ErrorServiceCannotBePerformed", resourceCulture);

        /// <summary>"The server&#x27;s certificate is not valid."</summary>
        public static string ErrorServiceCertificate => ResourceManager.GetString("ErrorServiceCertificate", resourceCulture);

        /// <summary>"Failed"</summary>
        public static string Failed => ResourceManager.GetString("Failed", resourceCulture);

        /// <summary>"You can have at most {0} favourites."</summary>
        public static string FavoritesLimitationNotice => ResourceManager.GetString("FavoritesLimitationNotice", resourceCulture);

        /// <summary>"Favourites"</summary>
        public static string FavouriteGroup => ResourceManager.GetString("FavouriteGroup", resourceCulture);

        /// <summary>"File transfer"</summary>
        public static string FileTransfer => ResourceManager.GetString("FileTransfer", resourceCulture);

        /// <summary>"The file is too big to send."</summary>
        public static string FileTransferSizeToBig => ResourceManager.GetString("FileTransferSizeToBig", resourceCulture);

        /// <summary>"Forward when busy"</summary>
        public static string ForwardBusy => ResourceManager.GetString("ForwardBusy", resourceCulture);

        /// <summary>"Forward when not answered"</summary>
        public static string ForwardNoReply => ResourceManager.GetString("ForwardNoReply", resourceCulture);

        /// <summary>"Forward all calls"</summary>
        public static string ForwardUnconditional => ResourceManager.GetString("ForwardUnconditional", resourceCulture);

        /// <summary>"Incoming"</summary>
        public static string Incoming => ResourceManager.GetString("Incoming", resourceCulture);

        /// <summary>"Incoming calls"</summary>
        public static string IncomingCalls => ResourceManager.GetString("IncomingCalls", resourceCulture);

        /// <summary>"Invalid number"</summary>
        public static string InvalidNumber => ResourceManager.GetString("InvalidNumber", resourceCulture);

        /// <summary>"Invisible"</summary>
        public static string Invisible => ResourceManager.GetString("Invisible", resourceCulture);

        /// <summary>"The corporate directory cannot be reached."</summary>
        public static string LDAP_proxyError => ResourceManager.GetString("LDAP_proxyError", resourceCulture);

        /// <summary>"The camera does not support HD resolution."</summary>
        public static string LocalCameraHDResolutionNo => ResourceManager.GetString("LocalCameraHDResolutionNo", resourceCulture);

        /// <summary>"The camera supports HD resolution."</summary>
        public static string LocalCameraHDResolutionYes => ResourceManager.GetString("LocalCameraHDResolutionYes", resourceCulture);

        /// <summary>"Call from desk phone"</summary>
        public static string MakeRemoteCall => ResourceManager.GetString("MakeRemoteCall", resourceCulture);

        /// <summary>"Video call"</summary>
        public static string MakeVideoCall => ResourceManager.GetString("MakeVideoCall", resourceCulture);

        /// <summary>"Voice call"</summary>
        public static string MakeVoiceCall => ResourceManager.GetString("MakeVoiceCall", resourceCulture);

        /// <summary>"Mandatory upgrade"</summary>
        public static string MandatoryUpgrade => ResourceManager.GetString("MandatoryUpgrade", resourceCulture);

        /// <summary>"Confirmation"</summary>
        public static string MessageBox_Confirmation => ResourceManager.GetString("MessageBox_Confirmation", resourceCulture);

        /// <summary>"Delete the call history?"</summary>
        public static string MessageBox_DelCallsHistory => ResourceManager.GetString("MessageBox_DelCallsHistory", resourceCulture);

        /// <summary>"Delete the whole history?"</summary>
        public static string MessageBox_DelHistory => ResourceManager.GetString("MessageBox_DelHistory", resourceCulture);

        /// <summary>"Delete the instant message history?"</summary>
        public static string MessageBox_DelIMHistory => ResourceManager.GetString("MessageBox_DelIMHistory", resourceCulture);

        /// <summary>"Delete the SMS history?"</summary>
        public static string MessageBox_DelSMSHistory => ResourceManager.GetString("MessageBox_DelSMSHistory", resourceCulture);

        /// <summary>"Missed"</summary>
        public static string Missed => ResourceManager.GetString("Missed", resourceCulture);

        /// <summary>"Missed calls"</summary>
        public static string MissedCalls => ResourceManager.GetString("MissedCalls", resourceCulture);

        /// <summary>"Server missing"</summary>
        public static string MissingIdmsError => ResourceManager.GetString("MissingIdmsError", resourceCulture);

        /// <summary>"Enter the provisioning server address first."</summary>
        public static string MissingIdmsErrorLong => ResourceManager.GetString("MissingIdmsErrorLong", resourceCulture);

        /// <summary>"Offline"</summary>
        public static string Offline => ResourceManager.GetString("Offline", resourceCulture);

        /// <summary>"On the phone"</summary>
        public static string OnThePhone => ResourceManager.GetString("OnThePhone", resourceCulture);

        /// <summary>"Upgrade available"</summary>
        public static string OptionalUpgrade => ResourceManager.GetString("OptionalUpgrade", resourceCulture);

        /// <summary>"Other"</summary>
        public static string Other => ResourceManager.GetString("Other", resourceCulture);

        /// <summary>"Outgoing"</summary>
        public static string Outgoing => ResourceManager.GetString("Outgoing", resourceCulture);

        /// <summary>"Outgoing calls"</summary>
        public static string OutgoingCalls => ResourceManager.GetString("OutgoingCalls", resourceCulture);

        /// <summary>"Personal contacts"</summary>
        public static string PersonalContacts => ResourceManager.GetString("PersonalContacts", resourceCulture);

        /// <summary>"Rejected"</summary>
        public static string Rejected => ResourceManager.GetString("Rejected", resourceCulture);

        /// <summary>"Do not disturb"</summary>
        public static string ScreenHome_MenuServiceDND => ResourceManager.GetString("ScreenHome_MenuServiceDND", resourceCulture);

        /// <summary>"Search"</summary>
        public static string Search => ResourceManager.GetString("Search", resourceCulture);

        /// <summary>"Send instant message"</summary>
        public static string SendInstantMessage => ResourceManager.GetString("SendInstantMessage", resourceCulture);

        /// <summary>"Send SMS"</summary>
        public static string SendSMS => ResourceManager.GetString("SendSMS", resourceCulture);

        /// <summary>"SMS"</summary>
        public static string SMS => ResourceManager.GetString("SMS", resourceCulture);

        /// <summary>"Alphabetical"</summary>
        public static string SortingAlphabet => ResourceManager.GetString("SortingAlphabet", resourceCulture);

        /// <summary>"Department"</summary>
        public static string SortingDepartment => ResourceManager.GetString("SortingDepartment", resourceCulture);

        /// <summary>"Company"</summary>
        public static string SortingEnterprise => ResourceManager.GetString("SortingEnterprise", resourceCulture);

        /// <summary>"Group"</summary>
        public static string SortingGroup => ResourceManager.GetString("SortingGroup", resourceCulture);

        /// <summary>"Status"</summary>
        public static string SortingStatus => ResourceManager.GetString("SortingStatus", resourceCulture);

        /// <summary>"Title"</summary>
        public static string SortingTitle => ResourceManager.GetString("SortingTitle", resourceCulture);

        /// <summary>"Unavailable"</summary>
        public static string Unavailable => ResourceManager.GetString("Unavailable", resourceCulture);

        /// <summary>"Wrong user name or password."</summary>
        public static string WrongCredentials => ResourceManager.GetString("WrongCredentials", resourceCulture);

        /// <summary>"Ask every time"</summary>
        public static string Ask => ResourceManager.GetString("Ask", resourceCulture);

        /// <summary>"Today"</summary>
        public static string Today => ResourceManager.GetString("Today", resourceCulture);

        /// <summary>"Yesterday"</summary>
        public static string Yesterday => ResourceManager.GetString("Yesterday", resourceCulture);

        /// <summary>"New message from {0}"</summary>
        public static string NewMessageFrom => ResourceManager.GetString("NewMessageFrom", resourceCulture);

        /// <summary>"Choose a contact"</summary>
        public static string ChooseContact => ResourceManager.GetString("ChooseContact", resourceCulture);

        /// <summary>"The history is empty."</summary>
        public static string HistoryEmpty => ResourceManager.GetString("HistoryEmpty", resourceCulture);

        /// <summary>"Delete"</summary>
        public static string Delete => ResourceManager.GetString("Delete", resourceCulture);

        /// <summary>"Call"</summary>
        public static string Call => ResourceManager.GetString("Call", resourceCulture);

        /// <summary>"Remote call"</summary>
        public static string RemoteCall => ResourceManager.GetString("RemoteCall", resourceCulture);

        /// <summary>"Send"</summary>
        public static string Send => ResourceManager.GetString("Send", resourceCulture);

        /// <summary>"Name"</summary>
        public static string Name => ResourceManager.GetString("Name", resourceCulture);

        /// <summary>"Work phone"</summary>
        public static string WorkPhone => ResourceManager.GetString("WorkPhone", resourceCulture);

        /// <summary>"Mobile phone"</summary>
        public static string MobilePhone => ResourceManager.GetString("MobilePhone", resourceCulture);

        /// <summary>"Home phone"</summary>
        public static string HomePhone => ResourceManager.GetString("HomePhone", resourceCulture);

        /// <summary>"Cancel"</summary>
        public static string Cancel => ResourceManager.GetString("Cancel", resourceCulture);

        /// <summary>"OK"</summary>
        public static string OK => ResourceManager.GetString("OK", resourceCulture);

        /// <summary>"UICC"</summary>
        public static string UICC => ResourceManager.GetString("UICC", resourceCulture);

        /// <summary>"Set your mood message"</summary>
        public static string MoodPlaceholder => ResourceManager.GetString("MoodPlaceholder", resourceCulture);

        /// <summary>"Info and support"</summary>
        public static string InfoAndSupport => ResourceManager.GetString("InfoAndSupport", resourceCulture);

        /// <summary>"FAQ"</summary>
        public static string FAQ => ResourceManager.GetString("FAQ", resourceCulture);

        /// <summary>"User guide"</summary>
        public static string UserGuide => ResourceManager.GetString("UserGuide", resourceCulture);

        /// <summary>"EULA"</summary>
        public static string EULA => ResourceManager.GetString("EULA", resourceCulture);

        /// <summary>"Marketing"</summary>
        public static string Marketing => ResourceManager.GetString("Marketing", resourceCulture);

        /// <summary>"Call the call centre"</summary>
        public static string CallCentre => ResourceManager.GetString("CallCentre", resourceCulture);

        /// <summary>"Delete call history"</summary>
        public static string DeleteCallHistory => ResourceManager.GetString("DeleteCallHistory", resourceCulture);

        /// <summary>"Delete SMS history"</summary>
        public static string DeleteSmsHistory => ResourceManager.GetString("DeleteSmsHistory", resourceCulture);

        /// <summary>"Delete chat history"</summary>
        public static string DeleteChatHistory => ResourceManager.GetString("DeleteChatHistory", resourceCulture);

        /// <summary>"Delete entire history"</summary>
        public static string DeleteEntireHistory => ResourceManager.GetString("DeleteEntireHistory", resourceCulture);

        /// <summary>"On"</summary>
        public static string On => ResourceManager.GetString("On", resourceCulture);

        /// <summary>"The services are saved."</summary>
        public static string ServicesSaved => ResourceManager.GetString("ServicesSaved", resourceCulture);

        /// <summary>"Start with Windows"</summary>
        public static string StartWithWindows => ResourceManager.GetString("StartWithWindows", resourceCulture);

        /// <summary>"Log in automatically"</summary>
        public static string AutoLogin => ResourceManager.GetString("AutoLogin", resourceCulture);

        /// <summary>"Start in the foreground"</summary>
        public static string StartForeground => ResourceManager.GetString("StartForeground", resourceCulture);

        /// <summary>"Minimise to the notification area"</summary>
        public static string MinimizeToNotification => ResourceManager.GetString("MinimizeToNotification", resourceCulture);

        /// <summary>"Exit when the window is closed"</summary>
        public static string ExitWithX => ResourceManager.GetString("ExitWithX", resourceCulture);

        /// <summary>"Language"</summary>
        public static string Language => ResourceManager.GetString("Language", resourceCulture);

        /// <summary>"Show pictures in the corporate contacts"</summary>
        public static string ShowAvatarsInsideAddressBook => ResourceManager.GetString("ShowAvatarsInsideAddressBook", resourceCulture);

        /// <summary>"Call corporate contacts on double click"</summary>
        public static string CallOnDoubleClick => ResourceManager.GetString("CallOnDoubleClick", resourceCulture);

        /// <summary>"Show pictures in the personal contacts"</summary>
        public static string ShowAvatarsInsideContacts => ResourceManager.GetString("ShowAvatarsInsideContacts", resourceCulture);

        /// <summary>"Microsoft Exchange"</summary>
        public static string MicrosoftExchange => ResourceManager.GetString("MicrosoftExchange", resourceCulture);

        /// <summary>"Sync the personal contacts with Exchange"</summary>
        public static string SyncWithExchange => ResourceManager.GetString("SyncWithExchange", resourceCulture);

        /// <summary>"Exchange account"</summary>
        public static string ExchangeAccount => ResourceManager.GetString("ExchangeAccount", resourceCulture);

        /// <summary>"Away after (minutes)"</summary>
        public static string AwayAfter => ResourceManager.GetString("AwayAfter", resourceCulture);

        /// <summary>"No message sound for the conversation on screen"</summary>
        public static string MuteIMAndSMSWhenViewing => ResourceManager.GetString("MuteIMAndSMSWhenViewing", resourceCulture);

        /// <summary>"No message sound when busy"</summary>
        public static string MuteIMAndSMSWhenBusy => ResourceManager.GetString("MuteIMAndSMSWhenBusy", resourceCulture);

        /// <summary>"No message sound during a call"</summary>
        public static string MuteIMAndSMSWhenOnThePhone => ResourceManager.GetString("MuteIMAndSMSWhenOnThePhone", resourceCulture);

        /// <summary>"No ringing when busy"</summary>
        public static string MuteVoiceWhenBusy => ResourceManager.GetString("MuteVoiceWhenBusy", resourceCulture);

        /// <summary>"New message popup shown for (seconds)"</summary>
        public static string NewMessagePopupTime => ResourceManager.GetString("NewMessagePopupTime", resourceCulture);

        /// <summary>"Click to dial: call the number in the clipboard with a key"</summary>
        public static string C2DEnable => ResourceManager.GetString("C2DEnable", resourceCulture);

        /// <summary>"Click-to-dial call"</summary>
        public static string C2DCall => ResourceManager.GetString("C2DCall", resourceCulture);

        /// <summary>"Click-to-dial key"</summary>
        public static string C2DKey => ResourceManager.GetString("C2DKey", resourceCulture);

        /// <summary>"Click the box, then press the keys:"</summary>
        public static string C2DPressKeys => ResourceManager.GetString("C2DPressKeys", resourceCulture);

        /// <summary>"Sound on key press"</summary>
        public static string SoundOnKeyPress => ResourceManager.GetString("SoundOnKeyPress", resourceCulture);

        /// <summary>"Ringtone"</summary>
        public static string Ringtone => ResourceManager.GetString("Ringtone", resourceCulture);

        /// <summary>"Notification tone"</summary>
        public static string NotificationTone => ResourceManager.GetString("NotificationTone", resourceCulture);

        /// <summary>"Application volume"</summary>
        public static string ApplicationVolume => ResourceManager.GetString("ApplicationVolume", resourceCulture);

        /// <summary>"Speaker"</summary>
        public static string Speaker => ResourceManager.GetString("Speaker", resourceCulture);

        /// <summary>"Test the speaker"</summary>
        public static string TestSpeaker => ResourceManager.GetString("TestSpeaker", resourceCulture);

        /// <summary>"Microphone level"</summary>
        public static string MicrophoneLevel => ResourceManager.GetString("MicrophoneLevel", resourceCulture);

        /// <summary>"Microphone"</summary>
        public static string Microphone => ResourceManager.GetString("Microphone", resourceCulture);

        /// <summary>"Test call"</summary>
        public static string TestCall => ResourceManager.GetString("TestCall", resourceCulture);

        /// <summary>"Video preview"</summary>
        public static string VideoPreview => ResourceManager.GetString("VideoPreview", resourceCulture);

        /// <summary>"Incoming video"</summary>
        public static string IncomingVideo => ResourceManager.GetString("IncomingVideo", resourceCulture);

        /// <summary>"Always accept"</summary>
        public static string AlwaysAccept => ResourceManager.GetString("AlwaysAccept", resourceCulture);

        /// <summary>"Never accept"</summary>
        public static string NeverAccept => ResourceManager.GetString("NeverAccept", resourceCulture);

        /// <summary>"Save"</summary>
        public static string Save => ResourceManager.GetString("Save", resourceCulture);

        /// <summary>"The settings are saved."</summary>
        public static string SettingsSaved => ResourceManager.GetString("SettingsSaved", resourceCulture);

        /// <summary>"Keypad"</summary>
        public static string Keypad => ResourceManager.GetString("Keypad", resourceCulture);

        /// <summary>"Contacts"</summary>
        public static string Contacts => ResourceManager.GetString("Contacts", resourceCulture);

        /// <summary>"History"</summary>
        public static string History => ResourceManager.GetString("History", resourceCulture);

        /// <summary>"Chats"</summary>
        public static string Chats => ResourceManager.GetString("Chats", resourceCulture);

        /// <summary>"Settings"</summary>
        public static string Settings => ResourceManager.GetString("Settings", resourceCulture);

        /// <summary>"Exit"</summary>
        public static string Exit => ResourceManager.GetString("Exit", resourceCulture);

        /// <summary>"On hold"</summary>
        public static string OnHold => ResourceManager.GetString("OnHold", resourceCulture);

        /// <summary>"In call"</summary>
        public static string InCall => ResourceManager.GetString("InCall", resourceCulture);
    }
}
