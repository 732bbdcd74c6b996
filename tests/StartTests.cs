/*
 * Tests launch-time behaviour: DraratorUriScheme spotting a link among arguments and deferring its
 * call until a SIP account registers, Util.SetLanguage choosing a culture, and the watchdog's
 * heartbeat path and staleness check. SetLanguage changes the thread, process-default and
 * string-resource cultures, so the constructor captures the thread's cultures and Dispose restores
 * them. This keeps one test's language out of the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using BogheCore.Services;
using BogheCore.Services.Impl;
using BogheCore.Sip;
using Infrastructure.Global;
using Infrastructure.Services;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Prism.Events;
using Xunit;
using static BogheCore.Model.Configuration;

namespace W10v2.Tests
{
    /// <summary>
    /// The start: URI links from the launch arguments, the display language, the watchdog's heartbeat.
    /// </summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Captured when the instance is built, before the test runs, for Dispose to restore.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture, _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public StartTests()
        {
            TestEnvironment.Init();
        }

        /// <summary>
        /// xUnit calls this after each test; the defaults and the Strings culture are cleared, not
        /// restored, since they are shared by every thread.
        /// </summary>
        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            CultureInfo.DefaultThreadCurrentCulture = null;
            CultureInfo.DefaultThreadCurrentUICulture = null;
            Infrastructure.embedded.Strings.Culture = null;
        }

        // App checks e.Args on the first launch and a later launch's arguments (without the exe path).
        [Theory]
        [InlineData(true, "-watchdogautologin", "drarator:+385%201234")]
        [InlineData(false, "drarator://")]
        [InlineData(false, @"C:\calls.txt")]
        public void UriScheme_RecognisesLinksAmongArguments(bool expected, params string[] args)
        {
            // Only a link that follows other arguments counts; a bare scheme with nothing after it
            // and a file path do not.
            Assert.Equal(expected, DraratorUriScheme.Check(args));
        }

        // A link that comes before an account is registered waits for one (SipEvents hands it on).
        [Fact]
        public void UriScheme_LinkPlacesACallOnceAnAccountIsRegistered()
        {
            Win32ServiceManager manager = Win32ServiceManager.SharedManager;
            manager.UiContext = null;
            // An account with a user name, registrar host and public identity, so it can register
            // and calls can be addressed.
            manager.ConfigurationService.Set("ACCOUNT1", ConfEntry.UserName, "100");
            manager.ConfigurationService.Set("ACCOUNT1", ConfEntry.RegistrarHost, "pbx.test");
            manager.ConfigurationService.Set("ACCOUNT1", ConfEntry.PublicIdentity, "sip:100@pbx.test");
            var sip = new SipService(manager, true, 0);
            manager.SipServiceCollection = new List<ISipService> { sip };
            Global.SipAccountNumber = 0;
            // Global and SipEvents are not kept; the test relies on their construction alone.
            new Global(new EventAggregator(), null);
            new SipEvents(new EventAggregator(), null);
            try
            {
                // With no account registered, the link places no call yet.
                DraratorUriScheme.HandleSchemes(new[] { "drarator://1234/" });
                Assert.Empty(MyAVSessionManager.getActiveSessions());

                sip.Register("ACCOUNT1");

                Assert.Equal("sip:1234@pbx.test", Assert.Single(MyAVSessionManager.getActiveSessions()).RemotePartyUri);
            }
            finally
            {
                // Hangs up and empties the service list so later tests start with no call or SIP
                // service.
                MyAVSessionManager.hangupCall();
                manager.SipServiceCollection = new List<ISipService>();
            }
        }

        // App passes the stored language, else the OS culture; the client's own list decides, en-US last.
        [Theory]
        [InlineData("hr-HR", "hr-HR")]
        [InlineData("de-AT", "de-DE")]
        [InlineData("ja-JP", "en-US")]
        [InlineData("", "en-US")]
        public void Language_StoredOrOsCultureIsApplied(string requested, string applied)
        {
            // de-AT is mapped to de-DE, while ja-JP and the empty string fall back to en-US.
            CultureInfo culture = Util.SetLanguage(requested);

            Assert.Equal(applied, culture.Name);
            Assert.Equal(applied, Thread.CurrentThread.CurrentUICulture.Name);
            Assert.Equal(applied, Infrastructure.embedded.Strings.Culture.Name);
        }

        [Fact]
        public void Watchdog_HeartbeatGoesStale()
        {
            // The folder is passed with a trailing quote character; the expected result is the
            // folder plus "heartbeat", so the quote is ignored.
            string heartbeat = DraratorWatchdog.Program.HeartbeatPath(TestEnvironment.DataFolder + "\"");
            Assert.Equal(Path.Combine(TestEnvironment.DataFolder, "heartbeat"), heartbeat);
            File.Delete(heartbeat);
            // A missing heartbeat file counts as stale.
            Assert.True(DraratorWatchdog.Program.IsStale(heartbeat, DateTime.Now));

            // A freshly written file is fresh now but stale when checked as of 20 seconds later.
            File.Create(heartbeat).Close();
            Assert.False(DraratorWatchdog.Program.IsStale(heartbeat, DateTime.Now));
            Assert.True(DraratorWatchdog.Program.IsStale(heartbeat, DateTime.Now.AddSeconds(20)));
        }
    }
}
