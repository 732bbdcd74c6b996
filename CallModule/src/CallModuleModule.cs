using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BogheCore;
using BogheCore.Services;
using BogheCore.Sip;
using BogheCore.Sip.Events;
using CallModule.Events;
using CallModule.Model;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Services.Impl;
using Prism;
using Prism.Events;
using Prism.Regions;
using Prism.Modularity;
using Prism.Interactivity.InteractionRequest;
using CallModule.Views;
using static BogheCore.Model.Configuration;

namespace CallModule
{
    /// <summary>
    /// Prism loads this module under this name, and Initialize registers CallMain so the view is
    /// created when ContentRegion is shown. From its creation it follows the SIP accounts' calls:
    /// every change refreshes the ongoing-calls list, and an incoming call is put to the user.
    /// </summary>
    [Module(ModuleName = "CallModule")]
    public class CallModuleModule : IModule
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly HashSet<ISipService> _hookedSipServices = new HashSet<ISipService>();

        /// <summary>
        /// Default constructor: inject the dependencies
        /// </summary>
        /// <param name="regionManager">injected region manager</param>
        /// <param name="eventAggregator">injected event aggregator</param>
        public CallModuleModule(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            Win32ServiceManager.SharedManager.SipServicesChanged += (sender, e) => HookSipServices();
            HookSipServices();
        }

        /// <summary>
        /// Asks whether to answer an incoming call; CallMain shows the question and hands the answer back.
        /// </summary>
        public static InteractionRequest<IncomingCallConfirmation> IncomingCallRequest { get; } = new InteractionRequest<IncomingCallConfirmation>();

        /// <summary>
        /// Initializes the Call module
        /// </summary>
        public void Initialize()
        {
            //register the CallMain as default view for contentRegion
            this._regionManager.RegisterViewWithRegion("ContentRegion", typeof(CallMain));
        }

        private void HookSipServices()
        {
            foreach (ISipService service in Win32ServiceManager.SharedManager.SipServiceCollection.ToList())
            {
                if (service != null && _hookedSipServices.Add(service))
                {
                    service.onInviteEvent += OnInviteEvent;
                }
            }
        }

        private void OnInviteEvent(object sender, InviteEventArgs e)
        {
            _eventAggregator.GetEvent<UpdateOngoingCalls>().Publish();
            if (e.Type == InviteEventTypes.Incoming && e.GetExtra("session") is MyAVSession session)
            {
                AskToAnswer(session);
            }
            else if (e.Type == InviteEventTypes.Terminated && !MyAVSessionManager.getActiveSessions().Any(s => s.State == InviteState.Incoming))
            {
                Win32ServiceManager.SharedManager.SoundService.StopRingTone();
            }
        }

        /// <summary>
        /// Rings, unless the presence is Busy and the settings mute calls then, and asks the user. Declining
        /// hangs up; a call never answered is recorded as missed. The answer counts only while the call still rings.
        /// </summary>
        private void AskToAnswer(MyAVSession session)
        {
            IConfigurationService config = Win32ServiceManager.SharedManager.ConfigurationService;
            ISoundService sound = Win32ServiceManager.SharedManager.SoundService;
            if (!Global.IsBusy || !config.Get(ConfFolder.Sounds, ConfEntry.MuteSoundForVoiceWhenBusy, DEFAULT_MUTE_SOUND_FOR_VOICE_WHEN_BUSY))
            {
                sound.PlayRingTone(true);
            }
            var question = new IncomingCallConfirmation { Session = session, Title = Infrastructure.embedded.Strings.Incoming, Content = session.RemotePartyDisplayName };
            IncomingCallRequest.Raise(question, answer =>
            {
                if (session.State != InviteState.Incoming)
                {
                    return;
                }
                if (!answer.Confirmed)
                {
                    sound.StopRingTone();
                    session.HangUpCall();
                }
                else
                {
                    AnswerCall(session);
                }
            });
        }

        /// <summary>
        /// Answers a ringing call (the incoming-call question and the call window's answer button). A video call
        /// is answered with video as VideoAlwaysAccept says: 0 after asking, 1 always, otherwise never.
        /// </summary>
        internal static void AnswerCall(MyAVSession session)
        {
            Win32ServiceManager.SharedManager.SoundService.StopRingTone();
            int video = Win32ServiceManager.SharedManager.ConfigurationService.Get(ConfFolder.GUI, ConfEntry.VideoAlwaysAccept, 0);
            if ((session.MediaType & MediaType.Video) != 0 && video == 0)
            {
                IncomingCallRequest.Raise(new IncomingCallConfirmation { Session = session, Title = Infrastructure.embedded.Strings.MakeVideoCall, Content = session.RemotePartyDisplayName },
                    withVideo => Answer(session, withVideo.Confirmed));
            }
            else
            {
                Answer(session, video == 1);
            }
        }

        /// <summary>
        /// Answers the call and shows it in the call window.
        /// </summary>
        private static void Answer(MyAVSession session, bool withVideo)
        {
            if (session.AcceptCall(withVideo))
            {
                Global.ShowCall(session);
            }
        }
    }
}
