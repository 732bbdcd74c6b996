/*
 * Shows the call that MyAVSessionManager reports as selected and lets the user act on it. The
 * constructor subscribes ShowSelectedCall to RefreshCallWindow and UpdateOngoingCalls on the UI
 * thread, and a one-second timer reruns ShowStatus, so the labels and toggle buttons follow the
 * session's state and connected time. The buttons act on the stored _session. The sound button and
 * the slider work on the default speaker's master volume, a 0 to 1 scalar that the slider shows as
 * 0 to 100.
 */
using System;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using BogheControls;
using BogheCore;
using BogheCore.Sip;
using BogheCore.Utils;
using CallModule.Events;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Support.Audio;
using Infrastructure.Views;
using org.doubango.tinyWRAP;
using Prism.Events;

namespace CallModule.Views
{
    /// <summary>
    /// Interaction logic for CallWindow.xaml: shows the selected call (RefreshCallWindow) and acts on it.
    /// </summary>
    public partial class CallWindow
    {
        /// <summary>
        /// ShowStatus runs on each tick, so the duration label counts up once a second while the
        /// call is connected.
        /// </summary>
        private readonly DispatcherTimer _durationTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private MyAVSession _session;
        /// <summary>
        /// Negative means the sound is on. Otherwise it holds the volume saved when the sound was
        /// turned off, which the next click restores.
        /// </summary>
        private float _volumeBeforeSoundOff = -1;

        /// <summary>
        /// Builds the call screen that is declared in CallWindow.xaml.
        /// </summary>
        public CallWindow()
        {
            InitializeComponent();
            // Passing false makes the subscriptions weak references, so the aggregator does not
            // keep this window alive.
            Global._eventAggregator?.GetEvent<RefreshCallWindow>().Subscribe(ShowSelectedCall, ThreadOption.UIThread, false);
            Global._eventAggregator?.GetEvent<UpdateOngoingCalls>().Subscribe(ShowSelectedCall, ThreadOption.UIThread, false);
            _durationTimer.Tick += (s, e) => ShowStatus();
            _durationTimer.Start();
            ShowSelectedCall();
        }

        /// <summary>
        /// Takes the selected call: its contact, its state and, when open, the keypad on it.
        /// </summary>
        private void ShowSelectedCall()
        {
            MyAVSession selected = MyAVSessionManager.getSelectedSession();
            if (selected != _session)
            {
                // A newly selected call starts with no video displays; the previous call's
                // displays are dropped rather than reused.
                BorderVideoDisplayRemote.Child = BorderVideoDisplayLocal.Child = null;
                _session = selected;
                // An open keypad is rebuilt for the new call, and a closed one stays closed.
                if (Keypad.Content != null)
                {
                    Keypad.Content = new CallKeypad();
                }
            }
            LabelCallContact.Content = _session == null ? string.Empty : HttpUtility.UrlDecode(_session.AvHistoryEvent.DisplayName);
            MMDevice speaker = AudioDevicesManager.GetDefaultMMDevice(EDataFlow.eRender);
            if (speaker != null)
            {
                // A scalar of 0.35 shows as 35. Setting Value raises SliderVolume_ValueChanged,
                // which writes the same level back.
                SliderVolume.Value = speaker.AudioEndpointVolume.MasterVolumeLevelScalar * 100;
            }
            ShowStatus();
        }

        /// <summary>
        /// The call's state, hold and mute, and how long it has been connected.
        /// </summary>
        private void ShowStatus()
        {
            // A call that is still selected but no longer among the active sessions shows an empty
            // status and unchecked, disabled buttons.
            bool active = _session != null && MyAVSessionManager.getActiveSessions().Contains(_session);
            // The checks run in this order: ringing shows Incoming, not yet connected shows
            // Outgoing, and a connected call shows OnHold or InCall.
            LabelCallStatus.Content = !active ? string.Empty
                : _session.State == InviteState.Incoming ? Infrastructure.embedded.Strings.Incoming
                : !_session.IsConnected ? Infrastructure.embedded.Strings.Outgoing
                : _session.IsLocalHold ? Infrastructure.embedded.Strings.OnHold : Infrastructure.embedded.Strings.InCall;
            // The time counts from the history event's StartTime, so a call that started 75
            // seconds ago shows 00:01:15.
            LabelDuration.Content = active && _session.IsConnected ? (DateTime.Now - _session.AvHistoryEvent.StartTime).ToString(@"hh\:mm\:ss") : string.Empty;
            ButtonHold.IsChecked = active && _session.IsLocalHold;
            ButtonMute.IsChecked = active && _session.IsMuted;
            ButtonCallOrAnswer.IsEnabled = active && _session.State == InviteState.Incoming;
        }

        private void ButtonHangUp_Click(object sender, RoutedEventArgs e)
        {
            _session?.HangUpCall();
        }

        private void ButtonHold_Click(object sender, RoutedEventArgs e)
        {
            // A toggle button has already flipped IsChecked when Click fires, so the value is the
            // user's new choice. ShowStatus then resets the button to the session's own hold
            // state.
            if (ButtonHold.IsChecked == true)
            {
                _session?.HoldCall();
            }
            else
            {
                _session?.ResumeCall();
            }
            ShowStatus();
        }

        private void ButtonMute_Click(object sender, RoutedEventArgs e)
        {
            _session?.SetMute(ButtonMute.IsChecked == true);
            ShowStatus();
        }

        /// <summary>
        /// Answers the ringing call as the incoming-call question does.
        /// </summary>
        private void ButtonCallOrAnswer_Click(object sender, RoutedEventArgs e)
        {
            if (_session != null)
            {
                CallModuleModule.AnswerCall(_session);
            }
        }

        /// <summary>
        /// Transfers the call to a number picked from the contacts.
        /// </summary>
        private void ButtonCallTransfer_Click(object sender, RoutedEventArgs e)
        {
            if (_session == null || !_session.IsConnected)
            {
                return;
            }
            // Only the first number picked is used; picking none leaves the call as it is.
            string number = new WindowContactSelection(false, true, true).ContactList.FirstOrDefault();
            if (!string.IsNullOrEmpty(number))
            {
                _session.TransferCall(UriUtils.GetValidSipUri(number));
            }
        }

        /// <summary>
        /// Shows or hides the video displays of a video call; shown, they are handed to the call's media.
        /// </summary>
        private void ButtonShowVideo_Click(object sender, RoutedEventArgs e)
        {
            MyAVSession session = _session;
            if (session == null || (session.MediaType & MediaType.Video) == 0)
            {
                return;
            }
            // A second click removes both displays, which turns the video view off.
            if (BorderVideoDisplayRemote.Child != null)
            {
                BorderVideoDisplayRemote.Child = BorderVideoDisplayLocal.Child = null;
                return;
            }
            var remote = new VideoDisplay();
            var local = new VideoDisplay();
            // Each window handle is handed to the media session in Loaded, once its display has a
            // handle.
            remote.Loaded += (s, a) => session.MediaSessionMgr.consumerSetInt64(twrap_media_type_t.twrap_media_video, "remote-hwnd", remote.Handle.ToInt64());
            local.Loaded += (s, a) => session.MediaSessionMgr.producerSetInt64(twrap_media_type_t.twrap_media_video, "local-hwnd", local.Handle.ToInt64());
            BorderVideoDisplayRemote.Child = remote;
            BorderVideoDisplayLocal.Child = local;
        }

        /// <summary>
        /// Turns the speaker's sound off, or back on at the volume it had.
        /// </summary>
        private void ButtonSound_Click(object sender, RoutedEventArgs e)
        {
            MMDevice speaker = AudioDevicesManager.GetDefaultMMDevice(EDataFlow.eRender);
            if (speaker == null)
            {
                return;
            }
            // The first click saves the level (for example 0.6) and sets it to 0. The next click
            // restores 0.6 and marks the sound as on again.
            if (_volumeBeforeSoundOff < 0)
            {
                _volumeBeforeSoundOff = speaker.AudioEndpointVolume.MasterVolumeLevelScalar;
                speaker.AudioEndpointVolume.MasterVolumeLevelScalar = 0;
            }
            else
            {
                speaker.AudioEndpointVolume.MasterVolumeLevelScalar = _volumeBeforeSoundOff;
                _volumeBeforeSoundOff = -1;
            }
            // The slider shows the level the device now reports.
            SliderVolume.Value = speaker.AudioEndpointVolume.MasterVolumeLevelScalar * 100;
        }

        private void SliderVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            MMDevice speaker = AudioDevicesManager.GetDefaultMMDevice(EDataFlow.eRender);
            if (speaker != null)
            {
                // A slider value of 50 sets the scalar to 0.5.
                speaker.AudioEndpointVolume.MasterVolumeLevelScalar = (float)(e.NewValue / 100);
            }
        }

        /// <summary>
        /// Shows the in-call keypad (DTMF on the selected call) while the button is down.
        /// </summary>
        private void ButtonKeypad_Click(object sender, RoutedEventArgs e)
        {
            // Checking the button builds a fresh keypad, and unchecking it removes the keypad.
            Keypad.Content = ButtonKeypad.IsChecked == true ? new CallKeypad() : null;
        }

        /// <summary>
        /// Opens the selected call's video full screen (the window shows itself).
        /// </summary>
        private void ButtonFullScreen_Click(object sender, RoutedEventArgs e)
        {
            MyAVSession session = MyAVSessionManager.getSelectedSession();
            if (session != null)
            {
                // The FullScreen constructor shows the window itself, so no reference to it is
                // kept.
                new FullScreen(session);
            }
        }
    }
}
