using System.Collections.Generic;
using System.Linq;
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
    /// The settings module's jobs below its view models that hold WPF types (those cannot load here): the phone
    /// system's notices reach its pages and the header.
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

        [Fact]
        public void PhoneSystemNotices_ReachTheMenuAndServicesPages()
        {
            _manager.AccountServiceCollection = new List<IAccount> { new Account(0, _events) };
            _config.Set("ACCOUNT9", ConfEntry.UserName, "1001");
            _config.Set("ACCOUNT9", ConfEntry.RegistrarHost, "pbx.test");
            var sip = new SipService(_manager, true, 0);
            new SipEvents(_events, null);
            _manager.SipServiceCollection = new List<ISipService> { sip };
            var notices = new List<object>();
            var header = new List<ForwardingStatus>();
            _events.GetEvent<DoNotDisturbServiceEvent>().Subscribe(notices.Add, ThreadOption.PublisherThread, true);
            _events.GetEvent<CallForwardingServiceEvent>().Subscribe(notices.Add, ThreadOption.PublisherThread, true);
            _events.GetEvent<CallForwardingNoReplyEvent>().Subscribe(header.Add, ThreadOption.PublisherThread, true);
            Assert.True(sip.Register("ACCOUNT9"));

            // What the phone system reports on a request of the header or the services page.
            Assert.True(sip.SubscibeToDnd(true, 0));
            Assert.True(sip.SubscibeToPbxNoReply(true, "0603", "4"));

            // SettingsMainViewModel ticks DND and ServicesOptionsViewModel shows the forwarding notice; the page's next
            // load reads the number and delay stored for the account, and the header toggles with them.
            Assert.Equal(2, notices.Count);
            Assert.Equal("0603", _config.Get("ACCOUNT1", ConfEntry.ForwardNoReplyNumber, string.Empty));
            Assert.Equal(4, _config.Get("ACCOUNT1", ConfEntry.ForwardNoReplyDelay, DEFAULT_CALL_FORWARD_NO_REPLY_DELAY));
            Assert.True(header.Last().Status);
            Assert.Equal(" 0603", header.Last().ToolTip);
            _manager.SipServiceCollection = new List<ISipService>();
        }
    }
}
