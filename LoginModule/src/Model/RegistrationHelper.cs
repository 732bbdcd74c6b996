/*
 * Loads the IDMS provisioning XML, turns it into accounts and SIP services, and registers one of
 * them. The XML comes either from a server response (ConnectToIdms runs SendIdmsRequest on a task)
 * or from a cached IDMS.xml file (ConnectWithoutIdms), falling back to a built-in resource. The
 * file may be encrypted with an 8-character key. Both paths fill _resultXml, which
 * PrepareDataAndEstablishConnection then reads to build the lists, publish them to the shared
 * Win32ServiceManager, set codec priorities, call RegisterAccounts and start an hourly-throttled
 * LDAP refresh of corporate contacts. One of the load methods must therefore run before
 * PrepareDataAndEstablishConnection. RegisterAccounts offers app upgrades, may hand the account
 * choice to a popup, and otherwise keeps only the selected account and starts and registers it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

using BogheCore.Model;
using static BogheCore.Model.Configuration;
using BogheCore.Services;
using BogheCore.Services.Impl;
using BogheCore.Utils;
using Infrastructure;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Popups;
using Infrastructure.Support;
using Infrastructure.Support.Openvpn;
using Infrastructure.Services.Impl;
using Prism.Events;

using org.doubango.tinyWRAP;

using embedded = Infrastructure.embedded;

using Infrastructure.Properties;

using log4net;

using LoginModule.ViewModels;
using LoginModule.Views;

namespace LoginModule.Model
{
    public class RegistrationHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RegistrationHelper));

        /// <summary>
        /// Both lists start as the shared manager's collections and are replaced by new lists in
        /// PrepareDataAndEstablishConnection. These same references are assigned to
        /// Win32ServiceManager before RegisterAccounts removes entries from them by index.
        /// </summary>
        private List<IAccount> _accountServiceCollection;
        private List<ISipService> _sipServiceCollection;
        /// <summary>
        /// Static, so it is shared by all instances. It holds the account count found in the IDMS
        /// document and bounds the trimming loop in RegisterAccounts.
        /// </summary>
        internal static int NumOfSipServices;
        /// <summary>
        /// Set to 1 once registration proceeds, because only one SIP service is kept active.
        /// </summary>
        internal static int NumOfActiveSipServices;

        /// <summary>
        /// Created empty here; this class only passes it to the parser's UpdateIdmsPreferences.
        /// </summary>
        private readonly List<string> _serverCodecs;

        private readonly IConfigurationService _configurationService;
        /// <summary>
        /// Static and initially DateTime.MinValue, so the first UpdateCorporateContacts call always
        /// runs. After that, calls within an hour of the last run are skipped across all instances.
        /// </summary>
        private static DateTime _lastCorporateContactUpdateTime;

        /// <summary>
        /// Shared state between the load methods and PrepareDataAndEstablishConnection.
        /// SendIdmsRequest writes it on the task started by ConnectToIdms, not on the caller's
        /// thread.
        /// </summary>
        private readonly XmlDocument _resultXml = new XmlDocument();
        private readonly Parse _parser;
        private readonly CodecHelper _codecHelper;
        private readonly Win32ServiceManager _serviceManager;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Captures the Win32ServiceManager singleton together with its current configuration
        /// service and account and SIP collections.
        /// </summary>
        public RegistrationHelper(Parse parser, CodecHelper codecHelper, IEventAggregator eventAggregator)
        {
            _parser = parser;
            _serverCodecs = new List<string>();
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            _codecHelper = codecHelper;
            _accountServiceCollection = Win32ServiceManager.SharedManager.AccountServiceCollection;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
            _serviceManager = Win32ServiceManager.SharedManager;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Loads _resultXml from the cached IDMS.xml without contacting the server. With an
        /// 8-character key the file is read as an encrypted, XML-serialized string; if that fails,
        /// the same file is reread as plain XML. If every read fails, for example because the file
        /// is missing, the built-in Resources.IDMS document is loaded and written back as the new
        /// cache.
        /// </summary>
        public void ConnectWithoutIdms()
        {
            try
            {
                // The encrypted path is taken only when the key is exactly 8 characters. An empty
                // key or any other length treats the file as plain XML.
                if (!String.IsNullOrEmpty(Constants.xmlEncryptionKey) && Constants.xmlEncryptionKey.Length == 8)
                {
                    // Opened outside the inner try so that both the success path and the fallback
                    // close it before the file is reopened by path. If the file does not exist,
                    // this constructor throws to the outer catch.
                    var fs = new FileStream(_configurationService.GetFullPath("IDMS.xml"), FileMode.Open, FileAccess.Read);
                    try
                    {
                        using (var sr = EncryptionUtils.GetDecryptedXmlStream(fs, Constants.xmlEncryptionKey))
                        {
                            // The cache stores the XML text wrapped as a serialized string, so it
                            // is deserialized to a string first and then parsed as XML.
                            var xs = new XmlSerializer(typeof(string));
                            var IDMS = xs.Deserialize(sr) as string;
                            _resultXml.LoadXml(IDMS);
                        }
                        fs.Close();
                    }
                    catch (Exception) //maybe it was encrypted with key of another client
                    {
                        // If decryption, deserialization or parsing fails, the stream is closed
                        // and the same file is read as unencrypted XML. A failure here also goes
                        // to the outer catch.
                        fs.Close();
                        _resultXml.Load(_configurationService.GetFullPath("IDMS.xml"));
                    }
                }
                else
                {
                    _resultXml.Load(_configurationService.GetFullPath("IDMS.xml"));
                }
            }
            catch (Exception e)
            {
                try
                {
                    // Reached when the file is missing or unreadable in either form; the embedded
                    // default document replaces it in memory and on disk.
                    _resultXml.LoadXml(Resources.IDMS);
                    if (!String.IsNullOrEmpty(Constants.xmlEncryptionKey) && Constants.xmlEncryptionKey.Length == 8)
                    {
                        // Writes the default in the same encrypted serialized-string form that the
                        // read path above expects.
                        using (var s = EncryptionUtils.GetEncryptedXmlStream(_configurationService.GetFullPath("IDMS.xml"), Constants.xmlEncryptionKey))
                        {
                            var xs = new XmlSerializer(typeof(string));
                            xs.Serialize(s, Resources.IDMS);
                            s.Flush();
                            s.Close();
                        }
                    }
                    else
                    {
                        // Without a usable key, the default is cached as plain XML.
                        _resultXml.Save(_configurationService.GetFullPath("IDMS.xml"));
                    }
                }
                catch (Exception ex)
                {
                    // If even the default cannot be loaded or saved, the error is logged and a
                    // message box shown; the method still returns normally without rethrowing.
                    Log.Error("ConnectWithoutIdms. Invalid XML: " + ex.ToString());
                    MyMessageBox.Show(embedded.Strings.MessageBox_Confirmation, embedded.Strings.ErrorServiceCannotBePerformed,
                                      MessageBoxButton.OK, MyMessageBox.MessageBoxImage.None);
                }
                // The original read failure is logged only at debug level, after the fallback has
                // run.
                Log.Debug("ConnectWithoutIdms: " + e);
            }
        }

        public Task<string> ConnectToIdms(string username, string password)
        {
            // Starts SendIdmsRequest through Task.Factory.StartNew so the caller can await it. The
            // result is an empty string on success or a user-facing error message, and _resultXml
            // is updated as a side effect.
            return Task.Factory.StartNew(() => { return SendIdmsRequest(username, password); });
        }

        /// <summary>
        /// Does nothing while an OpenVPN connection is being established, or when the document
        /// yields no accounts. Otherwise it builds one Account and one SipService per account,
        /// publishes them, applies IDMS preferences and codec priorities, registers, and refreshes
        /// corporate contacts.
        /// </summary>
        public void PrepareDataAndEstablishConnection(Boolean AutoLogin, Boolean LoginDone)
        {
            if (OpenVpnManager.Instance.IsEstablishing())
            {
                return;
            }

            // The static count is set before the zero check, so a document with no accounts leaves
            // NumOfSipServices at 0 and the existing lists untouched.
            NumOfSipServices = _parser.SetNumberOfAccounts(_resultXml);
            if (NumOfSipServices == 0)
            {
                return;
            }

            _accountServiceCollection = new List<IAccount>();
            _sipServiceCollection = new List<ISipService>();
            // One-based: 1 means index 0 of the lists built below. RegisterAccounts reads this
            // entry back to choose which account to keep.
            _configurationService.Set(ConfFolder.GUI, ConfEntry.selectedAccount, 1);

            // Index i ties each Account to the SipService at the same position. RegisterAccounts
            // relies on this pairing when it removes the same index from both lists.
            for (var i = 0; i < NumOfSipServices; i++)
            {
                _accountServiceCollection.Add(new Account(i, _eventAggregator));
                _sipServiceCollection.Add(new SipService(_serviceManager, true, i));
            }
            // The SIP services are published before ContactService.StartWithSip runs. The account
            // list is published only after the parser has updated it.
            Win32ServiceManager.SharedManager.SipServiceCollection = _sipServiceCollection;
            Win32ServiceManager.SharedManager.ContactService.StartWithSip();
            Log.Info("Number of Accounts = " + _accountServiceCollection.Count);
            Log.Info("Number of SipServices = " + _sipServiceCollection.Count);
            // The parser returns the list to use, which replaces the local one. RegisterAccounts
            // later assumes it still has NumOfSipServices entries in the same order as the SIP
            // services.
            _accountServiceCollection = _parser.UpdateIdmsPreferences(_resultXml, _serverCodecs, _accountServiceCollection);
            Win32ServiceManager.SharedManager.AccountServiceCollection = _accountServiceCollection;

            _codecHelper.SetCodecsPriority(NumOfSipServices);
            // retry is false, so the upgrade check and the possible account-selection popup are
            // applied.
            RegisterAccounts(false, AutoLogin, LoginDone);

            // set priority for other codecs (MP4V-ES, VP8)
            int vcPriority = 2; //starting value
            Log.Info("Setting priority for MP");
            // The postfix ++ passes the current value and then increments it, so MP4V-ES gets
            // priority 2 and VP8 gets 3.
            MediaSessionMgr.setCodecPriority(tmedia_codec_id_t.tmedia_codec_id_mp4ves_es, vcPriority++);
            MediaSessionMgr.setCodecPriority(tmedia_codec_id_t.tmedia_codec_id_vp8, vcPriority++);

            // Runs even when RegisterAccounts returned early for an upgrade prompt or the
            // account-selection popup.
            UpdateCorporateContacts();
        }

        /// <summary>
        /// Refreshes each corporate contact from LDAP on a new thread, at most once per hour. The
        /// time stamp is taken before the work starts, so a failed LDAP connection still blocks
        /// another attempt for an hour.
        /// </summary>
        private static void UpdateCorporateContacts()
        {
            // Example: after a run at 10:00 UTC, a call at 10:30 sees 11:00 > 10:30 and returns,
            // while a call at 11:05 proceeds.
            if(_lastCorporateContactUpdateTime + TimeSpan.FromHours(1) > DateTime.UtcNow)
            {
                return;
            }
            _lastCorporateContactUpdateTime = DateTime.UtcNow;


            var contactService = Win32ServiceManager.SharedManager.ContactService;
            // The list reference is captured here and read on the worker thread, which indexes
            // into it by position.
            var corporateContacts = contactService.CorporateContacts;

            // A new thread is foreground by default, so it can keep the process alive until the
            // LDAP loop ends; the caller does not wait for it.
            var updateThread = new Thread(() =>
                                    {
                                        var ldapConnect = ConnectLdap();
                                        // A failed connection ends the thread quietly, because
                                        // ConnectLdap has already logged any constructor
                                        // exception.
                                        if (ldapConnect == null || !ldapConnect.IsConnected()) { return; }

                                        for (int i = 0; i < corporateContacts.Count; i++)
                                        {
                                            // The lookup key is the stored contact's Work1Phone.
                                            // Contacts with no LDAP match are left unchanged.
                                            var retrievedContact = ldapConnect.GetContact(corporateContacts[i].Work1Phone);
                                            if (retrievedContact != null)
                                            {
                                                retrievedContact.IsCorporate = true;
                                                // Each number becomes a SIP URI at the registrar
                                                // host; for example, 1234 becomes sip:1234@ followed
                                                // by Constants.RegistrarHost.
                                                retrievedContact.UriStringWork = "sip:" + retrievedContact.Work1Phone + "@" + Constants.RegistrarHost;
                                                retrievedContact.UriStringWorkShort = "sip:" + retrievedContact.Work1PhoneShort + "@" + Constants.RegistrarHost;
                                                retrievedContact.UriStringMobile = "sip:" + retrievedContact.MobilePhone + "@" + Constants.RegistrarHost;
                                                retrievedContact.UriStringMobileShort = "sip:" + retrievedContact.MobilePhoneShort + "@" + Constants.RegistrarHost;
                                                retrievedContact.UriStringHome = "sip:" + retrievedContact.HomePhone + "@" + Constants.RegistrarHost;
                                                retrievedContact.UriStringAdditional1 = "sip:" + retrievedContact.Additional1Phone + "@" + Constants.RegistrarHost;
                                                retrievedContact.UriStringAdditional2 = "sip:" + retrievedContact.Additional2Phone + "@" + Constants.RegistrarHost;
                                                retrievedContact.UriStringAdditional3 = "sip:" + retrievedContact.Additional3Phone + "@" + Constants.RegistrarHost;
                                                retrievedContact.UriStringAdditional4 = "sip:" + retrievedContact.Additional4Phone + "@" + Constants.RegistrarHost;
                                                retrievedContact.UriStringAdditional5 = "sip:" + retrievedContact.Additional5Phone + "@" + Constants.RegistrarHost;
                                                retrievedContact.IsFavourite = true;
                                                // The result is written back at index i, the same
                                                // position it was read from, marked as corporate and
                                                // favourite.
                                                contactService.ContactUpdate(retrievedContact, i);
                                            }
                                        }

                                        // Reached only after a successful connection; the early
                                        // return above does not close anything.
                                        ldapConnect.CloseConnection();
                                    });

            updateThread.Start();
        }

        /// <summary>
        /// Returns null instead of throwing when the LdapConnect constructor fails, so callers must
        /// check for null as well as IsConnected.
        /// </summary>
        private static LdapConnect ConnectLdap()
        {
            LdapConnect ldapConnect = null;
            try
            {
                ldapConnect = new LdapConnect();
            }
            catch (Exception e)
            {
                Log.Error("ScreenCorporateContacts: ConnectLdap: " + e);
            }
            return ldapConnect;
        }

        /// <summary>
        /// On a first attempt (retry false), first checks for an upgrade. Then, when there are
        /// several accounts, account selection is enabled and this is not an automatic re-login, it
        /// publishes SipAccountsEvent and opens AccountSelectionPopup instead of registering.
        /// Otherwise it keeps only the selected account in both lists and starts and registers its
        /// SIP service.
        /// </summary>
        internal void RegisterAccounts(Boolean retry, Boolean AutoLogin, Boolean LoginDone)
        {
            if (!retry)
            {
                Log.Info("App version is: " + Assembly.GetEntryAssembly().GetName().Version + ". IDMS version is: " + Constants.AppVersion);
                //init
                string Infrastructure_version = "";
                // The loaded Infrastructure assembly's version is compared, not the entry
                // assembly's. If no such assembly is loaded, the empty string fails to parse and
                // IsUpgradeNeeded returns false.
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a.GetName().Name.Equals("Infrastructure"))
                    {
                        Infrastructure_version = a.GetName().Version.ToString();
                    }
                }
                // A prompt appears only when the server version is strictly newer and an upgrade
                // link is configured.
                if (IsUpgradeNeeded(Infrastructure_version, Constants.AppVersion) && !String.IsNullOrEmpty(Constants.AppUpgradeLink))
                {
                    // Mandatory upgrade: registration is always skipped here, whether or not the
                    // link was opened.
                    if (Constants.AppMandatoryUpgrade)
                    {
                        if (
                            MessageBox.Show(string.Format(embedded.Strings.ApplicationUpgrade, Constants.AppVersion), embedded.Strings.MandatoryUpgrade,
                                            MessageBoxButton.OK, MessageBoxImage.Warning) == MessageBoxResult.OK)
                        {
                            Process.Start(Constants.AppUpgradeLink);
                        }
                        return;
                    }
                    // Optional upgrade: Yes opens the link, and either way registration continues
                    // below.
                    if (
                        MessageBox.Show(string.Format(embedded.Strings.ApplicationUpgrade, Constants.AppVersion), embedded.Strings.OptionalUpgrade,
                                        MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                    {
                        Process.Start(Constants.AppUpgradeLink);
                    }
                }
            }


            // Auto-login skips the popup only when the user did not log out manually. Example:
            // with 3 accounts, selection enabled, AutoLogin true and ManualLogout false, the
            // condition is false and the stored selection is registered directly. On a retry the
            // outer condition can still hold, but the inner check lets execution fall through to
            // registration.
            if (NumOfSipServices > 1 && Constants.SipAccountsSelection && !(AutoLogin && !LoginScreenViewModel.ManualLogout))
            {
                if (!retry)
                {
                    _eventAggregator.GetEvent<SipAccountsEvent>().Publish(true);
                    Log.Info("LoginDone: " + LoginDone);
                    Log.Info("AutoLogin: " + AutoLogin);
                    // The popup is constructed but not kept, and the method returns without
                    // registering.
                    new AccountSelectionPopup(NumOfSipServices);

                    return;
                }
            }

            _eventAggregator.GetEvent<SipAccountsEvent>().Publish(true);
            // A one-based account number, falling back to Configuration.DEFAULT_SELECTED_ACCOUNT
            // when it has not been set.
            int SelectedAccount = _configurationService.Get(ConfFolder.GUI, ConfEntry.selectedAccount, Configuration.DEFAULT_SELECTED_ACCOUNT);

            // Walks backwards so that RemoveAt does not shift indexes still to be visited.
            // Example: with 3 accounts and selection 2, it removes index 2, keeps index 1 and
            // removes index 0, leaving one entry in each list.
            for (int i = NumOfSipServices - 1; i >= 0; i--)
            {
                if (!(i == (SelectedAccount - 1)))
                {
                    _sipServiceCollection.RemoveAt(i);
                    _accountServiceCollection.RemoveAt(i);
                }
            }
            // A selection outside 1..NumOfSipServices removes every entry, so the method returns
            // without registering.
            if (_sipServiceCollection.Count == 0)
            {
                return;
            }

            // Both the static counter and the Global copy record that exactly one SIP service is
            // active.
            NumOfActiveSipServices = 1;
            Global.NumOfActiveSipServices = 1;

            var map = new Dictionary<string, string>();
            map.Add("is_initial", "true");
            map.Add("tunnel", "false");
            // Reports a registration event through HockeyApp, flagged as initial and not
            // tunnelled.
            HockeyApp.SendEvent(HockeyApp.EVENT_REGISTRATION, map);

            HockeyApp.IsInitial = true;
            // StopStack, Start and Register run in that order on the single remaining service, all
            // keyed by ACCOUNT followed by the one-based number, for example ACCOUNT2.
            _sipServiceCollection[0].StopStack();
            _sipServiceCollection[0].Start("ACCOUNT" + SelectedAccount);
            _sipServiceCollection[0].Register("ACCOUNT" + SelectedAccount);
        }

        /// <summary>
        /// POSTs a client description and license to the IDMS server with Basic authentication. On
        /// HTTP 200 with valid XML it loads _resultXml, caches it to IDMS.xml and returns an empty
        /// string. Every failure returns a user-facing error message instead, so callers treat a
        /// non-empty result as an error.
        /// </summary>
        public string SendIdmsRequest(string username, string password)
        {
            var resultStr = string.Empty;
            string license = _configurationService.Get(ConfFolder.GENERAL_SETTINGS, ConfEntry.LICENSE_KEY, String.Empty);
            // The body describes the client: language, unique user id, MAC address, OS version and
            // the stored license key, which is empty if none has been saved.
            var POSTParam =
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><dmsrequest><client firmwareVersion=\"Microsoft Windows\" " +
                "languageCode=\"" + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName + "\" uuid=\"" + Constants.UniqueUserId + "\" mac=\"" + Util.GetSystemMacAddress() + "\" " +
                "operatingSystem=\"Windows\" operatingSystemDescription=\"" + Environment.OSVersion +
                "\" deviceModel=\"PC\"/><license>" + license + "</license></dmsrequest>";

            try
            {
                var webRequest = (HttpWebRequest)WebRequest.Create(new Uri(Constants.IdmsServer));
                webRequest.Method = "POST";
                // The value is in milliseconds: 5000 ms applies to GetRequestStream and
                // GetResponse.
                webRequest.Timeout = 5000;
                webRequest.ContentType = @"text/xml";
                if (!Constants.CheckCertificates)
                {
                    // When CheckCertificates is off, every server certificate is accepted for this
                    // request.
                    webRequest.ServerCertificateValidationCallback =
                        (sender, certificate, chain, sslPolicyErrors) => true;
                }
                // Credentials are username:password encoded as UTF-8, then Base64; for example,
                // "a:b" becomes "Basic YTpi".
                string authorization = username + ":" + password;
                var binaryAuthorization = Encoding.UTF8.GetBytes(authorization);
                authorization = Convert.ToBase64String(binaryAuthorization);
                authorization = "Basic " + authorization;
                Log.Info("SendIdmsRequest. Authorization header set.");
                webRequest.Headers.Add("Authorization", authorization);
                var bytes = Encoding.UTF8.GetBytes(POSTParam);
                Log.Info("SendIdmsRequest. Request XML: " + POSTParam);
                // Uses the UTF-8 byte count rather than the string length, because that is the
                // number of bytes written below.
                webRequest.ContentLength = bytes.Length;
                var os = webRequest.GetRequestStream();
                os.Write(bytes, 0, bytes.Length);
                os.Flush();
                os.Close();

                var httpResponse = (HttpWebResponse)webRequest.GetResponse();

                Log.Info("SendIdmsRequest. Response Status code: " + httpResponse.StatusCode);
                // GetResponse throws a WebException for error status codes, which the catch below
                // handles. This branch covers other non-200 responses and parses their body as an
                // IDMS error document.
                if (httpResponse.StatusCode != HttpStatusCode.OK)
                {
                    Log.Error("SendIdmsRequest. Reading error IDMS code.");
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var strToParse = streamReader.ReadToEnd();
                        streamReader.Close();
                        Log.Info("SendIdmsRequest. To parse: " + strToParse);
                        var errXml = new XmlDocument();
                        try
                        {
                            errXml.LoadXml(strToParse);
                            // ParseErrors turns the error document into the message returned to
                            // the caller.
                            resultStr = _parser.ParseErrors(errXml);
                        }
                        catch (Exception e)
                        {
                            Log.Error("SendIdmsRequest. Invalid XML: " + e.ToString());
                            resultStr = embedded.Strings.ErrorServiceCannotBePerformed;
                        }
                    }
                    httpResponse.Close();
                    return resultStr;
                }
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    streamReader.Close();

                    try
                    {
                        // The successful response is cached in the same form ConnectWithoutIdms
                        // reads: an encrypted serialized string with an 8-character key, or plain
                        // XML otherwise.
                        _resultXml.LoadXml(result);
                        if (!String.IsNullOrEmpty(Constants.xmlEncryptionKey) && Constants.xmlEncryptionKey.Length == 8)
                        {
                            using (var s = EncryptionUtils.GetEncryptedXmlStream(_configurationService.GetFullPath("IDMS.xml"), Constants.xmlEncryptionKey))
                            {
                                var xs = new XmlSerializer(typeof(string));
                                xs.Serialize(s, result);
                                s.Flush();
                                s.Close();
                            }
                        }
                        else
                        {
                            _resultXml.Save(_configurationService.GetFullPath("IDMS.xml"));
                        }
                    }
                    catch (Exception e)
                    {
                        // A save failure after a successful LoadXml also ends up here. In that
                        // case an error is reported even though _resultXml was already updated.
                        Log.Error("SendIdmsRequest. Invalid XML: " + e.ToString());
                        resultStr = embedded.Strings.ErrorServiceCannotBePerformed;
                    }
                }
                httpResponse.Close();
                return resultStr;
            }
            catch (WebException webEx)
            {
                // Error status codes arrive with a response attached. Network failures such as
                // name resolution or a timeout have none.
                var httpResponse = (HttpWebResponse)webEx.Response;
                if (httpResponse != null)
                {
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var strToParse = streamReader.ReadToEnd();
                        streamReader.Close();
                        Log.Info("SendIdmsRequest. To parse: " + strToParse);
                        // Bodies that mention Unauthorized or Not Found are reported as wrong
                        // credentials rather than parsed.
                        if (strToParse.Contains("Unauthorized") || strToParse.Contains("Not Found"))
                        {
                            resultStr = embedded.Strings.WrongCredentials;
                        }
                        else
                        {
                            var errXml = new XmlDocument();
                            try
                            {
                                errXml.LoadXml(strToParse);
                                resultStr = _parser.ParseErrors(errXml);
                            }
                            catch (Exception e)
                            {
                                Log.Error("SendIdmsRequest. Invalid XML: " + e.ToString());
                                resultStr = embedded.Strings.ErrorServiceCannotBePerformed;
                            }
                        }
                    }
                    httpResponse.Close();
                }
                else
                {
                    // Without a response, the exception message picks the error: name resolution
                    // or timeout gives the service error, SSL/TLS gives the certificate error, and
                    // anything else gives no internet connection.
                    if (webEx.Message.Contains("not be resolved") || webEx.Message.Contains("timed out"))
                    {
                        resultStr = embedded.Strings.ErrorServiceCannotBePerformed;
                    }
                    else if (webEx.Message.Contains("SSL/TLS"))
                    {
                        resultStr = embedded.Strings.ErrorServiceCertificate;
                    }
                    else
                    {
                        resultStr = embedded.Strings.ErrorNoConnectionToInternet;
                    }
                }
                return resultStr;
            }
            catch (Exception e)
            {
                // Any other exception, for example one from building the Uri, yields the generic
                // service error.
                Log.Error("SendIdmsRequest. IDMS Exception, which is not WebException: " + e);
                return embedded.Strings.ErrorServiceCannotBePerformed;
            }
        }

        //1.0.0.1    1.0.0.2
        public Boolean IsUpgradeNeeded(string currentVersion, string idmsVersion)
        {
            try
            {
                idmsVersion = idmsVersion.Trim();
                currentVersion = currentVersion.Trim();
                char[] delimiterChars = { '.' };
                // Only the first four parts are read, and any further parts are ignored.
                var words = idmsVersion.Split(delimiterChars);
                int s1 = int.Parse(words[0]);
                int s2 = int.Parse(words[1]);
                int s3 = int.Parse(words[2]);
                int s4 = int.Parse(words[3]);
                words = currentVersion.Split(delimiterChars);
                var t1 = int.Parse(words[0]);
                var t2 = int.Parse(words[1]);
                var t3 = int.Parse(words[2]);
                var t4 = int.Parse(words[3]);
                if (s1 > t1)
                    return true;
                if (s1 < t1)
                    return false;
                if (s2 > t2)
                    return true;
                if (s2 < t2)
                    return false;
                if (s3 > t3)
                    return true;
                if (s3 < t3)
                    return false;
                return s4 > t4;
            }
            catch
            {
                // Any parse failure, such as fewer than four parts, non-numeric text or a null
                // argument, counts as no upgrade needed.
                return false;
            }
        }

    }
}
