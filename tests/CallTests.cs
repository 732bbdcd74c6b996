/*
 * Exercises the call module through its view models on one registered SIP account, user 100 on
 * pbx.test. Sessions, the SIP service list, the registrar host, the history and the call module
 * are shared between test instances. So the constructor resets them before each test (hanging up
 * every session, registering the account again, clearing the history), and Dispose undoes its
 * changes. Calls are placed through the dial pad's commands or Global.MakeAudioCall, and the tests
 * check MyAVSessionManager's sessions, the history entries left after hang-up and the
 * configuration entries set by a missed call. Incoming calls are answered or declined by a handler
 * on the static IncomingCallRequest, which plays the part of the view that asks the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using BogheCore;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Services.Impl;
using BogheCore.Sip;
using CallModule;
using CallModule.Model;
using CallModule.ViewModels;
using Infrastructure.Global;
using Infrastructure.Services;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using MainModule.ViewModels;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Xunit;
using static BogheCore.Model.Configuration;

namespace W10v2.Tests
{
    /// <summary>
    /// The call module's dial pad, in-call keypad and call placing, on a started SIP account of the SIP core stand-in.
    /// </summary>
    public class CallTests : IDisposable
    {
        /// <summary>
        /// A fresh aggregator for each test instance, handed to the view models that test builds.
        /// </summary>
        private readonly EventAggregator _events = new EventAggregator();
        /// <summary>
        /// Kept so Dispose can put back the registrar host that the constructor overwrites with
        /// pbx.test.
        /// </summary>
        private readonly string _registrarHost = Constants.RegistrarHost;
        /// <summary>
        /// The call module as the program makes it once: from then on it follows the accounts' calls.
        /// </summary>
        private static CallModuleModule _module;

        public CallTests()
        {
            TestEnvironment.Init();
            Win32ServiceManager manager = Win32ServiceManager.SharedManager;
            // Ends any session an earlier test left open; the tests below expect no active session
            // at their start, as Assert.Single and Assert.Empty on getActiveSessions show.
            MyAVSessionManager.hangupCall();
            // Account 100 on pbx.test: 100 is the own number dialled in the missed-call test, and
            // pbx.test is the host every dialled URI below is checked against.
            manager.ConfigurationService.Set("ACCOUNT1", ConfEntry.UserName, "100");
            manager.ConfigurationService.Set("ACCOUNT1", ConfEntry.RegistrarHost, "pbx.test");
            manager.ConfigurationService.Set("ACCOUNT1", ConfEntry.PublicIdentity, "sip:100@pbx.test");
            var sip = new SipService(manager, true, 0);
            // The new list replaces the whole collection, so no account of an earlier test
            // remains; Dispose empties it again.
            manager.SipServiceCollection = new List<ISipService> { sip };
            sip.Register("ACCOUNT1");
            // Index 0 is the only service in the list just set.
            Global.SipAccountNumber = 0;
            Constants.RegistrarHost = "pbx.test";
            // Cleared so history assertions see only the running test's events, which lets the
            // first test read its record at Events[0].
            manager.HistoryService.Clear();
            _module = _module ?? new CallModuleModule(null, _events);
            // Busy with calls muted then (a settings-page option): incoming calls ring silently, since the wave player
            // of Mono has no sound device here and keeps a thread busy for each sound it is given.
            manager.ConfigurationService.Set("ACCOUNT1", ConfEntry.presenceState, PresenceStatus.Busy.ToString());
            manager.ConfigurationService.Set(ConfFolder.Sounds, ConfEntry.MuteSoundForVoiceWhenBusy, true);
        }

        public void Dispose()
        {
            // Ends calls an assertion may have left open before the account list is emptied, so
            // the next test starts with none.
            MyAVSessionManager.hangupCall();
            Win32ServiceManager.SharedManager.SipServiceCollection = new List<ISipService>();
            Constants.RegistrarHost = _registrarHost;
        }

        private static IHistoryService History => Win32ServiceManager.SharedManager.HistoryService;

        [Fact]
        public void DialledNumber_IsCalled_ListedAsOngoing_AndRecordedWhenTheCallEnds()
        {
            var pad = new KeypadViewModel(_events);
            foreach (string key in new[] { "1", "2", "3", "4" })
            {
                pad.KeypadPressDelegateCommand.Execute(key);
            }
            pad.MakeVoiceCallCommand.Execute("false");

            MyAVSession session = Assert.Single(MyAVSessionManager.getActiveSessions());
            Assert.Equal("sip:1234@pbx.test", session.RemotePartyUri);
            Assert.Equal(MediaType.Audio, session.MediaType);
            Assert.Same(session, MyAVSessionManager.getSelectedSession());
            Assert.Equal(string.Empty, pad.KeypadNumber);

            // Hanging up ends the only session; the recorded number is the bare 1234, without the
            // sip: prefix or the host.
            session.HangUpCall();
            Assert.Empty(MyAVSessionManager.getActiveSessions());
            var recorded = Assert.IsType<HistoryAVCallEvent>(History.Events[0]);
            Assert.Equal("1234", recorded.Number);
            Assert.Equal(HistoryEvent.StatusType.Outgoing, recorded.Status);
        }

        [Fact]
        public void CallToTheOwnNumber_RingsIn_AndIsMissedWhenNeverAnswered_MarkingTheMenusHistoryEntry()
        {
            // Made before the call, so the menu exists when the missed call is reported and can
            // show it through HasMissedCalls.
            var menu = new MainViewModel(null, _events, new MessagesHelper(_events));
            var pad = new KeypadViewModel(_events);
            pad.KeypadNumber = "100";
            // Dialling 100, the account's own user name, gives two sessions on the one account:
            // the outgoing call and the incoming one it rings in as.
            pad.MakeVoiceCallCommand.Execute("false");

            MyAVSession incoming = MyAVSessionManager.getActiveSessions().Single(s => s.State == InviteState.Incoming);
            MyAVSession outgoing = MyAVSessionManager.getActiveSessions().Single(s => s != incoming);
            Assert.Equal("sip:100@pbx.test", incoming.RemotePartyUri);
            Assert.False(outgoing.IsConnected);

            // Hanging up the caller's side ends both sessions; the incoming side was never
            // answered, which is what the Missed status and the GUI folder entries below reflect.
            outgoing.HangUpCall();
            Assert.Empty(MyAVSessionManager.getActiveSessions());
            var missed = History.Events.OfType<HistoryAVCallEvent>().Single(e => e.Status == HistoryEvent.StatusType.Missed);
            Assert.Equal("100", missed.Number);
            Assert.True(menu.HasMissedCalls);
            Assert.True(Win32ServiceManager.SharedManager.ConfigurationService.Get(ConfFolder.GUI, ConfEntry.ARE_MISSED_EVENTS, false));
            Assert.Equal("Audio", Win32ServiceManager.SharedManager.ConfigurationService.Get(ConfFolder.GUI, ConfEntry.MISSED_EVENT_TYPES, string.Empty));
        }

        [Theory]
        [InlineData(true, HistoryEvent.StatusType.Incoming)]
        [InlineData(false, HistoryEvent.StatusType.Rejected)]
        public void IncomingCall_IsPutToTheUser_AndRecordedAsAnsweredOrDeclined(bool answer, HistoryEvent.StatusType recorded)
        {
            IncomingCallConfirmation asked = null;
            // Acts as the view: keeps the question, sets the answer from the test data and calls
            // Callback at once, so the answer is given while MakeAudioCall runs and asked is set
            // when it returns.
            EventHandler<InteractionRequestedEventArgs> view = (s, e) =>
            {
                asked = (IncomingCallConfirmation)e.Context;
                asked.Confirmed = answer;
                e.Callback();
            };
            CallModuleModule.IncomingCallRequest.Raised += view;
            try
            {
                Global.MakeAudioCall("100", false);
            }
            finally
            {
                // Removed in finally because IncomingCallRequest is static; a handler left on it
                // would answer the calls of later tests.
                CallModuleModule.IncomingCallRequest.Raised -= view;
            }

            var incoming = (MyAVSession)asked.Session;
            Assert.Equal("100", asked.Content);
            Assert.Equal(answer, incoming.IsConnected);
            // Answered: the outgoing and the incoming session both count as connected, giving 2;
            // declined: neither, giving 0.
            Assert.Equal(answer ? 2 : 0, MyAVSessionManager.getActiveSessions().Count(s => s.IsConnected));
            // All calls end before the incoming session's entry, matched by its Id, is read:
            // Incoming when answered, Rejected when declined.
            MyAVSessionManager.hangupCall();
            Assert.Equal(recorded, History.Events.OfType<HistoryAVCallEvent>().Single(e => e.SipSessionId == incoming.Id).Status);
        }

        [Fact]
        public void IncomingCall_AnsweredInTheCallWindow_IsNoLongerActedOnByTheOpenQuestion()
        {
            var questions = new List<InteractionRequestedEventArgs>();
            // Only collects the questions and never answers them, so the question stays open while
            // the call window answers.
            EventHandler<InteractionRequestedEventArgs> view = (s, e) => questions.Add(e);
            CallModuleModule.IncomingCallRequest.Raised += view;
            try
            {
                Global.MakeAudioCall("100", false);
                var incoming = (MyAVSession)((IncomingCallConfirmation)questions.Single().Context).Session;
                // The call window's Answer button, then No to the question still open.
                typeof(CallModuleModule).GetMethod("AnswerCall", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { incoming });
                questions[0].Callback();

                // The window's answer stands although the question got its reply afterwards, and
                // Assert.Single shows that no further question was raised.
                Assert.True(incoming.IsConnected);
                Assert.Single(questions);
            }
            finally
            {
                CallModuleModule.IncomingCallRequest.Raised -= view;
            }
        }

        [Fact]
        public void DialPad_EditsTheNumber_GivesPlusOnALongZero_AndClearsOnALongDelete()
        {
            var pad = new KeypadViewModel(_events);
            // These presses come straight after ButtonDown, well under half a second: 0 and 5 give
            // "05", one delete gives "0", and a full delete pressed and released at once leaves
            // that, so "0" is expected.
            pad.KeypadLongPressDelegateCommand.Execute("ButtonDown");
            pad.KeypadPressDelegateCommand.Execute("0");
            pad.KeypadPressDelegateCommand.Execute("5");
            pad.KeypadDeleteDelegateCommand.Execute();
            pad.FullDeleteDelegateCommand.Execute("ButtonDown");
            pad.FullDeleteDelegateCommand.Execute("ButtonUp");
            Assert.Equal("0", pad.KeypadNumber);

            // One press held past half a second: 0 gives '+', the delete button clears all.
            pad.KeypadLongPressDelegateCommand.Execute("ButtonDown");
            // 600 ms passes the half-second threshold by 100 ms, so this press counts as long.
            Thread.Sleep(600);
            pad.KeypadPressDelegateCommand.Execute("0");
            // The '+' is appended to the 0 already on the pad, so "0" becomes "0+".
            Assert.Equal("0+", pad.KeypadNumber);
            pad.FullDeleteDelegateCommand.Execute("ButtonUp");
            Assert.Equal(string.Empty, pad.KeypadNumber);
            // A delete on an empty pad leaves it empty instead of failing.
            pad.KeypadDeleteDelegateCommand.Execute();
            Assert.Equal(string.Empty, pad.KeypadNumber);
        }

        [Fact]
        public void EmptyPad_RedialFillsTheNumberOfTheNewestCall_SkippingMessages_AndPlacesNoCall()
        {
            // The message thread is added after the call, so redial has to pass over it to reach
            // 5555.
            History.AddEvent(new HistoryAVCallEvent(false, "sip:5555@pbx.test"));
            History.AddEvent(new HistoryMessageThread(7, "sip:6666@pbx.test", MediaType.Sms));
            var pad = new KeypadViewModel(_events);

            pad.MakeVoiceCallCommand.Execute("false");
            Assert.Equal("5555", pad.KeypadNumber);
            // The placeholder text counts as an empty pad.
            pad.KeypadNumber = Infrastructure.embedded.Strings.CallNumber;
            pad.MakeVoiceCallCommand.Execute("true");
            Assert.Equal("5555", pad.KeypadNumber);
            Assert.Empty(MyAVSessionManager.getActiveSessions());
        }

        [Fact]
        public void NoCall_ForTextThatIsNoNumber_OrWithoutASipAccount()
        {
            var pad = new KeypadViewModel(_events);
            // "ab cd" holds no digits, so no call is placed, and the text stays as typed, where a
            // placed call would have emptied the pad.
            pad.KeypadNumber = "ab cd";
            pad.MakeVoiceCallCommand.Execute("false");
            Assert.Equal("ab cd", pad.KeypadNumber);

            // With the account list empty, neither the audio call by number nor the video call by
            // URI places a session.
            Win32ServiceManager.SharedManager.SipServiceCollection = new List<ISipService>();
            Global.MakeAudioCall("1234", false);
            Global.MakeVideoCall("sip:1234@pbx.test");
            Assert.Empty(MyAVSessionManager.getActiveSessions());
        }

        [Fact]
        public void InCallKeypad_SendsEachKeyAsDtmfOnTheSelectedCall()
        {
            Global.MakeAudioCall("1234", false);
            // The call to 1234 is the selected session, the one the in-call keypad is expected to
            // send to.
            MyAVSession session = MyAVSessionManager.getSelectedSession();
            var keypad = new CallKeypadViewModel();

            // The keys follow ButtonDown at once, so none is held long, and the final key is
            // expected as 0, not '+'.
            keypad.KeypadLongPressDelegateCommand.Execute("ButtonDown");
            foreach (string key in new[] { "1", "*", "#", "0" })
            {
                keypad.KeypadPressDelegateCommand.Execute(key);
            }

            // Each key reaches the session in pressing order, both as DtmfSent and as
            // DtmfInfoSent, and is also shown on the keypad.
            Assert.Equal("1*#0", session.DtmfSent);
            Assert.Equal("1*#0", session.DtmfInfoSent);
            Assert.Equal("1*#0", keypad.KeypadNumber);
        }
    }
}
