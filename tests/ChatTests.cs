using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Threading;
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
using MainModule.ViewModels;
using Prism.Events;
using Prism.Regions;
using Xunit;
using static BogheCore.Model.Configuration;

namespace W10v2.Tests
{
    /// <summary>
    /// The chat module's message threads, sending and receiving, through ChatViewModel, MessagesHelper and the SIP
    /// event bridge (under Mono, ChatMainViewModel does not load, nor do ChatViewModel's methods that show message
    /// boxes, such as SendText).
    /// </summary>
    public class ChatTests : IDisposable
    {
        private const string Bob = "sip:200@pbx.test", Eve = "sip:300@pbx.test";
        private readonly EventAggregator _events = new EventAggregator();
        private readonly MessagesHelper _helper;
        private readonly SipService _sip;
        private readonly string _registrarHost = Constants.RegistrarHost;
        private readonly Dispatcher _dispatcher = Win32ServiceManager.SharedManager.Dispatcher;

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
            manager.AccountServiceCollection = new List<IAccount> { new Account(0, _events) };
            _helper = new MessagesHelper(_events);
            new SipEvents(_events, _helper);
            new Global(_events, null);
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
            Win32ServiceManager.SharedManager.Dispatcher = _dispatcher;
        }

        private static IHistoryService History => Win32ServiceManager.SharedManager.HistoryService;

        private static HistoryMessageThread ThreadOf(List<HistoryEvent> list, string uris, MediaType kind = MediaType.Message) =>
            list.OfType<HistoryMessageThread>().Single(t => t.MediaType == kind && MessageThreadHelper.SameParticipants(t.ThreadUris, uris));

        [Fact]
        public void Threads_AreOnePerParticipantsAndKind_NewestFirst()
        {
            // Opening a group conversation makes its thread.
            var chat = new ChatViewModel(new RegionManager(), _events, _helper);
            Global.SendInstantMessage(Bob + "," + Eve);
            int group = ThreadOf(History.EventsIm, Bob + "," + Eve).ThreadId;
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
            // The conversation was opened before, which made its thread.
            var chat = new ChatViewModel(new RegionManager(), _events, _helper);
            Global.SendInstantMessage(threadUris);
            int id = ThreadOf(History.EventsIm, threadUris).ThreadId;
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

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReceivedMessage_GoesToTheSendersThread_ReadAndShownWhenOnScreen(bool onScreen)
        {
            var chat = new ChatViewModel(new RegionManager(), _events, _helper);
            if (onScreen)
            {
                Global.SendInstantMessage(Bob);
            }

            // What SipEvents does with an incoming pager message.
            _helper.OnIncomingMessage(Bob, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("hi"));

            var received = (HistoryShortMessageEvent)ThreadOf(History.EventsIm, Bob).AllEvents.Single();
            Assert.Equal("hi", received.Content);
            Assert.Equal(HistoryEvent.StatusType.Incoming, received.Status);
            Assert.Equal(onScreen, received.Seen);
            Assert.Equal(onScreen, chat.HistoryDataSource.Contains(received));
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
            _helper.OnIncomingMessage(Bob, "application/vnd.3gpp.sms", Encoding.UTF8.GetBytes("hi"));
            HistoryMessageThread row = ThreadOf(History.EventsIm, Bob, MediaType.Sms);

            // Opening the row (ItemHistoryMessageThread) opens the conversation as an SMS one: it shows the
            // thread's message and counts SMS characters under the input.
            var chat = new ChatViewModel(new RegionManager(), _events, _helper);
            Global.OpenMessages(new MessagesData(row.ThreadId, row.ThreadName, StringUtils.GetListFromString(row.ThreadUris), row.MediaType));
            chat.TextBoxInput = "Hello";
            chat.TextBoxInputTextChangedCommand.Execute();
            Assert.Equal("5/160", chat.TextBlockNumberOfCharacters);

            Assert.Equal(new[] { "hi" }, chat.HistoryDataSource.Cast<HistoryShortMessageEvent>().Select(m => m.Content));
            Assert.Equal(MediaType.Sms, Assert.Single(History.EventsIm).MediaType);
        }

        [Fact]
        public void SendingAFile_InAConversation_TransfersIt_AndFilesItInThatConversationsThread()
        {
            // The UI thread's dispatcher, which the manager takes when it starts (the transfer's events are handled on it).
            Win32ServiceManager.SharedManager.Dispatcher = Dispatcher.CurrentDispatcher;
            _helper.OnIncomingMessage(Bob, "text/plain", Encoding.UTF8.GetBytes("im"));
            _helper.OnIncomingMessage(Bob, "application/vnd.3gpp.sms", Encoding.UTF8.GetBytes("sms"));
            // The conversation is Bob's SMS one; he also has an IM conversation.
            HistoryMessageThread sms = ThreadOf(History.EventsIm, Bob, MediaType.Sms);
            var chat = new ChatViewModel(new RegionManager(), _events, _helper);
            Global.OpenMessages(new MessagesData(sms.ThreadId, sms.ThreadName, StringUtils.GetListFromString(sms.ThreadUris), sms.MediaType));
            string file = Path.Combine(TestEnvironment.DataFolder, "report.txt");
            File.WriteAllText(file, "report");

            // SendFileCommand asks for the file in a WPF dialog, then sends it to each participant like this.
            typeof(ChatViewModel).GetMethod("SendFile", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string), typeof(string) }, null)
                .Invoke(chat, new object[] { file, Bob });

            var sent = Assert.IsType<HistoryFileTransferEvent>(ThreadOf(History.EventsIm, Bob, MediaType.Sms).AllEvents[0]);
            Assert.Equal(file, sent.FilePath);
            // The whole file went out, so the transfer's session is closed; the conversation on screen shows the file.
            Assert.Equal(InviteState.Terminated, sent.MsrpSession.State);
            Assert.Contains(sent, chat.HistoryDataSource);
            Assert.Equal(2, History.EventsIm.Count);
            // The Chats link to Bob opens his IM conversation as it was.
            Global.SendInstantMessage(Bob);
            Assert.Equal(new[] { "im" }, chat.HistoryDataSource.Cast<HistoryShortMessageEvent>().Select(m => m.Content));
        }

        [Fact]
        public void UnseenCount_IsShownFromTheStart_RisesWithAMessageForAConversationNotOnScreen_AndClearsOnceItIsOpened()
        {
            // Messages left unseen by an earlier run, more than the 31 newest the conversation shows when opened.
            for (int i = 0; i < 34; i++)
            {
                _helper.OnIncomingMessage(Bob, "text/plain", Encoding.UTF8.GetBytes("hi " + i));
            }
            var menu = new MainViewModel(null, _events, _helper);
            Assert.Equal(34, menu.UnseenMessages);
            var chat = new ChatViewModel(new RegionManager(), _events, _helper);
            Global.OpenMessages(new MessagesData(MessageThreadHelper.GetThreadId(Bob, MediaType.Sms), string.Empty, new List<string> { Bob }, MediaType.Sms));

            // With Bob's SMS conversation on screen, his instant message is for another conversation.
            _helper.OnIncomingMessage(Bob, "text/plain", Encoding.UTF8.GetBytes("hi"));
            Assert.Equal(35, menu.UnseenMessages);
            Assert.Empty(chat.HistoryDataSource);

            Global.SendInstantMessage(Bob);
            Assert.True(SpinWait.SpinUntil(() => menu.UnseenMessages == 0, TimeSpan.FromSeconds(10)));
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
