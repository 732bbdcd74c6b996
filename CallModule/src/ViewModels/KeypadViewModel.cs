/*
 * Backs a dialer keypad: button commands build a number string in KeypadNumber, and the call
 * commands turn it into a SIP URI and start a video or audio call. When the keypad is empty or
 * holds the placeholder text, a call button instead fills in the last matching party from call
 * history. One timestamp, set by a "ButtonDown" action, is shared by every key and by the clear
 * button to tell a long press from a short one. ScreenLoaded refreshes the history service and the
 * video button state each time the screen appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BogheCore;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Utils;
using BogheCore.ViewModels.Impl;
using Infrastructure.BaseClasses;
using Infrastructure.embedded;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Popups;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Prism.Commands;
using Prism.Events;
using btn = BogheControls.BButton;

namespace CallModule.ViewModels
{
    public class KeypadViewModel : BaseViewModel
    {
        private IHistoryService _historyService;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Set on each "ButtonDown" from KeyLongPressed or FullDelete; KeyPressed and FullDelete's
        /// "ButtonUp" measure elapsed time from it.
        /// </summary>
        private DateTime _buttonDownTimer;
        /// <summary>
        /// Hold time in milliseconds at or above which a press counts as long, for both "0" and the
        /// clear button.
        /// </summary>
        private const int longPressTimeMs = 500;

        private DelegateCommand makeVideoCallCommand;

        private DelegateCommand<string> _makeVoiceCallCommand;

        private string _keypadNumber = string.Empty;

        private bool _videoButtonVisibility = true;

        private bool _firstTimeLoaded = true;



        public KeypadViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _firstTimeLoaded = true;
            KeypadNumber = string.Empty;

            _historyService = Win32ServiceManager.SharedManager.HistoryService;

            KeypadPressDelegateCommand = new DelegateCommand<string>(KeyPressed);
            KeypadLongPressDelegateCommand = new DelegateCommand<string>(KeyLongPressed);
            KeypadDeleteDelegateCommand = new DelegateCommand(KeypadDelete);
            ScreenLoadedDelegateCommand = new DelegateCommand(ScreenLoaded);
            ScreenUnloadedDelegateCommand = new DelegateCommand(ScreenUnloaded);

            FullDeleteDelegateCommand = new DelegateCommand<string>(FullDelete);
        }

        public string KeypadNumber
        {
            get { return _keypadNumber; }
            set { SetProperty(ref _keypadNumber, value, "KeypadNumber"); }
        }

        public bool VideoButtonVisibility
        {
            get { return _videoButtonVisibility;  }
            set { SetProperty(ref _videoButtonVisibility, value, "VideoButtonVisibility"); }
        }

        public DelegateCommand<string> KeypadPressDelegateCommand { get; set; }

        public DelegateCommand<string> KeypadLongPressDelegateCommand { get; set; }

        public DelegateCommand KeypadDeleteDelegateCommand { get; set; }

        public DelegateCommand ScreenLoadedDelegateCommand { get; set; }

        public DelegateCommand ScreenUnloadedDelegateCommand { get; set; }

        public DelegateCommand<string> FullDeleteDelegateCommand { get; set; }

        /// <summary>
        /// Created on first read and reused afterwards, so bindings always get the same instance.
        /// </summary>
        public DelegateCommand MakeVideoCallCommand
        {
            get
            {
                return makeVideoCallCommand ?? (makeVideoCallCommand = new DelegateCommand(VideoCall));
            }
        }

        public DelegateCommand<string> MakeVoiceCallCommand
        {
            get
            {
                return _makeVoiceCallCommand ?? (_makeVoiceCallCommand = new DelegateCommand<string>(VoiceCall));
            }
        }

        private void ExecuteMakeRemoteCallCommand()
        {
        }

        void VideoCall()
        {
            // The camera check runs first, so without a camera neither a call nor a redial fill-in
            // happens.
            if (!MissingMedia.IsThereCamera())
            {
                MyMessageBox.Show("", Strings.ErrorNoCameras);
                return;
            }

            // Strings.CallNumber is treated like an empty keypad, so it triggers the history
            // lookup instead of a call.
            if (!string.IsNullOrEmpty(KeypadNumber) && KeypadNumber != Strings.CallNumber)
            {
                string validUri = UriUtils.GetValidSipUri(KeypadNumber);
                // If the text cannot be made into a SIP URI, nothing is dialled and the typed
                // number stays on the keypad.
                if (!string.IsNullOrEmpty(validUri))
                {
                    Infrastructure.Global.Global.MakeVideoCall(validUri);
                    KeypadNumber = string.Empty;                    
                }
            }
            else
            {
                // Takes the first event carrying either audio or video, in the order the history
                // service returns them, and shows only its number so a second press places the
                // call.
                HistoryEvent vidEvent = _historyService.Events.FirstOrDefault(x => (x.MediaType & (MediaType.Audio | MediaType.Video)) != 0);
                if (vidEvent != null && !String.IsNullOrEmpty(vidEvent.RemoteParty))
                {
                    KeypadNumber = UriUtils.GetNumberFromUri(vidEvent.RemoteParty);                    
                }
            }
        }

        void VoiceCall(string remote)
        {
            if (!string.IsNullOrEmpty(KeypadNumber) && KeypadNumber != Strings.CallNumber)
            {
                string validUri = UriUtils.GetValidSipUri(KeypadNumber);
                if (!string.IsNullOrEmpty(validUri))
                {
                    // remote must be a bool string such as "True" or "False"; bool.Parse throws on
                    // anything else.
                    Infrastructure.Global.Global.MakeAudioCall(validUri, bool.Parse(remote));
                    KeypadNumber = string.Empty;                    
                }
            }
            else
            {
                // Unlike VideoCall, only events with the Audio flag are considered for redial.
                HistoryEvent audioEvent = _historyService.Events.FirstOrDefault(x => (x.MediaType & MediaType.Audio) != 0);
                if (audioEvent != null && !String.IsNullOrEmpty(audioEvent.RemoteParty))
                {
                    KeypadNumber = UriUtils.GetNumberFromUri(audioEvent.RemoteParty);
                }               
            }
        }

        void FullDelete(string action)
        {
            // Pressing clears nothing; only a release after at least 500 ms empties the number,
            // e.g. down at 0 ms and up at 650 ms clears it, while up at 300 ms leaves it
            // unchanged.
            if (action.Equals("ButtonUp"))
            {
                if ((DateTime.Now - _buttonDownTimer).TotalMilliseconds >= longPressTimeMs)
                {
                    KeypadNumber = string.Empty;
                    return;
                }
            }
            else if (action.Equals("ButtonDown"))
            {
                _buttonDownTimer = DateTime.Now;
            }
        }

        void KeypadDelete()
        {
            // Removes one trailing character; an empty number is left as is.
            if (!string.IsNullOrEmpty(KeypadNumber))
            {
                KeypadNumber = KeypadNumber.Substring(0,KeypadNumber.Length - 1 );
            }
        }

        void KeyPressed(string number)
        {
            // The elapsed time comes from the last ButtonDown, so holding "0" for, say, 700 ms
            // before the press command fires appends "+" instead of "0".
            if ((DateTime.Now - _buttonDownTimer).TotalMilliseconds >= longPressTimeMs && number == "0")
            {
                KeypadNumber += "+";
                return;
            }

            KeypadNumber += number;
        }

        void KeyLongPressed(string action)
        {
            if (action.Equals("ButtonDown"))
            {
                _buttonDownTimer = DateTime.Now;
            }            
        }

        void ScreenUnloaded()
        {
        }

        void ScreenLoaded()
        {
            var dic = new Dictionary<string, string>();
            dic.Add("screen_name", "ScreenKeypad");
            HockeyApp.SendEvent(HockeyApp.EVENT_SCREEN, dic);
            // Publishes 1 on SelectedMenu so subscribers can mark the keypad menu entry as
            // selected.
            _eventAggregator.GetEvent<SelectedMenu>().Publish(1);
            _firstTimeLoaded = false;
            // Fetched again on every load instead of reusing the instance from the constructor.
            _historyService = Win32ServiceManager.SharedManager.HistoryService;
            // The video button follows the VideoEnabled setting of the account at
            // Global.SipAccountNumber.
            VideoButtonVisibility = Win32ServiceManager.SharedManager.AccountServiceCollection[Infrastructure.Global.Global.SipAccountNumber].VideoEnabled;
        }

        protected override void Navigate(string path)
        {
        }
    }
}
