using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BogheCore.Services;
using BogheCore.Services.Impl;
using BogheCore.Sip;
using IdmsServer;
using Infrastructure.embedded;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using LoginModule.Model;
using org.doubango.tinyWRAP;
using Prism.Events;
using SettingModule.ViewModels;
using Xunit;
using static BogheCore.Model.Configuration;

namespace W10v2.Tests
{
    /// <summary>
    /// The login module's provisioning (IDMS) sign-in, its cache and codec ranking, the registration's outcome reaching the login screen and the main view, and the upgrade check.
    /// </summary>
    public class LoginTests : IDisposable
    {
        private const string Document =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><dmsresponse><license>LIC-7</license><configuration><sip_accounts><account>" +
            "<registrar>pbx.test</registrar><username>{0}</username><authentication_password>pw</authentication_password>" +
            "<audio_codecs><audio_codec>PCMU</audio_codec><audio_codec>G729A</audio_codec><audio_codec>PCMA</audio_codec></audio_codecs>" +
            "<video_codecs><video_codec>VP8</video_codec><video_codec>H264BP</video_codec></video_codecs>" +
            "</account></sip_accounts><upgrade><version>9.1.0.0</version></upgrade></configuration></dmsresponse>";

        private readonly EventAggregator _events = new EventAggregator();
        private readonly string _key = Constants.xmlEncryptionKey, _server = Constants.IdmsServer;
        private readonly IConfigurationService _config = Win32ServiceManager.SharedManager.ConfigurationService;
        private readonly string _cache;

        public LoginTests()
        {
            TestEnvironment.Init();
            _cache = _config.GetFullPath("IDMS.xml");
            File.Delete(_cache);
        }

        public void Dispose()
        {
            Constants.xmlEncryptionKey = _key;
            Constants.IdmsServer = _server;
            Win32ServiceManager.SharedManager.SipServiceCollection = new List<ISipService>();
            Win32ServiceManager.SharedManager.AccountServiceCollection = new List<IAccount>();
            File.Delete(_cache);
        }

        /// <summary>
        /// As the container builds it: Parse and the helper each get their own CodecHelper.
        /// </summary>
        private RegistrationHelper NewHelper()
        {
            return new RegistrationHelper(new Parse(new CodecHelper()), new CodecHelper(), _events);
        }

        private static StandInServer StartServer(string document, string error = null)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Constants.IdmsServer = "http://127.0.0.1:" + port + "/";
            var server = new StandInServer(Constants.IdmsServer, "alice", "secret", document) { Error = error };
            server.Start();
            return server;
        }

        /// <summary>
        /// The login's next step after a reply: PrepareDataAndEstablishConnection provisions its accounts and ranks their
        /// codecs; then RegisterAccounts, which shows WPF windows, cannot be compiled under Mono (no PresentationFramework).
        /// </summary>
        private static void Prepare(RegistrationHelper helper)
        {
            Assert.Throws<FileNotFoundException>(() => helper.PrepareDataAndEstablishConnection(false, false));
        }

        [Theory]
        [InlineData("")]
        [InlineData("Dr4r4t0r")]
        public async Task SignIn_CachesTheReply_WhichProvisionsAccountAndCodecRanks(string key)
        {
            Constants.xmlEncryptionKey = key;
            RegistrationHelper helper = NewHelper();
            using (var server = StartServer(string.Format(Document, "alice-sip")))
            {
                Assert.Equal(string.Empty, await helper.ConnectToIdms("alice", "secret"));
                Assert.Equal(key.Length == 8, !File.ReadAllText(_cache).Contains("alice-sip"));
                Prepare(helper);

                Assert.Equal("alice-sip", _config.Get("ACCOUNT1", ConfEntry.UserName, string.Empty));
                Assert.Equal(",PCMU,G729AB,PCMA", _config.Get("ACCOUNT1", ConfEntry.AudioCodecs, string.Empty));
                Assert.Equal("9.1.0.0", Constants.AppVersion);
                // Ranks in the provisioned order (audio and video each from 0), as the stack stand-in keeps them.
                Assert.Equal(new[] { 0, 1, 2, 0, 1 }, new[] { tdav_codec_id_t.tdav_codec_id_pcmu, tdav_codec_id_t.tdav_codec_id_g729ab,
                    tdav_codec_id_t.tdav_codec_id_pcma, tdav_codec_id_t.tdav_codec_id_vp8, tdav_codec_id_t.tdav_codec_id_h264_bp }
                    .Select(SipStack.getCodecPriority));

                // The next request sends back the provisioned licence.
                helper.SendIdmsRequest("alice", "secret");
                Assert.Contains("<license>LIC-7</license>", server.LastRequest);
            }
        }

        [Fact]
        public async Task HelpsCallCentreEntry_CallsTheNumberTheSignInNamed()
        {
            RegistrationHelper helper = NewHelper();
            string document = string.Format(Document, "alice-sip").Replace("<upgrade>",
                "<phone_settings><call_center_call><number>0800</number></call_center_call></phone_settings><upgrade>");
            using (StartServer(document))
            {
                Assert.Equal(string.Empty, await helper.ConnectToIdms("alice", "secret"));
            }
            Prepare(helper);
            Assert.True(SipAccount("alice-sip", new List<string>()).Register("ACCOUNT1"));
            Global.SipAccountNumber = 0;

            new HelpViewModel().OpenLinkCommand.Execute("6");

            Assert.Equal("sip:0800@pbx.test", MyAVSessionManager.getSelectedSession()?.RemotePartyUri);
            MyAVSessionManager.hangupCall();
        }

        /// <summary>
        /// A SIP account as provisioning stores it, and the outcomes the login screen is given (HideLoadingEvent, LoginErrorMessageEvent).
        /// </summary>
        private ISipService SipAccount(string userName, List<string> outcomes)
        {
            _config.Set("ACCOUNT1", ConfEntry.UserName, userName);
            _config.Set("ACCOUNT1", ConfEntry.RegistrarHost, "pbx.test");
            var sip = new SipService(Win32ServiceManager.SharedManager, true, 0);
            Win32ServiceManager.SharedManager.SipServiceCollection = new List<ISipService> { sip };
            _events.GetEvent<HideLoadingEvent>().Subscribe(outcomes.Add, ThreadOption.PublisherThread, true);
            _events.GetEvent<LoginErrorMessageEvent>().Subscribe(outcomes.Add, ThreadOption.PublisherThread, true);
            return sip;
        }

        [Fact]
        public void Registration_DoneBeforeTheSipEventBridge_ReachesTheMainView()
        {
            // The offline auto-login registers the account (RegisterAccounts, which cannot run here: see Prepare) while the
            // modules start, before App makes the SIP event bridge; MainModule shows the main view on a HideLoadingEvent without error.
            var outcomes = new List<string>();
            Assert.True(SipAccount("alice-sip", outcomes).Register("ACCOUNT1"));
            new SipEvents(_events, null);
            Assert.Equal(new[] { string.Empty }, outcomes);
        }

        [Fact]
        public void Registration_Refused_ShowsTheLoginError()
        {
            var outcomes = new List<string>();
            ISipService sip = SipAccount(string.Empty, outcomes);
            new SipEvents(_events, null);
            Assert.False(sip.Register("ACCOUNT1"));
            Assert.Equal(new[] { Strings.ErrorServiceCannotBePerformed }, outcomes);
        }

        [Theory]
        [InlineData("wrong", null, nameof(Strings.WrongCredentials))]
        [InlineData("secret", "Licence expired", null)]
        [InlineData("secret", "", nameof(Strings.ErrorServiceCannotBePerformed))]
        public async Task SignIn_Refused_ShowsTheReason(string password, string error, string text)
        {
            using (StartServer(string.Format(Document, "x"), error))
            {
                string shown = await NewHelper().ConnectToIdms("alice", password);
                Assert.Equal(text == null ? error : Strings.ResourceManager.GetString(text), shown);
            }
            Assert.False(File.Exists(_cache));
        }

        [Fact]
        public void SignIn_BadReplyOrNoServer_GiveErrors()
        {
            using (StartServer("not xml"))
                Assert.Equal(Strings.ErrorServiceCannotBePerformed, NewHelper().SendIdmsRequest("alice", "secret"));
            // The server is gone now: nothing answers on its port.
            Assert.Equal(Strings.ErrorNoConnectionToInternet, NewHelper().SendIdmsRequest("alice", "secret"));
            // A server field the login screen makes no address of (a space in the host) is an error, not a sign-in.
            Constants.IdmsServer = "https://bad host/sa/dms/itphonew/provision";
            Assert.Equal(Strings.ErrorServiceCannotBePerformed, NewHelper().SendIdmsRequest("alice", "secret"));
        }

        [Theory]
        [InlineData("1.0.0.1", "1.0.0.2", true)]
        [InlineData("1.2.0.0", "2.0.0.0", true)]
        [InlineData("1.2.0.0", "1.1.9.9", false)]
        [InlineData("1.2.3.4", "", false)]
        public void UpgradeNeeded_WhenTheProvisionedVersionIsNewer(string current, string provisioned, bool expected)
        {
            Assert.Equal(expected, NewHelper().IsUpgradeNeeded(current, provisioned));
        }
    }
}
