using System.Collections.Generic;
using System.IO;
using System.Linq;
using BogheCore;
using BogheCore.Generated.parsedPBx;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Services.Impl;
using Infrastructure.Events;
using Infrastructure.Events.Model;
using Infrastructure.Global;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Prism.Events;
using Xunit;
using static BogheCore.Model.Configuration;

namespace W10v2.Tests
{
    /// <summary>
    /// The settings module's jobs below its WPF view models (which cannot load here): what the services page
    /// stores is what the header shows, the phone system's notices reach its pages, and the saved ringtone plays.
    /// </summary>
    public class SettingsTests
    {
        private readonly Win32ServiceManager _manager;
        private readonly IConfigurationService _config;
        private readonly EventAggregator _events = new EventAggregator();

        public SettingsTests()
        {
            TestEnvironment.Init();
            _manager = Win32ServiceManager.SharedManager;
            _config = _manager.ConfigurationService;
            _manager.UiContext = null;
            Global.SipAccountNumber = 0;
        }

        private Account OneAccount()
        {
            var account = new Account(0, _events);
            _manager.AccountServiceCollection = new List<IAccount> { account };
            return account;
        }

        [Fact]
        public void ServicesSave_IsWhatTheHeaderTogglesWithAndShows()
        {
            Account account = OneAccount();
            var shown = new List<ForwardingStatus>();
            _events.GetEvent<CallForwardingNoReplyEvent>().Subscribe(shown.Add, ThreadOption.PublisherThread, true);

            // ServicesOptionsViewModel.SaveClick for the current account (the delay as an int), then UpdateThisAccount.
            _config.Set("ACCOUNT1", ConfEntry.ForwardNoReplyNumber, "0602");
            _config.Set("ACCOUNT1", ConfEntry.ForwardNoReplyDelay, 3);
            account.UpdateThisAccount();

            Assert.Equal(" 0602", shown.Single().ToolTip);
        }

        [Fact]
        public void PhoneSystemNotices_ReachTheMenuAndServicesPages()
        {
            OneAccount();
            _config.Set("ACCOUNT9", ConfEntry.UserName, "1001");
            _config.Set("ACCOUNT9", ConfEntry.RegistrarHost, "pbx.test");
            var sip = new SipService(_manager, true, 0);
            new SipEvents(_events, null);
            _manager.SipServiceCollection = new List<ISipService> { sip };
            var dnd = new List<DoNotDisturbEvent>();
            var forwarding = new List<ForwardingEvent>();
            _events.GetEvent<DoNotDisturbServiceEvent>().Subscribe(dnd.Add, ThreadOption.PublisherThread, true);
            _events.GetEvent<CallForwardingServiceEvent>().Subscribe(forwarding.Add, ThreadOption.PublisherThread, true);
            Assert.True(sip.Register("ACCOUNT9"));

            // Switching forwarding on without a target is refused and reports nothing (the page resets its toggle).
            Assert.False(sip.SubscibeToPbxNoReply(true, string.Empty, "2"));
            Assert.Empty(forwarding);

            Assert.True(sip.SubscibeToDnd(true, 0));
            Assert.True(sip.SubscibeToPbxNoReply(true, "0603", "4"));

            // SettingsMainViewModel ticks DND on "true"; ServicesOptionsViewModel shows a "forwardNoAns" notice,
            // and its next load reads the reported number and delay.
            Assert.Contains("true", dnd.Single().doNotDisturbOn.ToLower());
            ForwardingEvent notice = forwarding.Single();
            Assert.Equal(new[] { "forwardNoAns", "0603", "4" }, new[] { notice.forwardingType, notice.forwardTo, notice.ringCount });
            Assert.Equal("0603", _config.Get("ACCOUNT1", ConfEntry.ForwardNoReplyNumber, string.Empty));
            Assert.Equal(4, _config.Get("ACCOUNT1", ConfEntry.ForwardNoReplyDelay, DEFAULT_CALL_FORWARD_NO_REPLY_DELAY));
            _manager.SipServiceCollection = new List<ISipService>();
        }

        [Fact]
        public void Ringtone_IsTheSavedChoice()
        {
            // The speaker test (SettingsViewModel.AudioPlay) and a ringing call play the sound service's ringtone.
            var sound = (SoundService)_manager.SoundService;
            foreach (string choice in new[] { "Digital Phone", "Classic Ring" })
            {
                // SettingsViewModel.Save stores the ringtone's display name.
                _config.Set(ConfFolder.C2DSounds, ConfEntry.Ringtone, choice);
                var expected = new MemoryStream();
                var played = new MemoryStream();
                Infrastructure.Properties.Resources.ResourceManager.GetStream("ringtone_" + choice.Replace(" ", "_")).CopyTo(expected);
                sound.RingToneSource().CopyTo(played);
                Assert.Equal(expected.ToArray(), played.ToArray());
            }
        }
    }
}
