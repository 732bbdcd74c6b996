using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Infrastructure.Services;
using Infrastructure.Support;
using Xunit;

namespace W10v2.Tests
{
    /// <summary>The start: URI links from the launch arguments, the display language, the watchdog's heartbeat.</summary>
    public class StartTests : IDisposable
    {
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture, _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public StartTests()
        {
            TestEnvironment.Init();
        }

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
        [InlineData(true, "-watchdogautologin", "tel:+385%201234")]
        [InlineData(false, "drarator:chat/")]
        [InlineData(false, @"C:\calls.txt")]
        public void UriScheme_RecognisesLinksAmongArguments(bool expected, params string[] args)
        {
            Assert.Equal(expected, DraratorUriScheme.Check(args));
        }

        // HandleSchemes carries out what TryParse reads (its dispatch to the UI thread needs WPF, so it is followed by reading).
        [Theory]
        [InlineData("drarator://video/1234/", DraratorUriScheme.UriAction.Video, "1234")]
        [InlineData("drarator:chat?number=%2B3851234", DraratorUriScheme.UriAction.Chat, "+3851234")]
        [InlineData("drarator:1234", DraratorUriScheme.UriAction.Call, "1234")]
        [InlineData("tel:+385%201234", DraratorUriScheme.UriAction.Call, "+385 1234")]
        [InlineData("\"sip:alice@pbx.test\"", DraratorUriScheme.UriAction.Call, "sip:alice@pbx.test")]
        public void UriScheme_LinkGivesActionAndTarget(string link, DraratorUriScheme.UriAction action, string target)
        {
            Assert.True(DraratorUriScheme.TryParse(link, out var readAction, out var readTarget));
            Assert.Equal(action, readAction);
            Assert.Equal(target, readTarget);
        }

        // App passes the stored language, else the OS culture; the client's own list decides, en-US last.
        [Theory]
        [InlineData("hr-HR", "hr-HR")]
        [InlineData("de-AT", "de-DE")]
        [InlineData("ja-JP", "en-US")]
        [InlineData("", "en-US")]
        public void Language_StoredOrOsCultureIsApplied(string requested, string applied)
        {
            CultureInfo culture = Util.SetLanguage(requested);

            Assert.Equal(applied, culture.Name);
            Assert.Equal(applied, Thread.CurrentThread.CurrentUICulture.Name);
            Assert.Equal(applied, Infrastructure.embedded.Strings.Culture.Name);
        }

        [Fact]
        public void Watchdog_HeartbeatGoesStale()
        {
            string heartbeat = DraratorWatchdog.Program.HeartbeatPath(TestEnvironment.DataFolder + "\"");
            Assert.Equal(Path.Combine(TestEnvironment.DataFolder, "heartbeat"), heartbeat);
            File.Delete(heartbeat);
            Assert.True(DraratorWatchdog.Program.IsStale(heartbeat, DateTime.Now));

            File.Create(heartbeat).Close();
            Assert.False(DraratorWatchdog.Program.IsStale(heartbeat, DateTime.Now));
            Assert.True(DraratorWatchdog.Program.IsStale(heartbeat, DateTime.Now.AddSeconds(20)));
        }
    }
}
