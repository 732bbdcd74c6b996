using System.Collections.Generic;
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
    /// The header's jobs through the Infrastructure and SIP-core paths its view model drives (the view model
    /// itself holds brushes, so it does not load under Mono). The set-up is the state
    /// after login with the second provisioned account chosen: one SIP service at index 0, started with
    /// ACCOUNT2, while the client keeps that account's settings in "ACCOUNT" + (SipAccountNumber + 1).
    /// </summary>
    public class HeaderTests
    {
        private readonly EventAggregator _events = new EventAggregator();
        private readonly Win32ServiceManager _manager = Win32ServiceManager.SharedManager;
        private readonly IConfigurationService _config;
        private readonly SipService _sip;
        private readonly SipEvents _sipEvents;

        public HeaderTests()
        {
            TestEnvironment.Init();
            _manager.UiContext = null;
            _config = _manager.ConfigurationService;
            _config.Set("ACCOUNT2", ConfEntry.UserName, "2000");
            _config.Set("ACCOUNT2", ConfEntry.RegistrarHost, "pbx.test");
            _sip = new SipService(_manager, true, 1);
            _manager.AccountServiceCollection = new List<IAccount> { new Account(1, _events) };
            _manager.SipServiceCollection = new List<ISipService> { _sip };
            _sipEvents = new SipEvents(_events, null);
            _sipEvents.SetSipAccountNumber(0);
            _sip.Start("ACCOUNT2");
            _sip.Register("ACCOUNT2");
        }

        // Choosing an account makes it current and shows its forwarding states in the header.
        [Fact]
        public void ChoosingAnAccount_MakesItCurrent_AndShowsItsForwarding()
        {
            var second = new Account(2, _events);
            _manager.AccountServiceCollection.Add(second);
            _manager.SipServiceCollection.Add(new SipService(_manager, true, 2));
            _config.Set("ACCOUNT2", ConfEntry.ForwardBusyNumber, "3001");
            second.IsPbxBusyEnabled = true;
            ForwardingStatus shown = null;
            _events.GetEvent<CallForwardingBusyEvent>().Subscribe(s => shown = s, ThreadOption.PublisherThread, true);

            _sipEvents.SetSipAccountNumber(1);

            Assert.Equal(1, Global.SipAccountNumber);
            Assert.Equal(1, _sipEvents.SipAccountNumber);
            Assert.True(shown.Status);
            Assert.Equal(" 3001", shown.ToolTip);
        }
    }
}
