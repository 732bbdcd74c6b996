using System;

namespace Infrastructure.Support
{
    /// <summary>
    /// Build settings and values from provisioning (written by LoginModule's Parse), read across the client.
    /// Provisioning fields start empty and are reset by Parse before each sign-in.
    /// </summary>
    public static class Constants
    {
        // Branding and build
        public static string AppName = "Drarator Phone W10";
        public static string CompanyName = "Drarator";
        /// <summary>
        /// Culture names offered in settings, separated by '|'; must contain en-US.
        /// </summary>
        public static string Languages = "en-US|de-DE|fr-FR|hr-HR";
        /// <summary>
        /// The single argument the watchdog passes when it restarts the client.
        /// </summary>
        public static string watchdogAutologin = "-watchdogautologin";
        /// <summary>
        /// An 8-character key encrypts the cached IDMS.xml; any other length keeps it plain.
        /// </summary>
        public static string xmlEncryptionKey = "Dr4r4t0r";
        /// <summary>
        /// Identifies this installation to the provisioning server.
        /// </summary>
        public static string UniqueUserId = MakeUniqueUserId();

        // Provisioning server
        /// <summary>
        /// A fixed provisioning URL; empty means the user types the server on the login screen.
        /// </summary>
        public static string IdmsServerProvision = string.Empty;
        public static string IdmsServer = string.Empty;
        public static string ForgottenPasswordLink = string.Empty;
        public static bool ConnectToServerAtStart = true;
        public static bool CheckCertificates = true;
        public static bool CellularSelectionPossible = true;
        public static bool CellularEnabled = true;
        public static bool SipAccountsSelection = true;
        public static bool SyncWithMicrosoftExchange = true;

        public static string InfoSupportLink = string.Empty;
        public static string FaqLink = string.Empty;
        public static string GuideLink = string.Empty;
        public static string EulaLink = string.Empty;
        public static string MarketingLink = string.Empty;

        // From provisioning
        /// <summary>
        /// The provisioned registrar; also the host the SIP core puts on bare numbers (UriUtils.DefaultRealm).
        /// </summary>
        public static string RegistrarHost
        {
            get { return _registrarHost; }
            set
            {
                _registrarHost = value ?? string.Empty;
                BogheCore.Utils.UriUtils.DefaultRealm = _registrarHost.Length > 0 ? _registrarHost : null;
            }
        }
        private static string _registrarHost = string.Empty;
        public static string avatarUrl = string.Empty;
        public static string wacUrl = string.Empty;
        public static string TestCallNumber = string.Empty;
        public static string CallCentreNumber = string.Empty;
        public static string AppVersion = string.Empty;
        public static string AppUpgradeLink = string.Empty;
        public static bool AppMandatoryUpgrade;
        public static string AdvertisementSource = string.Empty;
        public static bool AdvertisementEnabled;
        public static string WPAuthUrl = string.Empty;
        public static string WPLoginUrl = string.Empty;
        public static bool WPAccessEnabled;
        public static string TerminalID = string.Empty;
        public static bool isImEnabled;
        public static bool HdVideoEnabled;
        public static bool TestCallEnabled;
        public static bool AreCorporateContacts;
        /// <summary>
        /// How many favourites may be kept; -1 = no limit.
        /// </summary>
        public static int FavoritesLimit = -1;

        // Corporate directory (LDAP) settings
        public static string Server = string.Empty;
        public static string UserName = string.Empty;
        public static string UserPassword = string.Empty;
        public static string BaseDn = string.Empty;
        public static int MaxHits = 5;
        public static bool UseSsl;

        // LDAP attribute names for the contact fields
        public static string DisplayName = string.Empty;
        public static string FirstName = string.Empty;
        public static string LastName = string.Empty;
        public static string MiddleName = string.Empty;
        public static string Department = string.Empty;
        public static string WorkNumber = string.Empty;
        public static string ShortWorkNumber = string.Empty;
        public static string PhoneNumber = string.Empty;
        public static string ShortPhoneNumber = string.Empty;
        public static string Mail = string.Empty;
        public static string Title = string.Empty;
        public static string Avatar = string.Empty;
        public static string UniqueId = string.Empty;
        public static string PresenceId = string.Empty;

        private static string MakeUniqueUserId()
        {
            try
            {
                // Stable per machine and user, so the server sees the same id on every sign-in.
                string seed = Environment.MachineName + "|" + Environment.UserName;
                using (var md5 = System.Security.Cryptography.MD5.Create())
                {
                    return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(seed))).ToString();
                }
            }
            catch (Exception)
            {
                return Guid.NewGuid().ToString();
            }
        }
    }
}
