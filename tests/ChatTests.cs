using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BogheCore;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Services.Impl;
using BogheCore.Sip;
using BogheCore.Sip.Events;
using BogheCore.Utils;
using ChatModule.ViewModels;
using Infrastructure.Events;
using Infrastructure.Events.Model;
using Infrastructure.Global;
using Infrastructure.Services;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Prism.Events;
using Prism.Regions;
using Xunit;
using static BogheCore.Model.Configuration;

namespace W10v2.Tests
{
    /// <summary>
    /// The chat module's message threads, sending and receiving, done as ChatViewModel and the SIP event bridge
    /// do it (the view models hold DispatcherTimers and WPF views, so they do not load under Mono).
    /// </summary>
    public class ChatTests : IDisposable
    {
        private const string Bob = "sip:200@pbx.test", Eve = "sip:300@pbx.test";
        private readonly EventAggregator _events = new EventAggregator();
        private readonly MessagesHelper _helper;
        private readonly SipService _sip;
        private readonly string _registrarHost = Constants.RegistrarHost;

        public ChatTests()
        {
            TestEnvironment.Init();
            Win32ServiceManager manager = Win32ServiceManager.SharedManager;
            manager.UiContext = null;
            manager.ConfigurationService.Set("ACCOUNT1", ConfEntry.UserName, "100");
            manager.ConfigurationService.Set("ACCOUNT1", ConfEntry.RegistrarHost, "pbx.test");
            manager.ConfigurationService.Set("ACCOUNT1", ConfEntry.PublicIdentity, "sip:100@pbx.test");
            _sip = new SipService(manager, true, 0);
            manager.SipServiceCollection = new List<ISipService> { _sip };
            _sip.Register("ACCOUNT1");
            Global.SipAccountNumber = 0;
            Global.currentMessagingUri = string.Empty;
            Constants.RegistrarHost = "pbx.test";
            manager.HistoryService.Clear();
            _helper = new MessagesHelper(_events);
            new SipEvents(_events, _helper);
            // Busy with messages muted then (a settings-page option): no new-message sound, since the wave player of
            // Mono has no sound device here and keeps a thread busy for each sound it is given.
            manager.ConfigurationService.Set("ACCOUNT1", ConfEntry.presenceState, PresenceStatus.Busy.ToString());
            manager.ConfigurationService.Set(ConfFolder.Sounds, ConfEntry.MuteSoundForIMAndSMSWhenBusy, true);
        }

        public void Dispose()
        {
            Global.currentMessagingUri = string.Empty;
            Win32ServiceManager.SharedManager.SipServiceCollection = new List<ISipService>();
            Constants.RegistrarHost = _registrarHost;
        }

        private static IHistoryService History => Win32ServiceManager.SharedManager.HistoryService;

        private static HistoryMessageThread ThreadOf(List<HistoryEvent> list, string uris, MediaType kind = MediaType.Message) =>
            list.OfType<HistoryMessageThread>().Single(t => t.MediaType == kind && MessageThreadHelper.SameParticipants(t.ThreadUris, uris));

        private List<HistoryEvent> Refreshed()
        {
            var shown = new List<HistoryEvent>();
            _events.GetEvent<RefreshMessage>().Subscribe(shown.Add, ThreadOption.PublisherThread, true);
            return shown;
        }

        [Fact]
        public void Threads_AreOnePerParticipantsAndKind_NewestFirst()
        {
            // Opening a group conversation makes its thread (ChatViewModel.OpenMessages).
            int group = MessageThreadHelper.GetThreadId(Bob + "," + Eve, MediaType.Message);
            MessageThreadHelper.GetMessagingThread(group, "Team", Bob + "," + Eve, "200,300", true, MediaType.Message);
            Assert.Equal(group, MessageThreadHelper.GetThreadId(Eve + "," + Bob, MediaType.Message));

            var sms = new HistoryShortMessageEvent(MessageThreadHelper.GetThreadId(Bob, MediaType.Sms), Bob, MediaType.Sms)
            { Status = HistoryEvent.StatusType.Incoming, Content = "sms" };
            _helper.AddMessagingEvent(sms, Bob);
            var im = new HistoryShortMessageEvent(MessageThreadHelper.GetThreadId(Bob, MediaType.Message), Bob, MediaType.Message)
            { Status = HistoryEvent.StatusType.Outgoing, Content = "im", Seen = true };
            _helper.AddMessagingEvent(im, Bob);

            Assert.NotEqual(group, im.ThreadId);
            Assert.NotEqual(sms.ThreadId, im.ThreadId);
            Assert.Same(sms, ThreadOf(History.EventsSms, Bob, MediaType.Sms).AllEvents.Single());
            Assert.Same(im, ThreadOf(History.EventsIm, Bob).AllEvents.Single());
            // The thread with the newest message comes first in the list ChatMainViewModel shows.
            Assert.Equal(im.ThreadId, History.EventsIm[0].ThreadId);
            Assert.Empty(ThreadOf(History.EventsIm, Bob + "," + Eve).AllEvents);
        }

        [Theory]
        [InlineData("200", Bob)]
        [InlineData(Eve + "," + Bob, Bob + "," + Eve)]
        public void SendInstantMessage_OpensTheConversationOnTheThreadOfThoseParticipants(string numberOrUris, string threadUris)
        {
            new Global(_events, null);
            int id = MessageThreadHelper.GetThreadId(threadUris, MediaType.Message);
            MessageThreadHelper.GetMessagingThread(id, string.Empty, threadUris, null, threadUris.Contains(","), MediaType.Message);
            MessagesData opened = null;
            int details = 0;
            _events.GetEvent<OpenMessagesEvent>().Subscribe(d => opened = d, ThreadOption.PublisherThread, true);
            _events.GetEvent<ChatDetailsOpenCloseEvent>().Subscribe(d => details = d, ThreadOption.PublisherThread, true);

            Global.SendInstantMessage(numberOrUris);

            Assert.NotNull(opened);
            Assert.Equal(id, opened.ThreadId);
            Assert.Equal(MediaType.Message, opened.Type);
            Assert.True(MessageThreadHelper.SameParticipants(threadUris, StringUtils.GetStringFromList(opened.RemotePartyUris)));
            Assert.Equal(1, details);
        }

        [Fact]
        public void MessageToTheOwnAddress_ArrivesAsIncomingInItsThread()
        {
            const string Self = "sip:100@pbx.test";
            Global.currentMessagingUri = Self;
            var received = new ManualResetEventSlim();
            _sip.onMessagingEvent += (s, e) => { if (e.Type == MessagingEventTypes.Incoming) received.Set(); };

            Assert.True(new MyMessagingSession(_sip.SipStack, Self).SendTextMessage("note to self"));

            Assert.True(received.Wait(TimeSpan.FromSeconds(10)));
            Assert.Contains(ThreadOf(History.EventsIm, Self).AllEvents.OfType<HistoryShortMessageEvent>(),
                m => m.Content == "note to self" && m.Status == HistoryEvent.StatusType.Incoming);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReceivedMessage_GoesToTheSendersThread_ReadAndShownWhenOnScreen(bool onScreen)
        {
            if (onScreen) Global.currentMessagingUri = Bob;
            var shown = Refreshed();

            // What SipEvents does with an incoming pager message.
            _helper.OnIncomingMessage(Bob, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("hi"));

            var received = (HistoryShortMessageEvent)ThreadOf(History.EventsIm, Bob).AllEvents.Single();
            Assert.Equal("hi", received.Content);
            Assert.Equal(HistoryEvent.StatusType.Incoming, received.Status);
            Assert.Equal(onScreen, received.Seen);
            Assert.Equal(onScreen ? 1 : 0, shown.Count);
        }

        [Theory]
        [InlineData("application/vnd.3gpp.sms", MediaType.Sms, "hi")]
        [InlineData("image/png", MediaType.Message, "image/png not supported as content type")]
        [InlineData("application/im-iscomposing+xml", (MediaType)0, null)]
        public void ReceivedContentTypes_AreFiledByKind_AndTypingNoticesDropped(string contentType, MediaType kind, string content)
        {
            _helper.OnIncomingMessage(Eve, contentType, Encoding.UTF8.GetBytes("hi"));

            // The Chats screen lists every kind of thread.
            List<HistoryEvent> threads = History.EventsIm;
            if (content == null)
            {
                Assert.Empty(threads);
                return;
            }
            var thread = (HistoryMessageThread)Assert.Single(threads);
            Assert.Equal(kind, thread.MediaType);
            Assert.Equal(content, ((HistoryShortMessageEvent)thread.AllEvents.Single()).Content);
        }

        [Fact]
        public void SmsThread_OpensAsAnSmsConversation_AndIsListedOnTheChatsScreen()
        {
            Win32ServiceManager.SharedManager.AccountServiceCollection = new List<IAccount> { new Account(0, _events) };
            _helper.OnIncomingMessage(Bob, "application/vnd.3gpp.sms", Encoding.UTF8.GetBytes("hi"));
            HistoryMessageThread row = ThreadOf(History.EventsIm, Bob, MediaType.Sms);

            // Opening the row (ItemHistoryMessageThread) opens the conversation as an SMS one: it shows the
            // thread's message and counts SMS characters under the input.
            var chat = new ChatViewModel(new RegionManager(), _events, _helper);
            _events.GetEvent<OpenMessagesEvent>().Publish(
                new MessagesData(row.ThreadId, row.ThreadName, StringUtils.GetListFromString(row.ThreadUris), row.MediaType));
            chat.TextBoxInput = "Hello";
            chat.TextBoxInputTextChangedCommand.Execute();
            Assert.Equal("5/160", chat.TextBlockNumberOfCharacters);

            Assert.Equal(new[] { "hi" }, chat.HistoryDataSource.Cast<HistoryShortMessageEvent>().Select(m => m.Content));
            Assert.Equal(MediaType.Sms, Assert.Single(History.EventsIm).MediaType);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ThreadContact_IsTheStoredCorporateOrPersonalContactOfItsNumber(bool corporate)
        {
            IContactService contacts = Win32ServiceManager.SharedManager.ContactService;
            var contact = new Contact { DisplayName = "Thread contact", Work1Phone = "4702", IsCorporate = corporate, IsFavourite = true };
            Assert.True(contacts.ContactAdd(contact));
            try
            {
                // The thread is made when the first message from that number arrives.
                _helper.OnIncomingMessage("sip:4702@pbx.test", "text/plain", Encoding.UTF8.GetBytes("hi"));

                Assert.Equal(contact.UniqueId, ThreadOf(History.EventsIm, "sip:4702@pbx.test").CorporateContact?.UniqueId);
            }
            finally
            {
                contacts.ContactDelete(contact);
            }
        }

        [Theory]
        [InlineData("", 1, "")]
        [InlineData("a€", 1, "3/160")]
        [InlineData("Привет", 1, "6/70")]
        [InlineData("a", 161, "161/306")]
        public void SmsCounter_CountsGsmAndUnicodeTextAndItsParts(string text, int times, string shown)
        {
            // What ChatViewModel.TextBoxInputTextChanged shows under the input of an SMS thread.
            Assert.Equal(shown, Util.GetNumberOfCharacters(string.Concat(Enumerable.Repeat(text, times))));
        }
    }
}
