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
    }
}
