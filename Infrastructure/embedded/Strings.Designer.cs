// Hand-written designer class for embedded/Strings.resx (public, so views in other assemblies can use {x:Static}).
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Infrastructure.embedded
{
    /// <summary>
    /// The client's display texts (English); a Strings.&lt;culture&gt;.resx beside it would localize them for that culture.
    /// </summary>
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

        /// <summary>
        /// The culture the texts are read for; null = the thread's UI culture.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AddToContacts => ResourceManager.GetString("AddToContacts", resourceCulture);
        public static string AllCalls => ResourceManager.GetString("AllCalls", resourceCulture);
        public static string AnsweredElsewhere => ResourceManager.GetString("AnsweredElsewhere", resourceCulture);
        public static string ApplicationUpgrade => ResourceManager.GetString("ApplicationUpgrade", resourceCulture);
        public static string Available => ResourceManager.GetString("Available", resourceCulture);
        public static string Away => ResourceManager.GetString("Away", resourceCulture);
        public static string BuildDate => ResourceManager.GetString("BuildDate", resourceCulture);
        public static string Busy => ResourceManager.GetString("Busy", resourceCulture);
        public static string CallContinuity => ResourceManager.GetString("CallContinuity", resourceCulture);
        public static string CallNumber => ResourceManager.GetString("CallNumber", resourceCulture);
        public static string ChatAnonymousError => ResourceManager.GetString("ChatAnonymousError", resourceCulture);
        public static string Copyright => ResourceManager.GetString("Copyright", resourceCulture);
        public static string CorporateAddToFavourites => ResourceManager.GetString("CorporateAddToFavourites", resourceCulture);
        public static string CorporateContacts => ResourceManager.GetString("CorporateContacts", resourceCulture);
        public static string CorporateRemoveFromFavourites => ResourceManager.GetString("CorporateRemoveFromFavourites", resourceCulture);
        public static string DefaultFreeText => ResourceManager.GetString("DefaultFreeText", resourceCulture);
        public static string DefaultGroup => ResourceManager.GetString("DefaultGroup", resourceCulture);
        public static string DoNotDisturb => ResourceManager.GetString("DoNotDisturb", resourceCulture);
        public static string DurationUnavailable => ResourceManager.GetString("DurationUnavailable", resourceCulture);
        public static string ErrorChatDND => ResourceManager.GetString("ErrorChatDND", resourceCulture);
        public static string ErrorChatInvisible => ResourceManager.GetString("ErrorChatInvisible", resourceCulture);
        public static string ErrorChatOffline => ResourceManager.GetString("ErrorChatOffline", resourceCulture);
        public static string ErrorChatUnavailable => ResourceManager.GetString("ErrorChatUnavailable", resourceCulture);
        public static string ErrorDND => ResourceManager.GetString("ErrorDND", resourceCulture);
        public static string ErrorDisconnectDongle => ResourceManager.GetString("ErrorDisconnectDongle", resourceCulture);
        public static string ErrorMissingCredentials => ResourceManager.GetString("ErrorMissingCredentials", resourceCulture);
        public static string ErrorNoCameras => ResourceManager.GetString("ErrorNoCameras", resourceCulture);
        public static string ErrorNoConnectionToInternet => ResourceManager.GetString("ErrorNoConnectionToInternet", resourceCulture);
        public static string ErrorNoDestinationNumber => ResourceManager.GetString("ErrorNoDestinationNumber", resourceCulture);
        public static string ErrorServiceCannotBePerformed => ResourceManager.GetString("ErrorServiceCannotBePerformed", resourceCulture);
        public static string ErrorServiceCertificate => ResourceManager.GetString("ErrorServiceCertificate", resourceCulture);
        public static string Failed => ResourceManager.GetString("Failed", resourceCulture);
        public static string FavoritesLimitationNotice => ResourceManager.GetString("FavoritesLimitationNotice", resourceCulture);
        public static string FavouriteGroup => ResourceManager.GetString("FavouriteGroup", resourceCulture);
        public static string FileTransfer => ResourceManager.GetString("FileTransfer", resourceCulture);
        public static string FileTransferSizeToBig => ResourceManager.GetString("FileTransferSizeToBig", resourceCulture);
        public static string ForwardBusy => ResourceManager.GetString("ForwardBusy", resourceCulture);
        public static string ForwardNoReply => ResourceManager.GetString("ForwardNoReply", resourceCulture);
        public static string ForwardUnconditional => ResourceManager.GetString("ForwardUnconditional", resourceCulture);
        public static string Incoming => ResourceManager.GetString("Incoming", resourceCulture);
        public static string IncomingCalls => ResourceManager.GetString("IncomingCalls", resourceCulture);
        public static string InvalidNumber => ResourceManager.GetString("InvalidNumber", resourceCulture);
        public static string Invisible => ResourceManager.GetString("Invisible", resourceCulture);
        public static string LDAP_proxyError => ResourceManager.GetString("LDAP_proxyError", resourceCulture);
        public static string LocalCameraHDResolutionNo => ResourceManager.GetString("LocalCameraHDResolutionNo", resourceCulture);
        public static string LocalCameraHDResolutionYes => ResourceManager.GetString("LocalCameraHDResolutionYes", resourceCulture);
        public static string MakeRemoteCall => ResourceManager.GetString("MakeRemoteCall", resourceCulture);
        public static string MakeVideoCall => ResourceManager.GetString("MakeVideoCall", resourceCulture);
        public static string MakeVoiceCall => ResourceManager.GetString("MakeVoiceCall", resourceCulture);
        public static string MandatoryUpgrade => ResourceManager.GetString("MandatoryUpgrade", resourceCulture);
        public static string MessageBox_Confirmation => ResourceManager.GetString("MessageBox_Confirmation", resourceCulture);
        public static string MessageBox_DelCallsHistory => ResourceManager.GetString("MessageBox_DelCallsHistory", resourceCulture);
        public static string MessageBox_DelHistory => ResourceManager.GetString("MessageBox_DelHistory", resourceCulture);
        public static string MessageBox_DelIMHistory => ResourceManager.GetString("MessageBox_DelIMHistory", resourceCulture);
        public static string MessageBox_DelSMSHistory => ResourceManager.GetString("MessageBox_DelSMSHistory", resourceCulture);
        public static string Missed => ResourceManager.GetString("Missed", resourceCulture);
        public static string MissedCalls => ResourceManager.GetString("MissedCalls", resourceCulture);
        public static string MissingIdmsError => ResourceManager.GetString("MissingIdmsError", resourceCulture);
        public static string MissingIdmsErrorLong => ResourceManager.GetString("MissingIdmsErrorLong", resourceCulture);
        public static string Offline => ResourceManager.GetString("Offline", resourceCulture);
        public static string OnThePhone => ResourceManager.GetString("OnThePhone", resourceCulture);
        public static string OptionalUpgrade => ResourceManager.GetString("OptionalUpgrade", resourceCulture);
        public static string Other => ResourceManager.GetString("Other", resourceCulture);
        public static string Outgoing => ResourceManager.GetString("Outgoing", resourceCulture);
        public static string OutgoingCalls => ResourceManager.GetString("OutgoingCalls", resourceCulture);
        public static string PersonalContacts => ResourceManager.GetString("PersonalContacts", resourceCulture);
        public static string Rejected => ResourceManager.GetString("Rejected", resourceCulture);
        public static string ScreenHome_MenuServiceDND => ResourceManager.GetString("ScreenHome_MenuServiceDND", resourceCulture);
        public static string Search => ResourceManager.GetString("Search", resourceCulture);
        public static string SendInstantMessage => ResourceManager.GetString("SendInstantMessage", resourceCulture);
        public static string SendSMS => ResourceManager.GetString("SendSMS", resourceCulture);
        public static string SMS => ResourceManager.GetString("SMS", resourceCulture);
        public static string SortingAlphabet => ResourceManager.GetString("SortingAlphabet", resourceCulture);
        public static string SortingDepartment => ResourceManager.GetString("SortingDepartment", resourceCulture);
        public static string SortingEnterprise => ResourceManager.GetString("SortingEnterprise", resourceCulture);
        public static string SortingGroup => ResourceManager.GetString("SortingGroup", resourceCulture);
        public static string SortingStatus => ResourceManager.GetString("SortingStatus", resourceCulture);
        public static string SortingTitle => ResourceManager.GetString("SortingTitle", resourceCulture);
        public static string Unavailable => ResourceManager.GetString("Unavailable", resourceCulture);
        public static string WrongCredentials => ResourceManager.GetString("WrongCredentials", resourceCulture);
        public static string Ask => ResourceManager.GetString("Ask", resourceCulture);
        public static string Today => ResourceManager.GetString("Today", resourceCulture);
        public static string Yesterday => ResourceManager.GetString("Yesterday", resourceCulture);
        public static string NewMessageFrom => ResourceManager.GetString("NewMessageFrom", resourceCulture);
        public static string ChooseContact => ResourceManager.GetString("ChooseContact", resourceCulture);
        public static string HistoryEmpty => ResourceManager.GetString("HistoryEmpty", resourceCulture);
        public static string Delete => ResourceManager.GetString("Delete", resourceCulture);
        public static string Call => ResourceManager.GetString("Call", resourceCulture);
        public static string RemoteCall => ResourceManager.GetString("RemoteCall", resourceCulture);
        public static string Send => ResourceManager.GetString("Send", resourceCulture);
        public static string Name => ResourceManager.GetString("Name", resourceCulture);
        public static string WorkPhone => ResourceManager.GetString("WorkPhone", resourceCulture);
        public static string MobilePhone => ResourceManager.GetString("MobilePhone", resourceCulture);
        public static string HomePhone => ResourceManager.GetString("HomePhone", resourceCulture);
        public static string Cancel => ResourceManager.GetString("Cancel", resourceCulture);
        public static string OK => ResourceManager.GetString("OK", resourceCulture);
        public static string UICC => ResourceManager.GetString("UICC", resourceCulture);
        public static string MoodPlaceholder => ResourceManager.GetString("MoodPlaceholder", resourceCulture);
        public static string InfoAndSupport => ResourceManager.GetString("InfoAndSupport", resourceCulture);
        public static string FAQ => ResourceManager.GetString("FAQ", resourceCulture);
        public static string UserGuide => ResourceManager.GetString("UserGuide", resourceCulture);
        public static string EULA => ResourceManager.GetString("EULA", resourceCulture);
        public static string Marketing => ResourceManager.GetString("Marketing", resourceCulture);
        public static string CallCentre => ResourceManager.GetString("CallCentre", resourceCulture);
        public static string DeleteCallHistory => ResourceManager.GetString("DeleteCallHistory", resourceCulture);
        public static string DeleteSmsHistory => ResourceManager.GetString("DeleteSmsHistory", resourceCulture);
        public static string DeleteChatHistory => ResourceManager.GetString("DeleteChatHistory", resourceCulture);
        public static string DeleteEntireHistory => ResourceManager.GetString("DeleteEntireHistory", resourceCulture);
        public static string On => ResourceManager.GetString("On", resourceCulture);
        public static string ServicesSaved => ResourceManager.GetString("ServicesSaved", resourceCulture);
        public static string StartWithWindows => ResourceManager.GetString("StartWithWindows", resourceCulture);
        public static string AutoLogin => ResourceManager.GetString("AutoLogin", resourceCulture);
        public static string StartForeground => ResourceManager.GetString("StartForeground", resourceCulture);
        public static string MinimizeToNotification => ResourceManager.GetString("MinimizeToNotification", resourceCulture);
        public static string ExitWithX => ResourceManager.GetString("ExitWithX", resourceCulture);
        public static string Language => ResourceManager.GetString("Language", resourceCulture);
        public static string ShowAvatarsInsideAddressBook => ResourceManager.GetString("ShowAvatarsInsideAddressBook", resourceCulture);
        public static string CallOnDoubleClick => ResourceManager.GetString("CallOnDoubleClick", resourceCulture);
        public static string ShowAvatarsInsideContacts => ResourceManager.GetString("ShowAvatarsInsideContacts", resourceCulture);
        public static string MicrosoftExchange => ResourceManager.GetString("MicrosoftExchange", resourceCulture);
        public static string SyncWithExchange => ResourceManager.GetString("SyncWithExchange", resourceCulture);
        public static string ExchangeAccount => ResourceManager.GetString("ExchangeAccount", resourceCulture);
        public static string AwayAfter => ResourceManager.GetString("AwayAfter", resourceCulture);
        public static string MuteIMAndSMSWhenViewing => ResourceManager.GetString("MuteIMAndSMSWhenViewing", resourceCulture);
        public static string MuteIMAndSMSWhenBusy => ResourceManager.GetString("MuteIMAndSMSWhenBusy", resourceCulture);
        public static string MuteIMAndSMSWhenOnThePhone => ResourceManager.GetString("MuteIMAndSMSWhenOnThePhone", resourceCulture);
        public static string MuteVoiceWhenBusy => ResourceManager.GetString("MuteVoiceWhenBusy", resourceCulture);
        public static string NewMessagePopupTime => ResourceManager.GetString("NewMessagePopupTime", resourceCulture);
        public static string C2DEnable => ResourceManager.GetString("C2DEnable", resourceCulture);
        public static string C2DCall => ResourceManager.GetString("C2DCall", resourceCulture);
        public static string C2DKey => ResourceManager.GetString("C2DKey", resourceCulture);
        public static string C2DPressKeys => ResourceManager.GetString("C2DPressKeys", resourceCulture);
        public static string SoundOnKeyPress => ResourceManager.GetString("SoundOnKeyPress", resourceCulture);
        public static string Ringtone => ResourceManager.GetString("Ringtone", resourceCulture);
        public static string NotificationTone => ResourceManager.GetString("NotificationTone", resourceCulture);
        public static string ApplicationVolume => ResourceManager.GetString("ApplicationVolume", resourceCulture);
        public static string Speaker => ResourceManager.GetString("Speaker", resourceCulture);
        public static string TestSpeaker => ResourceManager.GetString("TestSpeaker", resourceCulture);
        public static string MicrophoneLevel => ResourceManager.GetString("MicrophoneLevel", resourceCulture);
        public static string Microphone => ResourceManager.GetString("Microphone", resourceCulture);
        public static string TestCall => ResourceManager.GetString("TestCall", resourceCulture);
        public static string VideoPreview => ResourceManager.GetString("VideoPreview", resourceCulture);
        public static string IncomingVideo => ResourceManager.GetString("IncomingVideo", resourceCulture);
        public static string AlwaysAccept => ResourceManager.GetString("AlwaysAccept", resourceCulture);
        public static string NeverAccept => ResourceManager.GetString("NeverAccept", resourceCulture);
        public static string Save => ResourceManager.GetString("Save", resourceCulture);
        public static string SettingsSaved => ResourceManager.GetString("SettingsSaved", resourceCulture);
        public static string Keypad => ResourceManager.GetString("Keypad", resourceCulture);
        public static string Contacts => ResourceManager.GetString("Contacts", resourceCulture);
        public static string History => ResourceManager.GetString("History", resourceCulture);
        public static string Chats => ResourceManager.GetString("Chats", resourceCulture);
        public static string Settings => ResourceManager.GetString("Settings", resourceCulture);
        public static string Exit => ResourceManager.GetString("Exit", resourceCulture);
        public static string OnHold => ResourceManager.GetString("OnHold", resourceCulture);
        public static string InCall => ResourceManager.GetString("InCall", resourceCulture);
    }
}
