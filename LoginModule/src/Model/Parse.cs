/*
 * Turns a provisioning XML reply into client settings. A caller holding the parsed reply can pull
 * an error text with ParseErrors, count account elements with SetNumberOfAccounts, and apply the
 * whole reply with UpdateIdmsPreferences. That method first resets earlier values through
 * cleanConfiguration, then reads the license, the phone settings, each account, the LDAP address
 * book and the general settings, in that fixed order. Results go to three places: the process-wide
 * configuration service, static fields on Constants, and the IAccount objects the caller passes
 * in. The first two are shared by the whole process, so each apply replaces what the previous
 * apply left there.
 */
using LoginModule.Model;
using System;
using System.Collections.Generic;
using System.Xml;
using static BogheCore.Model.Configuration;
using BogheCore.Services;
using BogheCore.Services.Impl;
using Infrastructure.embedded;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Constants = Infrastructure.Support.Constants;
using log4net;
using BogheCore.Model;


namespace LoginModule.Model
{
    /// <summary>
    /// Reads a provisioning reply rooted at /dmsresponse. Values go two ways: into the
    /// configuration service, per account folder ("ACCOUNT1", "ACCOUNT2", ...) or shared folders,
    /// and into static fields on Constants that the rest of the client reads directly.
    /// </summary>
    public class Parse
    {
        /// <summary>
        /// Set once by the constructor. UpdateIdmsPreferences uses it for each account to turn the
        /// collected server codec names into the Codecs entry, and to get the Video entry.
        /// </summary>
        private CodecHelper _codecHelper;
        /// <summary>
        /// Taken from the shared service manager when the object is created, not passed in. Every
        /// Parse instance therefore writes to the same configuration store that the rest of the
        /// client reads, and each Set call below goes to that one store.
        /// </summary>
        private IConfigurationService _configurationService = Infrastructure.Services.Impl.Win32ServiceManager.SharedManager.ConfigurationService;
        /// <summary>
        /// One logger for the whole class. Only ParseErrors writes to it, at Info level.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(Parse));


        /// <summary>
        /// The codec helper is the only constructor parameter. The configuration service comes from
        /// the field initializer above, so it is not a parameter here.
        /// </summary>
        public Parse(CodecHelper codecHelper)
        {
            _codecHelper = codecHelper;
        }

        /// <summary>
        /// Returns the description attribute of /dmsresponse/error. If that cannot be found, or it
        /// is empty, the method returns the generic "service cannot be performed" text, so the
        /// caller never gets null or an empty string.
        /// </summary>
        public string ParseErrors(XmlDocument resultingXml)
        {
            // Starts empty, so the fallback at the end applies whenever no description is reached
            // along the way, whichever check fails first.
            string error = string.Empty;
            // Absolute path. A reply whose root element has a different name gives null here and
            // goes straight to the fallback text.
            XmlNode dmsResponse = resultingXml.SelectSingleNode("/dmsresponse");
            if (dmsResponse != null)
            {
                // Relative path, so only an error element that is a direct child of dmsresponse is
                // found. If there are several, SelectSingleNode returns the first one in document
                // order.
                XmlNode dmsError = dmsResponse.SelectSingleNode("error");
                if (dmsError != null)
                {
                    // XmlNode.ToString gives the type name, not the markup. The text content
                    // follows it.
                    Log.Info("Parsing error IDMS: " + dmsError.ToString() + " " + dmsError.InnerText);
                    // XmlNode.Attributes returns null for node types that cannot carry attributes.
                    // For an element it is a collection, which may be empty.
                    if (dmsError.Attributes != null)
                    {
                        // The indexer returns null when there is no description attribute, and the
                        // null-conditional turns that into a null string instead of an exception.
                        // An attribute that is present but empty, description="", ends up at the
                        // same fallback through the check below.
                        error = dmsError.Attributes["description"]?.Value;
                        Log.Info("Parsing error IDMS attributes: " + error);
                    }
                }
            }
            if (string.IsNullOrEmpty(error))
            {
                error = Strings.ErrorServiceCannotBePerformed;
            }
            return error;
        }

        /// <summary>
        /// Counts the account elements. It returns 0 when there are none.
        /// </summary>
        public int SetNumberOfAccounts(XmlDocument resultingXml)
        {
            int numberAccounts = 0;
            // Same path that UpdateIdmsPreferences and SetAccountCredentials walk, so the count
            // equals the number of ACCOUNTn folders those methods fill. For a reply with two
            // account elements under sip_accounts, the loop runs twice and the result is 2.
            XmlNodeList accounts = resultingXml.SelectNodes("/dmsresponse/configuration/sip_accounts/account");
            if (accounts != null)
            {
                // The loop variable is never read. Counting by iteration gives the same number as
                // accounts.Count. The method only counts and writes no configuration.
                foreach (XmlNode account in accounts)
                {
                    numberAccounts++;
                }
            }
            return numberAccounts;
        }

        /// <summary>
        /// Writes only the username and password per account. Nothing is cleared first.
        /// </summary>
        private void SetAccountCredentials(XmlDocument resultingXml)
        {
            // Same path and document order as in UpdateIdmsPreferences, so the n-th account
            // element here maps to the same ACCOUNTn folder there.
            XmlNodeList accounts = resultingXml.SelectNodes("/dmsresponse/configuration/sip_accounts/account");
            if (accounts != null)
            {
                int accountId = 0;
                foreach (XmlNode account in accounts)
                {
                    // Folder numbering starts at 1: element 0 goes to ACCOUNT1 and element 1 to
                    // ACCOUNT2.
                    string accountName = "ACCOUNT" + (accountId + 1);
                    // Each element is looked up twice, once for the null test and once for its
                    // text. When username is absent, the stored value stays as it was.
                    if (account.SelectSingleNode("username") != null)
                    {
                        string userName = account.SelectSingleNode("username").InnerText;
                        _configurationService.Set(accountName, ConfEntry.UserName, userName);
                    }
                    // The password is read from authentication_password, the same element that
                    // UpdateIdmsPreferences writes into the Password entry.
                    if (account.SelectSingleNode("authentication_password") != null)
                    {
                        string userPassword = account.SelectSingleNode("authentication_password").InnerText;
                        _configurationService.Set(accountName, ConfEntry.Password, userPassword);
                    }
                    // The counter moves on for every account element, even one that has neither
                    // field, so the folder number stays tied to the element's position.
                    accountId++;
                }
            }
        }

        /// <summary>
        /// The i-th account element is matched by position to _accountServiceCollection[i]. The
        /// list must have at least as many entries as there are account elements, or the indexer
        /// throws. The method returns the same list it was given, with its entries changed in
        /// place. The _serverCodecs argument is replaced inside the loop, so the caller's list is
        /// never filled.
        /// </summary>
        public List<IAccount> UpdateIdmsPreferences(XmlDocument resultingXml, List<string> _serverCodecs, List<IAccount> _accountServiceCollection)
        {
            // Declared outside the account loop. Each messaging block below assigns them before it
            // reads them, so a value left from an earlier account is never read.
            bool presenceEnabled = false;
            bool imEnabled = false;

            // Fetched once and used both for the clear count and for the account loop further
            // down, so both see the same elements in the same order.
            XmlNodeList accounts = resultingXml.SelectNodes("/dmsresponse/configuration/sip_accounts/account");

            if (accounts != null)
            {
                // Clearing must come before any value is read, because every later write happens
                // only when its element is present. Without it, a setting left out of this reply
                // would keep the value from the previous sign-in. When the reply has no accounts,
                // the count is zero and the static fields are still reset.
                cleanConfiguration(accounts.Count);
            }

            // The license element is a direct child of dmsresponse, outside the configuration
            // element that holds everything else.
            XmlNode dmsResponse = resultingXml.SelectSingleNode("/dmsresponse");
            if (dmsResponse != null)
            {
                XmlNode license = dmsResponse.SelectSingleNode("license");
                if (license != null)
                {
                    // An empty license element stores an empty key. When the element is absent and
                    // the reply has at least one account, the key stays empty from the clear. With
                    // no accounts, the clear loop does not run and the old key stays.
                    var licenseValue = license.InnerText;
                    _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.LICENSE_KEY, licenseValue);
                }
            }
            // *********************SETTINGS************************
            //get phone settings
            XmlNode phoneSettings = resultingXml.SelectSingleNode("/dmsresponse/configuration/phone_settings");
            // For example, a reply whose phone_settings has no favorites_limit leaves
            // Constants.FavoritesLimit at -1 from the clear. When phone_settings is missing
            // altogether, every phone setting keeps its cleared value.
            if (phoneSettings != null)
            {
                if (phoneSettings.SelectSingleNode("hd_video_enabled") != null)
                {
                    var value = phoneSettings.SelectSingleNode("hd_video_enabled").InnerText;
                    // Boolean flags here and below are true when the text contains "true" in any
                    // letter case. That means "True" counts as true, but so would "untrue".
                    // Anything else, including an empty element, gives false.
                    Constants.HdVideoEnabled = value.ToLower().Contains("true");
                }
                // The flag comes from an attribute and the source from the element text. So
                // <advertisement_url enabled="true">x</advertisement_url> gives
                // AdvertisementEnabled true and AdvertisementSource x.
                if (phoneSettings.SelectSingleNode("advertisement_url") != null)
                {
                    // The advertisement_url element must carry an "enabled" attribute. If the
                    // attribute is missing, GetNamedItem returns null and .Value throws.
                    var value = phoneSettings.SelectSingleNode("advertisement_url").Attributes.GetNamedItem("enabled").Value;
                    Constants.AdvertisementEnabled = value.ToLower().Contains("true");
                    Constants.AdvertisementSource = phoneSettings.SelectSingleNode("advertisement_url").InnerText;
                }
                if (phoneSettings.SelectSingleNode("favorites_limit") != null)
                {
                    var value = phoneSettings.SelectSingleNode("favorites_limit").InnerText;
                    // Convert.ToInt32 throws a FormatException on non-numeric text. An empty
                    // element does the same, and the whole update stops part-way, with earlier
                    // values already stored.
                    Constants.FavoritesLimit = Convert.ToInt32(value);
                }
                // wp_access_enabled, auth_wp_url and login_wp_url are read independently. A URL is
                // stored even when the access flag is false or missing.
                if (phoneSettings.SelectSingleNode("wp_access_enabled") != null)
                {
                    var value = phoneSettings.SelectSingleNode("wp_access_enabled").InnerText;
                    Constants.WPAccessEnabled = value.ToLower().Contains("true");
                }
                if (phoneSettings.SelectSingleNode("auth_wp_url") != null)
                {
                    var value = phoneSettings.SelectSingleNode("auth_wp_url").InnerText;
                    Constants.WPAuthUrl = value;
                }
                if (phoneSettings.SelectSingleNode("login_wp_url") != null)
                {
                    var value = phoneSettings.SelectSingleNode("login_wp_url").InnerText;
                    Constants.WPLoginUrl = value;
                }
                // The flag and the number below are independent. A test call number is stored even
                // when test_call_enabled is false.
                if (phoneSettings.SelectSingleNode("test_call_enabled") != null)
                {
                    var value = phoneSettings.SelectSingleNode("test_call_enabled").InnerText;
                    Constants.TestCallEnabled = value.ToLower().Contains("true");
                }
                // The number is one level deeper, at test_call/number. A test_call element without
                // a number child leaves TestCallNumber empty from the clear.
                XmlNode testCall = resultingXml.SelectSingleNode("/dmsresponse/configuration/phone_settings/test_call");
                if (testCall != null)
                {
                    if (testCall.SelectSingleNode("number") != null)
                    {
                        var value = testCall.SelectSingleNode("number").InnerText;
                        Constants.TestCallNumber = value;
                    }
                }
                // Same nested layout as test_call. Only call_center_call/number is read, into
                // CallCentreNumber.
                XmlNode callCenterCall = resultingXml.SelectSingleNode("/dmsresponse/configuration/phone_settings/call_center_call");
                if (callCenterCall != null)
                {
                    if (callCenterCall.SelectSingleNode("number") != null)
                    {
                        var value = callCenterCall.SelectSingleNode("number").InnerText;
                        Constants.CallCentreNumber = value;
                    }
                }
                // This is the only phone setting that goes to the configuration service instead of
                // Constants. It lands in the shared SIP media folder, not in an account folder.
                if (phoneSettings.SelectSingleNode("has_3gpp_headers") != null)
                {
                    var value = phoneSettings.SelectSingleNode("has_3gpp_headers").InnerText;
                    bool has3gppHeaders = value.ToLower().Contains("true");
                    _configurationService.Set(ConfFolder.SIP_MEDIA_SERVICE, ConfEntry.USE_3GPP_HEADERS, has3gppHeaders);
                }
            }

            // get accounts
            if (accounts != null)
            {
                // One position counter serves both the folder name and the index into
                // _accountServiceCollection. Both move on together at the end of the loop body.
                int accountId = 0;
                foreach (XmlNode account in accounts)
                {
                    // Account folders are 1-based. The third account element (accountId 2) is
                    // written under "ACCOUNT3". cleanConfiguration and SetAccountCredentials use
                    // the same naming, so a change here must be made there too.
                    string accountName = "ACCOUNT" + (accountId + 1);

                    //************* SIP **************

                    if (account.SelectSingleNode("registrar") != null)
                    {
                        string registrar = account.SelectSingleNode("registrar").InnerText;
                        // The per-account registrar goes into the account's own folder. The lines
                        // below also copy it to shared and static places.
                        _configurationService.Set(accountName, ConfEntry.RegistrarHost, registrar);
                        // The shared SIP media folder holds one registrar. With several accounts,
                        // the last account that has a registrar element sets it.
                        _configurationService.Set(ConfFolder.SIP_MEDIA_SERVICE, ConfEntry.SipRegistrarHost, registrar);
                        // ItHost gets the same registrar text as SipRegistrarHost, so the two
                        // shared entries always match after this step.
                        _configurationService.Set(ConfFolder.SIP_MEDIA_SERVICE, ConfEntry.ItHost, registrar);

                        // The username step below reads this value to build the public identity.
                        // That is why the registrar is handled first. If registrar is missing, the
                        // identity uses whatever RegistrarHost is left, which after the clear is
                        // empty.
                        Constants.RegistrarHost = registrar;
                    }
                    if (account.SelectSingleNode("username") != null)
                    {
                        // Constants.RegistrarHost is not reset between accounts. A second account
                        // without a registrar element therefore builds its identity from the first
                        // account's host.
                        string userName = account.SelectSingleNode("username").InnerText;
                        _configurationService.Set(accountName, ConfEntry.UserName, userName);
                        // For username U and registrar R, the stored identity is sip:U@R. The text
                        // is joined as given, with no trimming or escaping.
                        _configurationService.Set(accountName, ConfEntry.PublicIdentity, "sip:" + userName + "@" + Constants.RegistrarHost);
                    }
                    if (account.SelectSingleNode("authentication_username") != null)
                    {
                        string authUserName = account.SelectSingleNode("authentication_username").InnerText;
                        // authentication_username is stored apart from username. Neither one falls
                        // back to the other when it is missing.
                        _configurationService.Set(accountName, ConfEntry.AuthUserName, authUserName);
                    }
                    if (account.SelectSingleNode("authentication_password") != null)
                    {
                        string userPassword = account.SelectSingleNode("authentication_password").InnerText;
                        // Same element and entry as in SetAccountCredentials.
                        _configurationService.Set(accountName, ConfEntry.Password, userPassword);
                    }
                    if (account.SelectSingleNode("display_name") != null)
                    {
                        string displayName = account.SelectSingleNode("display_name").InnerText;
                        _configurationService.Set(accountName, ConfEntry.DisplayName, displayName);
                    }
                    if (account.SelectSingleNode("registrar_port") != null)
                    {
                        string registrarPort = account.SelectSingleNode("registrar_port").InnerText;
                        // The port is stored as raw text and is not parsed, so any text is kept as
                        // given. The transport below is handled the same way.
                        _configurationService.Set(accountName, ConfEntry.RegistrarPort, registrarPort);
                    }
                    if (account.SelectSingleNode("transport") != null)
                    {
                        string transport = account.SelectSingleNode("transport").InnerText;
                        _configurationService.Set(accountName, ConfEntry.Transport, transport);
                    }
                    if (account.SelectSingleNode("use_early_ims") != null)
                    {
                        var value = account.SelectSingleNode("use_early_ims").InnerText;
                        bool useEarlyIms = value.ToLower().Contains("true");
                        // Stored as a bool, the same type as the false written by the clear.
                        _configurationService.Set(accountName, ConfEntry.UseEarlyIms, useEarlyIms);
                    }
                    if (account.SelectSingleNode("registration_timeout") != null)
                    {
                        var value = account.SelectSingleNode("registration_timeout").InnerText;
                        // Same rule as favorites_limit. Non-numeric text throws, and the rest of
                        // this and later accounts is never stored.
                        int registrationTimeout = Convert.ToInt32(value);
                        // Replaces the -1 that the clear writes for this entry.
                        _configurationService.Set(accountName, ConfEntry.RegistrationTimeout, registrationTimeout);
                    }
                    if (account.SelectSingleNode("use_stun_for_sip") != null)
                    {
                        var value = account.SelectSingleNode("use_stun_for_sip").InnerText;
                        bool stunForSip = value.ToLower().Contains("true");
                        // use_stun_for_sip, use_stun_for_ice, use_turn_for_ice and use_ice are
                        // separate flags. Each is set from its own element, and none of them
                        // depends on another.
                        _configurationService.Set(accountName, ConfEntry.UseStunForSip, stunForSip);
                    }
                    if (account.SelectSingleNode("use_stun_for_ice") != null)
                    {
                        var value = account.SelectSingleNode("use_stun_for_ice").InnerText;
                        bool stunForIce = value.ToLower().Contains("true");
                        _configurationService.Set(accountName, ConfEntry.UseStunForIce, stunForIce);
                    }
                    if (account.SelectSingleNode("use_turn_for_ice") != null)
                    {
                        var value = account.SelectSingleNode("use_turn_for_ice").InnerText;
                        bool turnForIce = value.ToLower().Contains("true");
                        _configurationService.Set(accountName, ConfEntry.UseTurnForIce, turnForIce);
                    }
                    if (account.SelectSingleNode("use_ice") != null)
                    {
                        var value = account.SelectSingleNode("use_ice").InnerText;
                        bool useIce = value.ToLower().Contains("true");
                        _configurationService.Set(accountName, ConfEntry.UseIce, useIce);
                    }
                    if (account.SelectSingleNode("stun_server") != null)
                    {
                        string stunServer = account.SelectSingleNode("stun_server").InnerText;
                        // The STUN server, port, user name and password are stored as raw text in
                        // the account folder. A missing one stays empty from the clear.
                        _configurationService.Set(accountName, ConfEntry.StunServer, stunServer);
                    }
                    if (account.SelectSingleNode("stun_port") != null)
                    {
                        string stunPort = account.SelectSingleNode("stun_port").InnerText;
                        _configurationService.Set(accountName, ConfEntry.StunPort, stunPort);
                    }
                    if (account.SelectSingleNode("stun_username") != null)
                    {
                        string stunUserName = account.SelectSingleNode("stun_username").InnerText;
                        _configurationService.Set(accountName, ConfEntry.StunUserName, stunUserName);
                    }
                    if (account.SelectSingleNode("stun_password") != null)
                    {
                        string stunPassword = account.SelectSingleNode("stun_password").InnerText;
                        _configurationService.Set(accountName, ConfEntry.StunPassword, stunPassword);
                    }
                    if (account.SelectSingleNode("use_symetric_rtp") != null)
                    {
                        string value = account.SelectSingleNode("use_symetric_rtp").InnerText;
                        // Unlike the other flags, use_symetric_rtp is stored as the raw text and
                        // not turned into a bool. This matches the empty string that the clear
                        // writes for it.
                        _configurationService.Set(accountName, ConfEntry.UseSymetricRtp, value);
                    }
                    if (account.SelectSingleNode("itterminalid") != null)
                    {
                        string value = account.SelectSingleNode("itterminalid").InnerText;
                        _configurationService.Set(accountName, ConfEntry.TerminalId, value);
                        // The terminal id goes to the account folder and to the static
                        // Constants.TerminalID. With several accounts, the static holds the last
                        // id read.
                        Constants.TerminalID = value;
                    }
                    if (account.SelectSingleNode("sms_enabled") != null)
                    {
                        var value = account.SelectSingleNode("sms_enabled").InnerText;
                        // sms_enabled and pbx_feature_codes_enabled go only to the account object,
                        // not to the configuration service. When the element is absent, the object
                        // keeps whatever flag it had before this call.
                        _accountServiceCollection[accountId].SmsEnabled = value.ToLower().Contains("true");
                    }
                    if (account.SelectSingleNode("pbx_feature_codes_enabled") != null)
                    {
                        var value = account.SelectSingleNode("pbx_feature_codes_enabled").InnerText;
                        _accountServiceCollection[accountId].PbxEnabled = value.ToLower().Contains("true");
                    }
                    // Video defaults to on for each account unless video_codecs_enabled is present
                    // and not true. The video codec step further down depends on this flag.
                    _accountServiceCollection[accountId].VideoEnabled = true;
                    //get codecs
                    if (account.SelectSingleNode("video_codecs_enabled") != null)
                    {
                        var value = account.SelectSingleNode("video_codecs_enabled").InnerText;
                        _accountServiceCollection[accountId].VideoEnabled = value.ToLower().Contains("true");
                    }
                    // ********** RCC ***************
                    var rccTerminals = account.SelectSingleNode("rcc_terminals");
                    if (rccTerminals != null)
                    {
                        // Each terminal child of rcc_terminals becomes one Terminal, in document
                        // order. An rcc_terminals element with no terminal children gives an empty
                        // list, and that empty list still replaces the old one.
                        var terminalsNodeList = rccTerminals.SelectNodes("terminal");
                        if (terminalsNodeList != null)
                        {
                            List<Terminal> tList = new List<Terminal>();
                            foreach (XmlNode terminalNode in terminalsNodeList)
                            {
                                var terminalId = string.Empty;
                                var terminalLabel = string.Empty;
                                var terminalDn = string.Empty;
                                if (terminalNode.SelectSingleNode("id") != null)
                                {
                                    terminalId = terminalNode.SelectSingleNode("id").InnerText;
                                }
                                if (terminalNode.SelectSingleNode("label") != null)
                                {
                                    terminalLabel = terminalNode.SelectSingleNode("label").InnerText;
                                }
                                if (terminalNode.SelectSingleNode("dn") != null)
                                {
                                    terminalDn = terminalNode.SelectSingleNode("dn").InnerText;
                                }
                                // A terminal missing id, label or dn is still added, with an empty
                                // string for each missing field.
                                tList.Add(new Terminal(terminalId, terminalLabel, terminalDn));
                            }
                            // Only an rcc_terminals element replaces the list. If it is absent,
                            // the entry keeps whatever terminals it already had, because
                            // cleanConfiguration does not touch account objects.
                            _accountServiceCollection[accountId].RccTerminals = tList;
                        }
                    }

                    // When uicc_codes is present, UiccIdentifier is always replaced with a new
                    // UICC_Code. A missing pickup or transfer child becomes an empty string, so a
                    // block with only pickup P gives pickup P and an empty transfer code.
                    var uiccCodes = account.SelectSingleNode("uicc_codes");
                    if (uiccCodes != null)
                    {
                        var callPickupCode = string.Empty;
                        var callTransferCode = string.Empty;
                        if (uiccCodes.SelectSingleNode("pickup") != null)
                        {
                            callPickupCode = uiccCodes.SelectSingleNode("pickup").InnerText;
                        }
                        if (uiccCodes.SelectSingleNode("transfer") != null)
                        {
                            callTransferCode = uiccCodes.SelectSingleNode("transfer").InnerText;
                        }

                        _accountServiceCollection[accountId].UiccIdentifier = new UICC_Code(callPickupCode, callTransferCode);
                    }

                    // ********** TSM ***************
                    if (account.SelectSingleNode("tsm_enabled") != null)
                    {
                        var value = account.SelectSingleNode("tsm_enabled").InnerText;
                        bool tsmEnabled = value.ToLower().Contains("true");
                        // TSM, VPN and messaging settings sit in shared folders, not per account.
                        // With several accounts, the last account that carries an element decides
                        // the stored value.
                        _configurationService.Set(ConfFolder.TSM_SERVICE, ConfEntry.TSM_ENABLE, tsmEnabled);
                    }

                    // The spelling tsm_tunel is the element name the reply must use. Its children
                    // are written to the shared TSM folder as raw text, each only when present.
                    var tsmTunelNode = account.SelectSingleNode("tsm_tunel");

                    if (tsmTunelNode != null)
                    {
                        if (tsmTunelNode.SelectSingleNode("port") != null)
                        {
                            var value = tsmTunelNode.SelectSingleNode("port").InnerText;
                            _configurationService.Set(ConfFolder.TSM_SERVICE, ConfEntry.TSM_PORT, value);
                        }
                        if (tsmTunelNode.SelectSingleNode("tunel_ip") != null)
                        {
                            var value = tsmTunelNode.SelectSingleNode("tunel_ip").InnerText;
                            _configurationService.Set(ConfFolder.TSM_SERVICE, ConfEntry.TSM_TUNNEL_IP, value);
                        }
                        if (tsmTunelNode.SelectSingleNode("redundancy_level") != null)
                        {
                            var value = tsmTunelNode.SelectSingleNode("redundancy_level").InnerText;
                            _configurationService.Set(ConfFolder.TSM_SERVICE, ConfEntry.TSM_REDUNDANCY_LEVEL, value);
                        }
                        if (tsmTunelNode.SelectSingleNode("transport_type") != null)
                        {
                            var value = tsmTunelNode.SelectSingleNode("transport_type").InnerText;
                            _configurationService.Set(ConfFolder.TSM_SERVICE, ConfEntry.TSM_TRASPORT_TYPE, value);
                        }
                        if (tsmTunelNode.SelectSingleNode("sip_server_ip") != null)
                        {
                            var value = tsmTunelNode.SelectSingleNode("sip_server_ip").InnerText;
                            _configurationService.Set(ConfFolder.TSM_SERVICE, ConfEntry.TSM_SIP_SERVER_IP, value);
                        }

                    }

                    // ********** MESSAGING ***************
                    var rcsNodeOld = account.SelectSingleNode("rcs");
                    // Older nested layout. Each flag inside rcs is written to the shared folder
                    // only when true, but it is always copied to this account's object.
                    if (rcsNodeOld != null)
                    {
                        if (rcsNodeOld.SelectSingleNode("presence_enabled") != null)
                        {
                            var value = rcsNodeOld.SelectSingleNode("presence_enabled").InnerText;
                            presenceEnabled = value.ToLower().Contains("true");
                            // A false flag is not written to the shared folder. A true from an
                            // earlier account is never turned off by a later one. The per-account
                            // property, however, is always set.
                            if (presenceEnabled)
                            {
                                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.PRESENCE_ENABLED, presenceEnabled);
                            }
                            _accountServiceCollection[accountId].PresenceEnabled = presenceEnabled;
                        }
                        if (rcsNodeOld.SelectSingleNode("im_enabled") != null)
                        {
                            var value = rcsNodeOld.SelectSingleNode("im_enabled").InnerText;
                            imEnabled = value.ToLower().Contains("true");
                            if (imEnabled)
                            {
                                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.IM_ENABLED, imEnabled);
                            }
                            _accountServiceCollection[accountId].ImEnabled = imEnabled;
                            // Constants.isImEnabled follows the last im_enabled read, true or
                            // false. The shared IM_ENABLED entry, in contrast, only ever receives
                            // true here.
                            Constants.isImEnabled = imEnabled;
                        }

                        if (rcsNodeOld.SelectSingleNode("file_transfer_enabled") != null)
                        {
                            var value = rcsNodeOld.SelectSingleNode("file_transfer_enabled").InnerText;
                            bool fileTransferEnabled = value.ToLower().Contains("true");
                            if (fileTransferEnabled)
                            {
                                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.FT_ENABLED, fileTransferEnabled);
                            }

                            _accountServiceCollection[accountId].FileTransferEnabled = fileTransferEnabled;
                        }
                        // If max_file_size_mb is missing, the stored size is "0". int.Parse throws
                        // on non-numeric or empty text.
                        var maxFileSize = "0";
                        // Whenever an rcs block is present, the size is written, so an rcs block
                        // without max_file_size_mb overwrites an earlier account's shared size
                        // with "0".
                        if (rcsNodeOld.SelectSingleNode("max_file_size_mb") != null)
                        {
                            maxFileSize = rcsNodeOld.SelectSingleNode("max_file_size_mb").InnerText;
                        }
                        _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.FT_MAX_SIZE, maxFileSize);
                        // The shared entry keeps the text, and the account gets the parsed number.
                        // For example, text "25" stores "25" in FT_MAX_SIZE and sets
                        // FileTransferMaxSize to 25.
                        _accountServiceCollection[accountId].FileTransferMaxSize = int.Parse(maxFileSize);

                        if (rcsNodeOld.SelectSingleNode("screen_share_enabled") != null)
                        {
                            var value = rcsNodeOld.SelectSingleNode("screen_share_enabled").InnerText;
                            bool screenShareEnabled = value.ToLower().Contains("true");
                            if (screenShareEnabled)
                            {
                                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.SCREEN_SHARE_ENABLED, screenShareEnabled);
                            }

                            _accountServiceCollection[accountId].ScreenShareEnabled = screenShareEnabled;
                        }
                    }

                    // There are two layouts for the same messaging settings: an older nested "rcs"
                    // block, and a flat "rcs_enabled" flag with an "msrp" block. When both appear,
                    // this later one wins. Here one flag drives both presence and IM.
                    var rcsNode = account.SelectSingleNode("rcs_enabled");
                    if (rcsNode != null)
                    {
                        // This repeats the check just above it, so the condition is always true
                        // here.
                        if (account.SelectSingleNode("rcs_enabled") != null)
                        {
                            var value = account.SelectSingleNode("rcs_enabled").InnerText;
                            // One flag is stored in presenceEnabled and then used for presence, IM
                            // and isImEnabled alike. The local imEnabled is not touched in this
                            // block.
                            presenceEnabled = value.ToLower().Contains("true");
                            if (presenceEnabled)
                            {
                                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.PRESENCE_ENABLED, presenceEnabled);
                                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.IM_ENABLED, presenceEnabled);
                            }
                            _accountServiceCollection[accountId].PresenceEnabled = presenceEnabled;
                            _accountServiceCollection[accountId].ImEnabled = presenceEnabled;
                            Constants.isImEnabled = presenceEnabled;
                        }

                        // The msrp block is read only when rcs_enabled is present.
                        var msrpNode = account.SelectSingleNode("msrp");
                        // The msrp fields follow the same rules as their twins in the rcs block:
                        // shared writes only for true, the per-account property always set, and a
                        // size of "0" when max_file_size_mb is missing.
                        if (msrpNode != null)
                        {
                            if (msrpNode.SelectSingleNode("file_transfer_enabled") != null)
                            {
                                var value = msrpNode.SelectSingleNode("file_transfer_enabled").InnerText;
                                bool fileTransferEnabled = value.ToLower().Contains("true");
                                if (fileTransferEnabled)
                                {
                                    _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.FT_ENABLED, fileTransferEnabled);
                                }

                                _accountServiceCollection[accountId].FileTransferEnabled = fileTransferEnabled;
                            }
                            var maxFileSize = "0";
                            if (msrpNode.SelectSingleNode("max_file_size_mb") != null)
                            {
                                maxFileSize = msrpNode.SelectSingleNode("max_file_size_mb").InnerText;
                            }
                            _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.FT_MAX_SIZE, maxFileSize);
                            // int.Parse runs after the shared entry is written. Text that cannot
                            // be parsed has therefore already been stored in FT_MAX_SIZE when the
                            // exception ends the update.
                            _accountServiceCollection[accountId].FileTransferMaxSize = int.Parse(maxFileSize);

                            if (msrpNode.SelectSingleNode("screen_share_enabled") != null)
                            {
                                var value = msrpNode.SelectSingleNode("screen_share_enabled").InnerText;
                                bool screenShareEnabled = value.ToLower().Contains("true");
                                if (screenShareEnabled)
                                {
                                    _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.SCREEN_SHARE_ENABLED, screenShareEnabled);
                                }

                                _accountServiceCollection[accountId].ScreenShareEnabled = screenShareEnabled;
                            }
                        }
                    }

                    // ********** VPN ***************
                    if (account.SelectSingleNode("vpn_enabled") != null)
                    {
                        // The VPN flag goes to the shared VPN folder. With several accounts, the
                        // last account that carries vpn_enabled decides it.
                        var value = account.SelectSingleNode("vpn_enabled").InnerText;
                        bool vpnEnabled = value.ToLower().Contains("true");
                        _configurationService.Set(ConfFolder.VPN_MEDIA_SERVICE, ConfEntry.TSM_VPN_ENABLED, vpnEnabled);
                    }

                    var vpnNode = account.SelectSingleNode("vpn_tunnel");

                    // The && stops at the first failed check, so a missing vpn_tunnel never
                    // reaches the inner lookup. vpn_config is read only from inside vpn_tunnel.
                    if (vpnNode != null && vpnNode.SelectSingleNode("vpn_config") != null)
                    {
                        var value = vpnNode.SelectSingleNode("vpn_config").InnerText;
                        _configurationService.Set(ConfFolder.VPN_MEDIA_SERVICE, ConfEntry.TSM_VPN_CONFIG, value);
                    }
                    // ************ CODECS ************
                    _serverCodecs = new List<string>();
                    // The codec list is rebuilt for each account just above. Codecs for ACCOUNT2
                    // is therefore computed only from ACCOUNT2's names, never from those of
                    // ACCOUNT1.
                    var audioCodecsNode = account.SelectSingleNode("audio_codecs");
                    if (audioCodecsNode != null)
                    {
                        // Only audio_codec children are read, in document order. That is also the
                        // order in which the names reach the codec helper.
                        var audioCodecsNodeList = audioCodecsNode.SelectNodes("audio_codec");
                        if (audioCodecsNodeList != null)
                        {
                            string audioCodecs = string.Empty;
                            foreach (XmlNode audioNode in audioCodecsNodeList)
                            {
                                // G729A from the server is stored as G729AB. The match ignores
                                // letter case. Every other name is kept exactly as sent.
                                if (audioNode.InnerText.ToUpper().Equals("G729A"))
                                {
                                    _serverCodecs.Add("G729AB");
                                    // Each name is added with a comma in front, so the stored
                                    // string starts with a comma. For example, PCMA then G729A
                                    // gives ",PCMA,G729AB".
                                    audioCodecs = audioCodecs + "," + "G729AB";
                                }
                                else
                                {
                                    // Names other than G729A are added unchanged, keeping their
                                    // letter case and any whitespace in the element text.
                                    _serverCodecs.Add(audioNode.InnerText);
                                    audioCodecs = audioCodecs + "," + audioNode.InnerText;
                                }
                            }
                            // Stored only when audio_codecs and its child list are present.
                            // Otherwise AudioCodecs keeps the empty value from the clear.
                            _configurationService.Set(accountName, ConfEntry.AudioCodecs, audioCodecs);
                        }
                    }
                    var videoCodecsNode = account.SelectSingleNode("video_codecs");
                    // Video codecs are skipped when video is off for this account. In that case
                    // the VideoCodecs entry keeps the empty value from the clear.
                    if (videoCodecsNode != null && _accountServiceCollection[accountId].VideoEnabled)
                    {
                        var videoCodecsNodeList = videoCodecsNode.SelectNodes("video_codec");
                        if (videoCodecsNodeList != null)
                        {
                            string videoCodecs = string.Empty;
                            foreach (XmlNode videoNode in videoCodecsNodeList)
                            {
                                // Video names are added to the same list after all the audio
                                // names, with no renaming. For example, audio PCMA and video H264
                                // give the list PCMA, H264.
                                _serverCodecs.Add(videoNode.InnerText);
                                videoCodecs = videoCodecs + "," + videoNode.InnerText;
                            }
                            _configurationService.Set(accountName, ConfEntry.VideoCodecs, videoCodecs);
                        }
                    }
                    
                    // This writes whatever the codec helper returns for the collected names, audio
                    // then video. It is called even when the server listed no codecs.
                    _configurationService.Set(accountName, ConfEntry.Codecs, _codecHelper.UpdateCodecs(_serverCodecs));
                    // UpdateVideo is called with no arguments, once per account, right after
                    // UpdateCodecs. Its result is stored in this account's Video entry.
                    _configurationService.Set(accountName, ConfEntry.Video, _codecHelper.UpdateVideo());

                    // The increment is the last step of the loop body. An exception earlier in the
                    // body skips it, together with the rest of the reply.
                    accountId++;
                }
            }

            // ********** LDAP ***************
            XmlNode ldap = resultingXml.SelectSingleNode("/dmsresponse/configuration/address_books/ldap");
            // LDAP sits under address_books and is read once, after all accounts. Its presence
            // override below therefore acts on every account object in the list.
            if (ldap != null)
            {
                if (ldap.SelectSingleNode("server") != null)
                {
                    var value = ldap.SelectSingleNode("server").InnerText;
                    Constants.Server = value;
                    // The LDAP values are stored under entries named STUN_* and USE_IM in
                    // GENERAL_SETTINGS. Each line below pairs one LDAP field with one such entry:
                    // server, user, password, base DN, max hits, SSL. Keep these pairings if an
                    // entry is changed.
                    _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.STUN_SERVER_NAME, value);
                    // An empty server turns corporate contacts off and clears presence on every
                    // account. This overrides presence flags set from the messaging blocks above.
                    if (string.IsNullOrEmpty(value))
                    {
                        Constants.AreCorporateContacts = false;
                        // This loops over the whole list the caller passed in, which may hold more
                        // entries than the reply has account elements.
                        foreach (IAccount account in _accountServiceCollection)
                        {
                            account.PresenceEnabled = false;
                        }
                    }
                    else
                    {
                        Constants.AreCorporateContacts = true;
                    }
                }

                if (ldap.SelectSingleNode("authentication_username") != null)
                {
                    var value = ldap.SelectSingleNode("authentication_username").InnerText;
                    // These are the directory credentials. They live in Constants.UserName and
                    // Constants.UserPassword, apart from the SIP username and password stored per
                    // account folder.
                    Constants.UserName = value;
                    _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.STUN_SERVER_PORT, value);
                }
                if (ldap.SelectSingleNode("authentication_password") != null)
                {
                    var value = ldap.SelectSingleNode("authentication_password").InnerText;
                    Constants.UserPassword = value;
                    _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.STUN_USERNAME, value);
                }
                if (ldap.SelectSingleNode("base_dn") != null)
                {
                    var value = ldap.SelectSingleNode("base_dn").InnerText;
                    Constants.BaseDn = value;
                    _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.STUN_PASSWORD, value);
                }
                if (ldap.SelectSingleNode("max_hits") != null)
                {
                    var value = ldap.SelectSingleNode("max_hits").InnerText;
                    // Same rule as favorites_limit. If the element is missing, MaxHits stays at 5
                    // from the clear.
                    Constants.MaxHits = Convert.ToInt32(value);
                    // The text is parsed before it is stored. A non-numeric max_hits throws before
                    // this line, so the shared entry keeps the -1 from the clear.
                    _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.STUN_SESSION_TIMEOUT, value);
                }
                if (ldap.SelectSingleNode("authentication_method") != null)
                {
                    var value = ldap.SelectSingleNode("authentication_method").InnerText;
                    // SSL is on when the method text contains "ssl" in any letter case.
                    bool useSsl = value.ToLower().Contains("ssl");
                    Constants.UseSsl = useSsl;
                    _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.USE_IM, useSsl);
                }

                // These are attribute mappings, stored only as static fields. They are used to map
                // directory fields to contact fields.
                XmlNode ldapMappings = resultingXml.SelectSingleNode("/dmsresponse/configuration/address_books/ldap/attr_mappings");
                // Mappings are read only when an ldap element exists, because this block sits
                // inside the ldap check. Each one names a directory attribute and is stored as the
                // raw text.
                if (ldapMappings != null)
                {
                    if (ldapMappings.SelectSingleNode("display_name") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("display_name").InnerText;
                        // Constants.DisplayName here holds an LDAP attribute name. It is separate
                        // from the SIP display name stored per account folder.
                        Constants.DisplayName = value;
                    }
                    if (ldapMappings.SelectSingleNode("first_name") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("first_name").InnerText;
                        Constants.FirstName = value;
                    }
                    if (ldapMappings.SelectSingleNode("last_name") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("last_name").InnerText;
                        Constants.LastName = value;
                    }
                    if (ldapMappings.SelectSingleNode("middle_name") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("middle_name").InnerText;
                        Constants.MiddleName = value;
                    }
                    if (ldapMappings.SelectSingleNode("department") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("department").InnerText;
                        Constants.Department = value;
                    }
                    if (ldapMappings.SelectSingleNode("telephone_number") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("telephone_number").InnerText;
                        // telephone_number feeds WorkNumber and mobile feeds PhoneNumber below.
                        // The short_number and short_mobile variants feed the matching short
                        // fields.
                        Constants.WorkNumber = value;
                    }
                    if (ldapMappings.SelectSingleNode("short_number") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("short_number").InnerText;
                        Constants.ShortWorkNumber = value;
                    }
                    if (ldapMappings.SelectSingleNode("mobile") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("mobile").InnerText;
                        Constants.PhoneNumber = value;
                    }
                    if (ldapMappings.SelectSingleNode("short_mobile") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("short_mobile").InnerText;
                        Constants.ShortPhoneNumber = value;
                    }
                    if (ldapMappings.SelectSingleNode("mail") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("mail").InnerText;
                        Constants.Mail = value;
                    }
                    if (ldapMappings.SelectSingleNode("title") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("title").InnerText;
                        Constants.Title = value;
                    }
                    if (ldapMappings.SelectSingleNode("avatar") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("avatar").InnerText;
                        Constants.Avatar = value;
                    }
                    if (ldapMappings.SelectSingleNode("unique_id") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("unique_id").InnerText;
                        Constants.UniqueId = value;
                    }
                    if (ldapMappings.SelectSingleNode("presence_id") != null)
                    {
                        var value = ldapMappings.SelectSingleNode("presence_id").InnerText;
                        Constants.PresenceId = value;
                    }
                }
            }

            //******************* GENERAL SETTINGS ******************

            XmlNode configGeneralSettings = resultingXml.SelectSingleNode("/dmsresponse/configuration");
            // Read directly under configuration. avatar_url and wac_url are independent, and each
            // is stored only when present.
            if (configGeneralSettings != null)
            {
                if (configGeneralSettings.SelectSingleNode("avatar_url") != null)
                {
                    Constants.avatarUrl = configGeneralSettings.SelectSingleNode("avatar_url").InnerText;
                }

                if (configGeneralSettings.SelectSingleNode("wac_url") != null)
                {
                    Constants.wacUrl = configGeneralSettings.SelectSingleNode("wac_url").InnerText;
                }
                //******************** UPGRADE ENABLED ********************
                XmlNode upgradeNode = resultingXml.SelectSingleNode("/dmsresponse/configuration/upgrade");
                // version, type and url are read independently. For example, a reply with a url
                // but no type leaves AppMandatoryUpgrade false from the clear.
                if (upgradeNode != null)
                {
                    if (upgradeNode.SelectSingleNode("version") != null)
                    {
                        Constants.AppVersion = upgradeNode.SelectSingleNode("version").InnerText;
                    }
                    if (upgradeNode.SelectSingleNode("type") != null)
                    {
                        // The upgrade is mandatory when the type text contains "mandatory" in any
                        // letter case. Anything else counts as optional.
                        Constants.AppMandatoryUpgrade = upgradeNode.SelectSingleNode("type").InnerText.ToLower().Contains("mandatory");
                    }
                    if (upgradeNode.SelectSingleNode("url") != null)
                    {
                        Constants.AppUpgradeLink = upgradeNode.SelectSingleNode("url").InnerText;
                    }
                }
            }

            return _accountServiceCollection;
        }

        /// <summary>
        /// Resets the values that UpdateIdmsPreferences may write. Shared-folder entries are reset
        /// once per account, so they are reset the same way each time. Per-account folders are
        /// cleared only up to noOfAccounts. A folder for an account beyond the new count keeps its
        /// old values.
        /// </summary>
        private void cleanConfiguration(int noOfAccounts) {
            // For 3 accounts, the shared LICENSE_KEY is set empty three times, which ends the same
            // as once. With 0 accounts the body never runs, so no configuration entry at all is
            // reset and only the static fields below are.
            for (int a = 0; a < noOfAccounts; a++)
            {
                // The naming must match UpdateIdmsPreferences: a = 0 clears ACCOUNT1.
                string accountName = "ACCOUNT" + (a + 1);

                // These two shared entries are reset here because UpdateIdmsPreferences writes
                // them only when their elements are present.
                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.LICENSE_KEY, string.Empty);
                _configurationService.Set(ConfFolder.SIP_MEDIA_SERVICE, ConfEntry.USE_3GPP_HEADERS, false);

                // The per-account SIP entries are reset to empty text or false, the same types
                // that UpdateIdmsPreferences later writes into them.
                _configurationService.Set(accountName, ConfEntry.RegistrarHost, string.Empty);
                _configurationService.Set(ConfFolder.SIP_MEDIA_SERVICE, ConfEntry.SipRegistrarHost, string.Empty);
                _configurationService.Set(ConfFolder.SIP_MEDIA_SERVICE, ConfEntry.ItHost, string.Empty);
                _configurationService.Set(accountName, ConfEntry.UserName, string.Empty);
                _configurationService.Set(accountName, ConfEntry.PublicIdentity, string.Empty);
                _configurationService.Set(accountName, ConfEntry.AuthUserName, string.Empty);
                _configurationService.Set(accountName, ConfEntry.Password, string.Empty);
                _configurationService.Set(accountName, ConfEntry.DisplayName, string.Empty);
                _configurationService.Set(accountName, ConfEntry.RegistrarPort, string.Empty);
                _configurationService.Set(accountName, ConfEntry.Transport, string.Empty);
                _configurationService.Set(accountName, ConfEntry.UseEarlyIms, false);
                // -1 marks registration timeout and codecs as unset. Folders that store these as
                // numbers get -1 instead of an empty string.
                _configurationService.Set(accountName, ConfEntry.RegistrationTimeout, -1);
                _configurationService.Set(accountName, ConfEntry.UseStunForSip, false);
                _configurationService.Set(accountName, ConfEntry.UseStunForIce, false);
                _configurationService.Set(accountName, ConfEntry.UseTurnForIce, false);
                _configurationService.Set(accountName, ConfEntry.UseIce, false);
                _configurationService.Set(accountName, ConfEntry.StunServer, string.Empty);
                _configurationService.Set(accountName, ConfEntry.StunPort, string.Empty);
                _configurationService.Set(accountName, ConfEntry.StunUserName, string.Empty);
                _configurationService.Set(accountName, ConfEntry.StunPassword, string.Empty);
                // Reset to empty text, not false, because use_symetric_rtp is stored as text.
                _configurationService.Set(accountName, ConfEntry.UseSymetricRtp, string.Empty);
                _configurationService.Set(accountName, ConfEntry.TerminalId, string.Empty);

                // The TSM folder is shared, so this resets the tunnel values for all accounts at
                // once.
                _configurationService.Set(ConfFolder.TSM_SERVICE, ConfEntry.TSM_ENABLE, false);
                _configurationService.Set(ConfFolder.TSM_SERVICE, ConfEntry.TSM_PORT, string.Empty);
                _configurationService.Set(ConfFolder.TSM_SERVICE, ConfEntry.TSM_TUNNEL_IP, string.Empty);
                _configurationService.Set(ConfFolder.TSM_SERVICE, ConfEntry.TSM_REDUNDANCY_LEVEL, string.Empty);
                _configurationService.Set(ConfFolder.TSM_SERVICE, ConfEntry.TSM_TRASPORT_TYPE, string.Empty);
                _configurationService.Set(ConfFolder.TSM_SERVICE, ConfEntry.TSM_SIP_SERVER_IP, string.Empty);

                // Resetting these to false is what lets the true-only writes in
                // UpdateIdmsPreferences work. Without it, a true from an earlier sign-in could
                // never return to false.
                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.PRESENCE_ENABLED, false);
                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.IM_ENABLED, false);
                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.FT_ENABLED, false);
                // Reset to an empty string. UpdateIdmsPreferences writes either the element text
                // or "0" here, and only when an rcs or msrp block is present.
                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.FT_MAX_SIZE, string.Empty);
                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.SCREEN_SHARE_ENABLED, false);

                // The VPN flag and config are reset together, so a reply without vpn_tunnel leaves
                // no config from before.
                _configurationService.Set(ConfFolder.VPN_MEDIA_SERVICE, ConfEntry.TSM_VPN_ENABLED, false);
                _configurationService.Set(ConfFolder.VPN_MEDIA_SERVICE, ConfEntry.TSM_VPN_CONFIG, string.Empty);

                // Per-account codec entries. The text lists reset to empty text and the Codecs
                // entry to -1, matching the value types written later.
                _configurationService.Set(accountName, ConfEntry.AudioCodecs, string.Empty);
                _configurationService.Set(accountName, ConfEntry.VideoCodecs, string.Empty);
                _configurationService.Set(accountName, ConfEntry.Codecs, -1);
                _configurationService.Set(accountName, ConfEntry.Video, string.Empty);

                // These shared entries receive the LDAP server, user, password and base DN in
                // UpdateIdmsPreferences. They are reset to empty text to match.
                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.STUN_SERVER_NAME, string.Empty);
                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.STUN_SERVER_PORT, string.Empty);
                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.STUN_USERNAME, string.Empty);
                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.STUN_PASSWORD, string.Empty);
                // This entry receives max_hits, and -1 stands for unset, as with the other numeric
                // entries above.
                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.STUN_SESSION_TIMEOUT, -1);
                _configurationService.Set(ConfFolder.GENERAL_SETTINGS, ConfEntry.USE_IM, false);
            }

            // The static fields are reset outside the loop, so they are reset even when the reply
            // has no accounts.
            Constants.HdVideoEnabled = false;
            // Each static below is one that UpdateIdmsPreferences may write: phone settings first,
            // then the SIP, messaging, LDAP, mapping and upgrade values.
            Constants.AdvertisementEnabled = false;
            Constants.AdvertisementSource = string.Empty;
            // -1 is what FavoritesLimit holds when the reply has no favorites_limit.
            Constants.FavoritesLimit = -1;
            Constants.WPAccessEnabled = false;
            Constants.WPAuthUrl = string.Empty;
            Constants.WPLoginUrl = string.Empty;
            Constants.TestCallEnabled = false;
            Constants.TestCallNumber = string.Empty;
            Constants.CallCentreNumber = string.Empty;
            // Reset so that the first account's public identity never picks up a host from an
            // earlier sign-in.
            Constants.RegistrarHost = string.Empty;
            Constants.TerminalID = string.Empty;
            // Only the messaging blocks set this again, so without rcs or rcs_enabled it stays
            // false.
            Constants.isImEnabled = false;
            Constants.Server = string.Empty;
            // Corporate contacts stay off until an LDAP server element with non-empty text
            // arrives.
            Constants.AreCorporateContacts = false;
            Constants.UserName = string.Empty;
            Constants.UserPassword = string.Empty;
            Constants.BaseDn = string.Empty;
            // 5 is the max-hits value used when the reply gives no max_hits.
            Constants.MaxHits = 5;
            Constants.UseSsl = false;
            // The LDAP attribute mappings reset to empty text. Any mapping the reply omits stays
            // empty.
            Constants.DisplayName = string.Empty;
            Constants.FirstName = string.Empty;
            Constants.LastName = string.Empty;
            Constants.MiddleName = string.Empty;
            Constants.Department = string.Empty;
            Constants.WorkNumber = string.Empty;
            Constants.ShortWorkNumber = string.Empty;
            Constants.PhoneNumber = string.Empty;
            Constants.ShortPhoneNumber = string.Empty;
            Constants.Mail = string.Empty;
            Constants.Title = string.Empty;
            Constants.Avatar = string.Empty;
            Constants.UniqueId = string.Empty;
            Constants.PresenceId = string.Empty;
            // General and upgrade values reset last. A reply without an upgrade element leaves no
            // version, link or mandatory flag from before.
            Constants.avatarUrl = string.Empty;
            Constants.wacUrl = string.Empty;
            Constants.AppVersion = string.Empty;
            Constants.AppMandatoryUpgrade = false;
            Constants.AppUpgradeLink = string.Empty;

        }


    }
}
