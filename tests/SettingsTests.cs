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
    /// The settings module's jobs below its WPF view models (which cannot load here): what its pages store is
    /// what the rest of the program reads, the phone system's notices reach its pages, and history clearing.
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
        public void SettingsSave_IsReadUnderTheKeysOfTheOtherModules()
        {
            // SettingsViewModel.Save writes these ...
            _config.Set(ConfFolder.GENERAL, ConfEntry.DISPLAY_LANGUAGE, "de-DE");
            _config.Set(ConfFolder.GUI, ConfEntry.AutoLogin, true);
            _config.Set(ConfFolder.GUI, ConfEntry.AwayTimeoutDelay, 15);
            _config.Set(ConfFolder.GUI, ConfEntry.ContactsShowAvatars, false);
            _config.Set(ConfFolder.GUI, ConfEntry.AddressBookShowAvatars, false);
            _config.Set(ConfFolder.GUI, ConfEntry.SyncWithExchangeIsChecked, true);

            // ... and the next start reads them: App and the login screen (language), the login screen (auto
            // login), the header (away delay), ItemContact / ItemCorporateContact (avatars), personal contacts.
            var next = new ConfigurationService(TestEnvironment.DataFolder);
            Assert.Equal("de-DE", Util.ChooseLanguage(next.Get(ConfFolder.GENERAL, ConfEntry.DISPLAY_LANGUAGE, string.Empty), Constants.Languages));
            Assert.True(next.Get(ConfFolder.GUI, ConfEntry.AutoLogin, DEFAULT_AUTO_LOGIN));
            Assert.Equal(15, next.Get(ConfFolder.GUI, ConfEntry.AwayTimeoutDelay, DEFAULT_AWAY_TIMEOUT_DELAY));
            Assert.False(next.Get(ConfFolder.GUI, ConfEntry.ContactsShowAvatars, DEFAULT_CONTACTS_SHOW_AVATARS));
            Assert.False(next.Get(ConfFolder.GUI, ConfEntry.AddressBookShowAvatars, DEFAULT_ADDRESS_BOOK_SHOW_AVATARS));
            Assert.True(next.Get(ConfFolder.GUI, ConfEntry.SyncWithExchangeIsChecked, Constants.SyncWithMicrosoftExchange));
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
            // HeaderViewModel's no-reply toggle reads number and delay as text; SetAllNumbers reads the delay as an int.
            Assert.Equal("0602", _config.Get("ACCOUNT1", ConfEntry.ForwardNoReplyNumber, string.Empty));
            Assert.Equal("3", _config.Get("ACCOUNT1", ConfEntry.ForwardNoReplyDelay, "1"));
            Assert.Equal(3, _config.Get("ACCOUNT1", ConfEntry.ForwardNoReplyDelay, DEFAULT_CALL_FORWARD_NO_REPLY_DELAY));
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

        [Theory]
        [InlineData("ClearCalls", "Sms,Message,Chat")]
        [InlineData("ClearSMS", "Audio,Message,Chat")]
        [InlineData("ClearIM", "Audio,Sms")]
        [InlineData("Clear", "")]
        public void HistoryPage_ClearsOnlyTheChosenKind(string clear, string left)
        {
            // HistoryViewModel takes the history service from the shared manager.
            IHistoryService history = _manager.HistoryService;
            history.Clear();
            history.AddEvent(new HistoryAVCallEvent(false, "sip:1002@pbx.test"));
            history.AddEvent(new HistoryMessageThread(1, "sip:1003@pbx.test", MediaType.Sms));
            history.AddEvent(new HistoryMessageThread(2, "sip:1004@pbx.test", MediaType.Message));
            history.AddEvent(new HistoryMessageThread(3, "sip:1005@pbx.test", MediaType.Chat));

            switch (clear)
            {
                case "ClearCalls": history.ClearCalls(); break;
                case "ClearSMS": history.ClearSMS(); break;
                case "ClearIM": history.ClearIM(); break;
                default: history.Clear(); break;
            }

            var kinds = history.Events.Select(e => e.MediaType.ToString()).OrderBy(k => k).ToList();
            Assert.Equal(left.Split(',').Where(k => k.Length > 0).OrderBy(k => k), kinds);
        }
    }
}
