/*
 * Backs the settings screen. It exposes each option as a bindable property, reads the values from
 * the configuration service when the screen loads, writes them back on Save, and on Cancel
 * restores the audio devices that were default before editing. On Windows 7 or newer it lists
 * playback and capture devices and makes the one the user picks the system default. While the
 * screen is shown it also polls peak levels every 100 ms for the level meters and rebuilds the
 * device lists every 5 seconds; ScreenLoaded starts both timers and ScreenUnloaded stops them. Two
 * flags steer the flow: hasBeenChanged lets the tone combo boxes play a sample, and the static
 * audioHasBeenChanged tells Save and ResumeAudioDevices whether to touch the system devices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Security.Policy;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using static BogheCore.Model.Configuration;
using BogheCore.Services;
using ContactsModule.Views;
using Infrastructure.BaseClasses;
using Infrastructure.Events;
using Infrastructure.Global;
using Infrastructure.Popups;
using Infrastructure.Properties;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Infrastructure.Support.GlobalHooks;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using log4net;
using log4net.Config;
using Infrastructure;
using WPFLocalizeExtension.Engine;
using SettingModule.Views;
using Infrastructure.Support.Audio;
using System.Windows.Threading;
using SettingModule.Model;
using BogheCore.Utils;

namespace SettingModule.ViewModels
{
    /// <summary>
    /// Every property setter below goes through the inherited SetProperty, which stores the value
    /// and raises change notification so the bound controls update.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        #region Members
        /// <summary>
        /// One logger is shared by all instances. Construction, Save and Cancel write debug entries
        /// to it, and caught failures are logged as errors.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(SettingsViewModel));

        private bool ignoreKeyUp;
        /// <summary>
        /// Taken from the shared service manager in the constructor and fetched again in
        /// ScreenLoaded. Every Get supplies a default, so a missing entry yields that default.
        /// </summary>
        private IConfigurationService _configurationService;
        private ISoundService _soundService;
        private Visibility _savedTextVisibility = Visibility.Collapsed;
        /// <summary>
        /// Friendly language names in the order of Constants.Languages. This is the list bound to
        /// the language combo box.
        /// </summary>
        private List<string> availableLanguages;
        /// <summary>
        /// Maps a culture code to its friendly name. Save searches this map by value to turn the
        /// selected friendly name back into a culture code.
        /// </summary>
        private Dictionary<string, string> languageKeys;
        /// <summary>
        /// Reset to false in ScreenLoaded. The HasBeenChanged command sets it to true, and so does
        /// CheckBox_Click when a checkbox differs from its stored value. While it is false,
        /// choosing a ringtone or notification tone plays no sample.
        /// </summary>
        private bool hasBeenChanged;

        /// <summary>
        /// The current default render device. LoadAudioSettings sets it and the playback selection
        /// handler replaces it; the playback peak meter reads from it.
        /// </summary>
        private MMDevice currentAudioPlaybackDevice;
        /// <summary>
        /// The current default capture device. The recording level slider writes its volume and the
        /// recording peak meter reads from it.
        /// </summary>
        private MMDevice currentAudioRecordingDevice;

        /// <summary>
        /// The default render device captured in the constructor and again after a Save that
        /// changed audio. ResumeAudioDevices restores it on Cancel.
        /// </summary>
        private MMDevice initialAudioPlaybackDevice;
        /// <summary>
        /// The capture counterpart of initialAudioPlaybackDevice, restored on Cancel only when it
        /// is non-null.
        /// </summary>
        private MMDevice initialAudioRecordingDevice;
        /// <summary>
        /// Kept so VideoPreview can decline to open a second preview while this one is still
        /// visible.
        /// </summary>
        private CameraPreviewPopup cameraPreviewWindow;
        /// <summary>
        /// A System.Timers timer raises Elapsed on a thread-pool thread. For that reason
        /// OnTimerElapsed marshals its work onto the dispatcher before it updates bound properties.
        /// </summary>
        private System.Timers.Timer peakMeterTimer;

        /// <summary>
        /// Static, so every instance shares it. It is set when a device is switched or the
        /// microphone level moves away from its initial value, and ScreenLoaded resets it. Save and
        /// ResumeAudioDevices only change system devices while it is true.
        /// </summary>
        public static bool audioHasBeenChanged = false;

        /// <summary>
        /// The endpoint scalar (0.0 to 1.0) of the recording device, read in ScreenLoaded.
        /// ResumeAudioDevices restores it, and the slider handler compares against it to decide
        /// whether audio has changed.
        /// </summary>
        private float initialAudioRecordingDeviceLevel;
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so its tick can call LoadAudioSettings and set
        /// bound lists directly without marshalling.
        /// </summary>
        private DispatcherTimer audioSettingsTimer;

        #endregion
        #region Public members

        /// <summary>
        /// goBack uses it to move the "ContentRegion" back through its journal, or on to
        /// ContactsMain when there is nothing to go back to.
        /// </summary>
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Used to publish CultureChangeEvent after a language switch and
        /// KeybindingsTextBoxChangeFocus after a key combination is captured.
        /// </summary>
        private IEventAggregator _eventAggregator;
        private string _keybindingsText;
        private bool _keybindingsTextBoxVisibility;
        /// <summary>
        /// An index into ComboBoxC2DActions (0 to 3), stored as C2DSelectionIndex.
        /// </summary>
        private int _comboBoxC2DSelectedIndex;
        private bool _checkBoxShowAvatarsInsideAddressBook;
        private bool _checkBoxCallOnDoubleClick;
        private bool _checkBoxShowAvatarsInsideContacts;
        private bool _checkBoxSoundOnKeyDown;
        private bool _checkBoxMinimizeToNotification;
        private bool _checkBoxExitWithX;
        private bool _checkBoxStartWhenWindowsStarts;
        private bool _checkBoxAutoLogin;
        private bool _checkBoxStartForeground;
        private bool _checkBoxMuteIMAndSMSWhenViewing;
        private bool _checkBoxMuteIMAndSMSWhenBusy;
        private bool _checkBoxMuteIMAndSMSWhenOnThePhone;
        private bool _checkBoxMuteVoiceWhenBusy;
        private bool _checkBoxMuteVoiceWhenOnThePhone;
        private int _sliderApplicationVolumeValue;
        private float _sliderAudioRecordingDeviceLevelValue;
        private string _comboBoxRingtoneSelectedItem;
        private IEnumerable _comboBoxRingtoneItemsSource;
        private IEnumerable _comboBoxC2DActions;
        private string _comboBoxC2DSelectedAction;
        private bool _checkBoxC2DEnable;
        private string _comboBoxNotificationToneSelectedItem;
        private IList _comboBoxNotificationToneItemsSource;
        private IList _comboBoxLanguagesItemsSource;
        private string _comboBoxLanguagesSelectedItem;
        private IList _comboBoxNewChatPopupTimeoutDataSource;
        private string _comboBoxNewChatPopupTimeoutSelectedItem;
        private IList _comboBoxAwayTimeoutDelayDataSource;
        private IList _comboBoxC2DDefaultBindings;
        private int _comboBoxC2DBindingsSelectedIndex;
        private string _comboBoxAwayTimeoutDelaySelectedItem;
        private IList _comboBoxAudioPlaybackDataSource;
        private ComboboxItem _comboBoxAudioPlaybackSelectedItem;
        private IList _comboBoxAudioRecordingDataSource;
        private ComboboxItem _comboBoxAudioRecordingSelectedItem;
        /// <summary>
        /// All the visibility and enabled flags from here on start true; ConstructComboBoxes,
        /// LoadAudioSettings and the Hide methods only switch them off when a condition calls for
        /// it.
        /// </summary>
        private bool _textBlockSyncWithExchangeVisibility = true;
        private bool _checkBoxSyncWithExchangeVisibility = true;
        private bool _checkBoxSyncWithExchangeIsChecked;
        private int _comboBoxVideoAcceptSelectedIndex;
        private bool _audioPlaybackDeviceSelectionGridVisibility = true;
        private bool _audioRecordingDeviceSelectionGridVisibility = true;
        private bool _audioPlaybackDeviceTestGridVisibility = true;
        private bool _audioRecordingDeviceLevelGridVisibility = true;
        private bool _testCallVisibility = true;
        private bool _testCallEnabled = true;
        private int _playbackProgressBarValue;
        private int _recordingProgressBarValue;
        private bool _playbackProgressBarVisibility = true;
        private bool _recordingProgressBarVisibility = true;
        private bool _videoSettingsVisibility = true;
        private bool _RCSSettingsVisibility = true;
        private bool _addressBookSettingsVisibility = true;
        /// <summary>
        /// The commands below are built lazily by their getters, the first time the view binds to
        /// them.
        /// </summary>
        private DelegateCommand _syncWithExchangeCheckBoxClickCommand;


        private DelegateCommand _showExchangeCredsPopupCommand;

        /// <summary>
        /// The hook handler fills this as modifiers plus key, e.g. "Ctrl + Shift + F5". Save stores
        /// it as C2DKeybindingsString, and ConstructComboBoxes reads it back.
        /// </summary>
        public string KeybindingsText
        {
            get { return _keybindingsText; }
            set
            {
                SetProperty(ref _keybindingsText, value);
            }
        }

        /// <summary>
        /// True only while ComboBoxC2DBindingsSelectedIndex is 3, the "Custom" entry, so the text
        /// box for a custom combination is shown.
        /// </summary>
        public bool KeybindingsTextBoxVisibility
        {
            get { return _keybindingsTextBoxVisibility; }
            set
            {
                SetProperty(ref _keybindingsTextBoxVisibility, value);
            }
        }

        /// <summary>
        /// Written to configuration as C2DSelectionIndex on Save; ConstructComboBoxes loads it with
        /// 0 as the default.
        /// </summary>
        public int ComboBoxC2DSelectedIndex
        {
            get { return _comboBoxC2DSelectedIndex; }
            set
            {
                SetProperty(ref _comboBoxC2DSelectedIndex, value);
            }
        }

        public bool CheckBoxShowAvatarsInsideAddressBook
        {
            get { return _checkBoxShowAvatarsInsideAddressBook; }
            set
            {
                SetProperty(ref _checkBoxShowAvatarsInsideAddressBook, value);

            }
        }

        /// <summary>
        /// Every command in this group is assigned once in the constructor and bound by the view to
        /// a click, selection, slider or load event.
        /// </summary>
        public DelegateCommand CheckBoxClickDelegateCommand { get; set; }
        public DelegateCommand HasBeenChangedDelegateCommand { get; set; }
        public DelegateCommand ComboBoxRingtoneSelectDelegateCommand { get; set; }
        public DelegateCommand ComboBoxAudioRecordingSelectDelegateCommand { get; set; }
        public DelegateCommand ComboBoxNotificationToneSelectDelegateCommand { get; set; }
        public DelegateCommand ComboBoxAudioPlaybackSelectDelegateCommand { get; set; }
        public DelegateCommand SaveDelegateCommand { get; set; }
        public DelegateCommand CancelDelegateCommand { get; set; }
        public DelegateCommand TestCallDelegateCommand { get; set; }
        public DelegateCommand VideoPreviewDelegateCommand { get; set; }
        public DelegateCommand AudioPlayDelegateCommand { get; set; }
        public DelegateCommand SliderApplicationVolumeChangeDelegateCommand { get; set; }
        public DelegateCommand SliderAudioRecordingDeviceLevelDelegateCommand { get; set; }
        public DelegateCommand ScreenLoadedDelegateCommand { get; set; }
        public DelegateCommand ScreenUnloadedDelegateCommand { get; set; }

        /// <summary>
        /// Save sets it to Visible, and a one-shot 30-second DispatcherTimer collapses it again.
        /// </summary>
        public Visibility SavedTextVisibility
        {
            get { return _savedTextVisibility; }
            set
            {
                SetProperty(ref _savedTextVisibility, value);
            }
        }

        public bool CheckBoxCallOnDoubleClick
        {
            get { return _checkBoxCallOnDoubleClick; }
            set
            {
                SetProperty(ref _checkBoxCallOnDoubleClick, value);
            }
        }

        public bool CheckBoxShowAvatarsInsideContacts
        {
            get { return _checkBoxShowAvatarsInsideContacts; }
            set
            {
                SetProperty(ref _checkBoxShowAvatarsInsideContacts, value);

            }
        }

        public bool CheckBoxSoundOnKeyDown
        {
            get { return _checkBoxSoundOnKeyDown; }
            set
            {
                SetProperty(ref _checkBoxSoundOnKeyDown, value);

            }
        }

        public bool CheckBoxMinimizeToNotification
        {
            get { return _checkBoxMinimizeToNotification; }
            set
            {

                SetProperty(ref _checkBoxMinimizeToNotification, value);

            }
        }

        public bool CheckBoxExitWithX
        {
            get { return _checkBoxExitWithX; }
            set
            {
                SetProperty(ref _checkBoxExitWithX, value);

            }
        }

        public bool CheckBoxStartWhenWindowsStarts
        {
            get { return _checkBoxStartWhenWindowsStarts; }
            set
            {
                SetProperty(ref _checkBoxStartWhenWindowsStarts, value);
            }
        }

        public bool CheckBoxAutoLogin
        {
            get { return _checkBoxAutoLogin; }
            set
            {
                SetProperty(ref _checkBoxAutoLogin, value);
            }
        }

        public bool CheckBoxStartForeground
        {
            get { return _checkBoxStartForeground; }
            set
            {
                SetProperty(ref _checkBoxStartForeground, value);
            }
        }

        public bool CheckBoxMuteIMAndSMSWhenViewing
        {
            get { return _checkBoxMuteIMAndSMSWhenViewing; }
            set
            {
                SetProperty(ref _checkBoxMuteIMAndSMSWhenViewing, value);
            }
        }

        public bool CheckBoxMuteIMAndSMSWhenBusy
        {
            get { return _checkBoxMuteIMAndSMSWhenBusy; }
            set
            {
                SetProperty(ref _checkBoxMuteIMAndSMSWhenBusy, value);
            }
        }

        public bool CheckBoxMuteIMAndSMSWhenOnThePhone
        {
            get { return _checkBoxMuteIMAndSMSWhenOnThePhone; }
            set
            {
                SetProperty(ref _checkBoxMuteIMAndSMSWhenOnThePhone, value);
            }
        }

        public bool CheckBoxMuteVoiceWhenBusy
        {
            get { return _checkBoxMuteVoiceWhenBusy; }
            set
            {
                SetProperty(ref _checkBoxMuteVoiceWhenBusy, value);
            }
        }

        public bool CheckBoxMuteVoiceWhenOnThePhone
        {
            get { return _checkBoxMuteVoiceWhenOnThePhone; }
            set
            {
                SetProperty(ref _checkBoxMuteVoiceWhenOnThePhone, value);
            }
        }

        /// <summary>
        /// Each change calls Global.setApplicationVolume at once through the slider command. The
        /// configuration value ApplicationVolume is written only by Save.
        /// </summary>
        public int SliderApplicationVolumeValue
        {
            get { return _sliderApplicationVolumeValue; }
            set
            {
                SetProperty(ref _sliderApplicationVolumeValue, value);
            }
        }

        /// <summary>
        /// A percentage of the endpoint scalar. A scalar of 0.42 is shown as 42, and the slider
        /// handler divides by 100 to write it back.
        /// </summary>
        public float SliderAudioRecordingDeviceLevelValue
        {
            get { return _sliderAudioRecordingDeviceLevelValue; }
            set
            {
                SetProperty(ref _sliderAudioRecordingDeviceLevelValue, value);
            }
        }

        /// <summary>
        /// Holds a display name, not a resource key. The resource key ringtone_A_B is shown and
        /// stored as "A B", and the sample player rebuilds the key from it.
        /// </summary>
        public string ComboBoxRingtoneSelectedItem
        {
            get { return _comboBoxRingtoneSelectedItem; }
            set
            {
                SetProperty(ref _comboBoxRingtoneSelectedItem, value);
            }
        }

        /// <summary>
        /// Filled from the resource keys that start with "ringtone_", in the order the resource set
        /// enumerates them.
        /// </summary>
        public IEnumerable ComboBoxRingtoneItemsSource
        {
            get { return _comboBoxRingtoneItemsSource; }
            set
            {
                SetProperty(ref _comboBoxRingtoneItemsSource, value);
            }
        }

        public IEnumerable ComboBoxC2DActions
        {
            get { return _comboBoxC2DActions; }
            set
            {
                SetProperty(ref _comboBoxC2DActions, value);
            }
        }

        /// <summary>
        /// Exposed for binding. Save stores ComboBoxC2DSelectedIndex, not this text.
        /// </summary>
        public string ComboBoxC2DSelectedAction
        {
            get { return _comboBoxC2DSelectedAction; }
            set
            {
                SetProperty(ref _comboBoxC2DSelectedAction, value);
            }
        }
        public bool CheckBoxC2DEnable
        {
            get { return _checkBoxC2DEnable; }
            set
            {
                SetProperty(ref _checkBoxC2DEnable, value);
            }
        }

        /// <summary>
        /// A display name built the same way as the ringtone's, from keys that start with
        /// "notification_".
        /// </summary>
        public string ComboBoxNotificationToneSelectedItem
        {
            get { return _comboBoxNotificationToneSelectedItem; }
            set
            {
                SetProperty(ref _comboBoxNotificationToneSelectedItem, value);
            }
        }

        public IList ComboBoxNotificationToneItemsSource
        {
            get { return _comboBoxNotificationToneItemsSource; }
            set
            {
                SetProperty(ref _comboBoxNotificationToneItemsSource, value);
            }
        }

        public IList ComboBoxLanguagesItemsSource
        {
            get { return _comboBoxLanguagesItemsSource; }
            set
            {
                SetProperty(ref _comboBoxLanguagesItemsSource, value);
            }
        }

        /// <summary>
        /// Holds the friendly name, not a culture code. Save maps it back through languageKeys.
        /// </summary>
        public string ComboBoxLanguagesSelectedItem
        {
            get { return _comboBoxLanguagesSelectedItem; }
            set
            {
                SetProperty(ref _comboBoxLanguagesSelectedItem, value);
            }
        }

        /// <summary>
        /// Holds strings, so the stored integer timeout is matched by text (15 becomes "15"), and
        /// Save parses the selection with int.Parse.
        /// </summary>
        public IList ComboBoxNewChatPopupTimeoutDataSource
        {
            get { return _comboBoxNewChatPopupTimeoutDataSource; }
            set
            {
                SetProperty(ref _comboBoxNewChatPopupTimeoutDataSource, value);
            }
        }

        public string ComboBoxNewChatPopupTimeoutSelectedItem
        {
            get { return _comboBoxNewChatPopupTimeoutSelectedItem; }
            set
            {
                SetProperty(ref _comboBoxNewChatPopupTimeoutSelectedItem, value);
            }
        }

        /// <summary>
        /// Away timeout choices as strings. The selected one is parsed with int.Parse in Save and
        /// stored as AwayTimeoutDelay.
        /// </summary>
        public IList ComboBoxAwayTimeoutDelayDataSource
        {
            get { return _comboBoxAwayTimeoutDelayDataSource; }
            set
            {
                SetProperty(ref _comboBoxAwayTimeoutDelayDataSource, value);
            }
        }

        public IList ComboBoxC2DDefaultBindings
        {
            get { return _comboBoxC2DDefaultBindings; }
            set
            {
                SetProperty(ref _comboBoxC2DDefaultBindings, value);
            }
        }

        /// <summary>
        /// An index from 0 to 3 into ComboBoxC2DDefaultBindings, where 3 is the "Custom" entry that
        /// shows the keybinding text box.
        /// </summary>
        public int ComboBoxC2DBindingsSelectedIndex
        {
            get { return _comboBoxC2DBindingsSelectedIndex; }

            set
            {
                SetProperty(ref _comboBoxC2DBindingsSelectedIndex, value);
            }
        }

        public string ComboBoxAwayTimeoutDelaySelectedItem
        {
            get { return _comboBoxAwayTimeoutDelaySelectedItem; }
            set
            {
                SetProperty(ref _comboBoxAwayTimeoutDelaySelectedItem, value);
            }
        }

        public IList ComboBoxAudioPlaybackDataSource
        {
            get { return _comboBoxAudioPlaybackDataSource; }
            set
            {
                SetProperty(ref _comboBoxAudioPlaybackDataSource, value);
            }
        }

        /// <summary>
        /// A ComboboxItem whose Value holds the device ID. The playback selection handler compares
        /// that ID with the current default before it switches.
        /// </summary>
        public ComboboxItem ComboBoxAudioPlaybackSelectedItem
        {
            get { return _comboBoxAudioPlaybackSelectedItem; }
            set
            {
                SetProperty(ref _comboBoxAudioPlaybackSelectedItem, value);
            }
        }

        public IList ComboBoxAudioRecordingDataSource
        {
            get { return _comboBoxAudioRecordingDataSource; }
            set
            {
                SetProperty(ref _comboBoxAudioRecordingDataSource, value);
            }
        }

        /// <summary>
        /// Same shape as the playback item. Its Value holds the ID of a capture device.
        /// </summary>
        public ComboboxItem ComboBoxAudioRecordingSelectedItem
        {
            get { return _comboBoxAudioRecordingSelectedItem; }
            set
            {
                SetProperty(ref _comboBoxAudioRecordingSelectedItem, value);
            }
        }

        public bool TextBlockSyncWithExchangeVisibility
        {
            get { return _textBlockSyncWithExchangeVisibility; }
            set
            {
                SetProperty(ref _textBlockSyncWithExchangeVisibility, value);
            }
        }

        public bool CheckBoxSyncWithExchangeVisibility
        {
            get { return _checkBoxSyncWithExchangeVisibility; }
            set
            {
                SetProperty(ref _checkBoxSyncWithExchangeVisibility, value);
            }
        }

        /// <summary>
        /// Loaded from SyncWithExchangeIsChecked and saved back to it. ScreenLoaded forces it false
        /// when sync is disabled by a constant, and the credentials popup's result overwrites it.
        /// </summary>
        public bool CheckBoxSyncWithExchangeIsChecked
        {
            get { return _checkBoxSyncWithExchangeIsChecked; }
            set
            {
                SetProperty(ref _checkBoxSyncWithExchangeIsChecked, value);
            }
        }

        /// <summary>
        /// Stored as VideoAlwaysAccept. HideVideoSettings keeps the value 3 for the case where
        /// video is disabled, and ConstructComboBoxes shows a stored 3 as index 2.
        /// </summary>
        public int ComboBoxVideoAcceptSelectedIndex
        {
            get { return _comboBoxVideoAcceptSelectedIndex; }
            set
            {
                SetProperty(ref _comboBoxVideoAcceptSelectedIndex, value);
            }
        }

        public bool AudioPlaybackDeviceSelectionGridVisibility
        {
            get { return _audioPlaybackDeviceSelectionGridVisibility; }
            set
            {
                SetProperty(ref _audioPlaybackDeviceSelectionGridVisibility, value);
            }
        }

        public bool AudioRecordingDeviceSelectionGridVisibility
        {
            get { return _audioRecordingDeviceSelectionGridVisibility; }
            set
            {
                SetProperty(ref _audioRecordingDeviceSelectionGridVisibility, value);
            }
        }

        public bool AudioPlaybackDeviceTestGridVisibility
        {
            get { return _audioPlaybackDeviceTestGridVisibility; }
            set
            {
                SetProperty(ref _audioPlaybackDeviceTestGridVisibility, value);
            }
        }

        public bool AudioRecordingDeviceLevelGridVisibility
        {
            get { return _audioRecordingDeviceLevelGridVisibility; }
            set
            {
                SetProperty(ref _audioRecordingDeviceLevelGridVisibility, value);
            }
        }

        public bool TestCallVisibility
        {
            get { return _testCallVisibility; }
            set
            {
                SetProperty(ref _testCallVisibility, value);
            }
        }

        public bool TestCallEnabled
        {
            get { return _testCallEnabled; }
            set
            {
                SetProperty(ref _testCallEnabled, value);
            }
        }

        /// <summary>
        /// Peak level 0 to 100, set every 100 ms by RefreshPeakMeters from the render device's
        /// master peak.
        /// </summary>
        public int PlaybackProgressBarValue
        {
            get { return _playbackProgressBarValue; }
            set
            {
                SetProperty(ref _playbackProgressBarValue, value);
            }
        }

        /// <summary>
        /// Peak level 0 to 100 from the capture device's master peak, on the same timer as the
        /// playback meter.
        /// </summary>
        public int RecordingProgressBarValue
        {
            get { return _recordingProgressBarValue; }
            set
            {
                SetProperty(ref _recordingProgressBarValue, value);
            }
        }

        public bool PlaybackProgressBarVisibility
        {
            get { return _playbackProgressBarVisibility; }
            set
            {
                SetProperty(ref _playbackProgressBarVisibility, value);
            }
        }

        public bool RecordingProgressBarVisibility
        {
            get { return _recordingProgressBarVisibility; }
            set
            {
                SetProperty(ref _recordingProgressBarVisibility, value);
            }
        }

        public bool VideoSettingsVisibility
        {
            get { return _videoSettingsVisibility; }
            set
            {
                SetProperty(ref _videoSettingsVisibility, value);
            }
        }

        public bool RCSSettingsVisibility
        {
            get { return _RCSSettingsVisibility; }
            set
            {
                SetProperty(ref _RCSSettingsVisibility, value);
            }
        }

        public bool AddressBookSettingsVisibility
        {
            get { return _addressBookSettingsVisibility; }
            set
            {
                SetProperty(ref _addressBookSettingsVisibility, value);
            }
        }

        /// <summary>
        /// Built on first access through the null-coalescing pattern, so each later get returns the
        /// same instance.
        /// </summary>
        public DelegateCommand SyncWithExchangeCheckBoxClickCommand
        {
            get
            {
                return _syncWithExchangeCheckBoxClickCommand ??
                       (_syncWithExchangeCheckBoxClickCommand = new DelegateCommand(SyncWithExchangeCheckBoxClick));
            }
        }

        /// <summary>
        /// Opens the credentials popup unconditionally, unlike the checkbox path, which first
        /// checks whether any credentials are still needed.
        /// </summary>
        public DelegateCommand ShowExchangeCredsPopupCommand
        {
            get
            {
                return _showExchangeCredsPopupCommand ??
                       (_showExchangeCredsPopupCommand =
                           new DelegateCommand(ShowExchangeCredsPopup));
            }
        }

        private DelegateCommand _comboBoxC2DActivationSelectionChanged;
        /// <summary>
        /// Runs when the keybinding preset selection changes, and shows or hides the custom text
        /// box.
        /// </summary>
        public DelegateCommand ComboBoxC2DActivationSelectionChanged
        {
            get
            {
                return _comboBoxC2DActivationSelectionChanged ??
                       (_comboBoxC2DActivationSelectionChanged =
                        new DelegateCommand(ExecuteComboBoxC2DActivationSelectionChanged));
            }
        }


        private DelegateCommand _keybindingsTextBoxGotFocus;
        /// <summary>
        /// The global key-up hook is attached only while the keybinding text box has focus.
        /// </summary>
        public DelegateCommand KeybindingsTextBoxGotFocus
        {
            get
            {
                return _keybindingsTextBoxGotFocus ??
                        (_keybindingsTextBoxGotFocus =
                            new DelegateCommand(KeybindingsGotFocus));
            }
        }

        private DelegateCommand _keybindingsTextBoxLostFocus;
        /// <summary>
        /// Detaches the hook when the text box loses focus, so keys typed elsewhere are not
        /// captured.
        /// </summary>
        public DelegateCommand KeybindingsTextBoxLostFocus
        {
            get
            {
                return _keybindingsTextBoxLostFocus ??
                        (_keybindingsTextBoxLostFocus =
                            new DelegateCommand(KeybindingsLostFocus));
            }
        }

        #endregion


        /// <summary>
        /// The construction order matters. Both services and the languageKeys and
        /// availableLanguages collections must exist before ConstructComboBoxes runs, because it
        /// reads configuration and fills those collections. Audio devices and timers are set up
        /// only on Windows 7 or newer, so on older systems both timers stay null and the audio code
        /// paths skip them.
        /// </summary>
        public SettingsViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {

            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            _soundService = Win32ServiceManager.SharedManager.SoundService;

            CheckBoxClickDelegateCommand = new DelegateCommand(CheckBox_Click);
            HasBeenChangedDelegateCommand = new DelegateCommand(HasBeenChanged);
            ComboBoxRingtoneSelectDelegateCommand = new DelegateCommand(ComboBoxRingtoneSelect_SelectedItem);
            ComboBoxAudioRecordingSelectDelegateCommand = new DelegateCommand(ComboBoxAudioRecordingSelect_SelectedItem);
            ComboBoxNotificationToneSelectDelegateCommand = new DelegateCommand(ComboBoxNotificationToneSelect_SelectedItem);
            ComboBoxAudioPlaybackSelectDelegateCommand = new DelegateCommand(ComboBoxAudioPlaybackSelect_SelectedItem);
            SaveDelegateCommand = new DelegateCommand(Save);
            CancelDelegateCommand = new DelegateCommand(Cancel);
            SliderApplicationVolumeChangeDelegateCommand = new DelegateCommand(SliderApplicationVolume_ValueChanged);
            SliderAudioRecordingDeviceLevelDelegateCommand = new DelegateCommand(SliderAudioRecordingDeviceLevel_ValueChanged);
            TestCallDelegateCommand = new DelegateCommand(TestCall);
            VideoPreviewDelegateCommand = new DelegateCommand(VideoPreview);
            AudioPlayDelegateCommand = new DelegateCommand(AudioPlay);
            ScreenLoadedDelegateCommand = new DelegateCommand(ScreenLoaded);
            ScreenUnloadedDelegateCommand = new DelegateCommand(ScreenUnloaded);
            languageKeys = new Dictionary<string, string>();
            availableLanguages = new List<string>();

            // Runs once here and again after each Save, so the lists and selections are read back
            // from configuration.
            ConstructComboBoxes();


            if (Util.IsWindows7OrNewer())
            {
                // The defaults captured here are what Cancel restores, unless a Save replaces them
                // first.
                initialAudioPlaybackDevice = AudioDevicesManager.GetDefaultMMDevice(EDataFlow.eRender);
                initialAudioRecordingDevice = AudioDevicesManager.GetDefaultMMDevice(EDataFlow.eCapture);


                // microphone peak level timer:
                peakMeterTimer = new System.Timers.Timer();
                peakMeterTimer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
                // An interval of 100 ms gives the meters up to ten updates a second while the
                // timer is enabled.
                peakMeterTimer.Interval = 100;


                // if a device is added or removed we need to refresh
                audioSettingsTimer = new System.Windows.Threading.DispatcherTimer();
                audioSettingsTimer.Tick += new EventHandler(audioSettingsTimer_Tick);
                // Every 5 seconds the device lists are rebuilt, so a device plugged in or removed
                // shows up without reopening the screen.
                audioSettingsTimer.Interval = new TimeSpan(0, 0, 5);

            }


            // Written last, once every command, combo box and timer has been set up.
            Log.Debug("SettingsViewModel: Initialized");
        }

        private void ShowExchangeCredsPopup()
        {
            // Passing false skips both the checkbox test and the saved-name test, so the popup
            // always opens.
            ShowExchangeCredsPopupBool(false);
        }

        private void SyncWithExchangeCheckBoxClick()
        {
            // First records whether any checkbox now differs from its stored value, then offers
            // the credentials popup if one is needed.
            CheckBox_Click();
            ShowExchangeCredsPopupBool(true);
        }

        /// <summary>
        /// With checkIfAdded true, the method returns early when the box is unchecked, or when the
        /// saved user name is anything but empty, which includes NeverAsk. Only an empty saved name
        /// lets the dialog open. With false the dialog always opens.
        /// </summary>
        private void ShowExchangeCredsPopupBool(bool checkIfAdded)
        {
            // Both operands are plain bools, so the non-short-circuit & gives the same result as
            // &&. An unchecked box with checkIfAdded true returns here.
            if (!CheckBoxSyncWithExchangeIsChecked & checkIfAdded)
            {
                return;
            }
            if (checkIfAdded)
            {
                // A missing entry reads as string.Empty, which is the one value that lets the
                // dialog open on the checkbox path.
                string savedUserName = _configurationService.Get(ConfFolder.GUI, ConfEntry.SavedUserNameExchange, string.Empty);
                if (savedUserName.Equals(ExchangeCredentialsPopup.NeverAsk) || !savedUserName.Equals(string.Empty))
                {
                    return;
                }
            }
            try
            {
                ExchangeCredentialsPopup ePopup = new ExchangeCredentialsPopup();
                // ShowDialog blocks until the popup closes, so result is read only after the user
                // has finished with it.
                ePopup.ShowDialog();
                // The checkbox takes the popup's result, so the dialog decides whether sync stays
                // checked.
                CheckBoxSyncWithExchangeIsChecked = ePopup.result;
            }
            catch (Exception ex)
            {
                // If the popup fails, the error is logged and the checkbox keeps whatever value it
                // had.
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Undoes what ScreenLoaded started. A non-null peakMeterTimer means the Windows 7 path
        /// ran, so the void recording is stopped along with the meter.
        /// </summary>
        private void ScreenUnloaded()
        {
            if (peakMeterTimer != null)
            {
                // Disabling the timer stops further Elapsed events.
                peakMeterTimer.Enabled = false;
                AudioDevicesManager.stopRecordingFromDefaultIntoVoid();
            }
            if (audioSettingsTimer != null)
            {
                // Stops the periodic device list refresh while the screen is not shown.
                audioSettingsTimer.Stop();
            }
        }

        /// <summary>
        /// The steps run in a set order. LoadAudioSettings must come first, because it assigns
        /// currentAudioRecordingDevice and the recording data source that the later steps read. The
        /// change flags are cleared next, so this visit starts clean. Then every option is read
        /// from configuration, and finally the timers start and the optional sections are hidden.
        /// </summary>
        private void ScreenLoaded()
        {
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            _soundService = Win32ServiceManager.SharedManager.SoundService;

            var keyvaluepairs = new Dictionary<string, string>();
            keyvaluepairs.Add("screen_name", "ScreenSettings");
            // Sends a screen-view event with screen_name set to "ScreenSettings".
            HockeyApp.SendEvent(HockeyApp.EVENT_SCREEN, keyvaluepairs);

            LoadAudioSettings();

            // After this reset no tone sample plays until the user interacts, and Cancel restores
            // devices only if they change during this visit.
            hasBeenChanged = false;
            audioHasBeenChanged = false;

            if (currentAudioRecordingDevice != null)
            {
                // The level is captured before the slider is set, so the slider handler can
                // compare against the value the device had on entry. A scalar of 0.6 puts the
                // slider at 60.
                initialAudioRecordingDeviceLevel = currentAudioRecordingDevice.AudioEndpointVolume.MasterVolumeLevelScalar;
                SliderAudioRecordingDeviceLevelValue = (currentAudioRecordingDevice.AudioEndpointVolume.MasterVolumeLevelScalar * 100);
            }

            // Each Get falls back to its DEFAULT_ constant when nothing is stored yet.
            SliderApplicationVolumeValue = _configurationService.Get(ConfFolder.GUI, ConfEntry.ApplicationVolume, BogheCore.Model.Configuration.DEFAULT_APPLICATION_VOLUME);
            CheckBoxShowAvatarsInsideAddressBook = _configurationService.Get(ConfFolder.GUI, ConfEntry.AddressBookShowAvatars, BogheCore.Model.Configuration.DEFAULT_ADDRESS_BOOK_SHOW_AVATARS);
            CheckBoxCallOnDoubleClick = _configurationService.Get(ConfFolder.GUI, ConfEntry.AddressBookCallOnDoubleClick, BogheCore.Model.Configuration.DEFAULT_ADDRESS_BOOK_CALL_ON_DOUBLE_CLICK);
            CheckBoxShowAvatarsInsideContacts = _configurationService.Get(ConfFolder.GUI, ConfEntry.ContactsShowAvatars, BogheCore.Model.Configuration.DEFAULT_CONTACTS_SHOW_AVATARS);
            CheckBoxMinimizeToNotification = _configurationService.Get(ConfFolder.GUI, ConfEntry.MinimizeToNotification, BogheCore.Model.Configuration.DEFAULT_MINIMIZE_TO_NOTIFICATION);
            CheckBoxExitWithX = _configurationService.Get(ConfFolder.GUI, ConfEntry.ExitWithX, BogheCore.Model.Configuration.DEFAULT_EXIT_WITH_X);
            CheckBoxStartWhenWindowsStarts = _configurationService.Get(ConfFolder.GUI, ConfEntry.AutoStart, BogheCore.Model.Configuration.DEFAULT_AUTOSTART);
            CheckBoxAutoLogin = _configurationService.Get(ConfFolder.GUI, ConfEntry.AutoLogin, BogheCore.Model.Configuration.DEFAULT_AUTO_LOGIN);
            CheckBoxStartForeground = _configurationService.Get(ConfFolder.GUI, ConfEntry.StartForeground, BogheCore.Model.Configuration.DEFAULT_START_FOREGROUND);
            CheckBoxMuteIMAndSMSWhenViewing = _configurationService.Get(ConfFolder.Sounds, ConfEntry.MuteSoundForIMAndSMSWhenViewing, BogheCore.Model.Configuration.DEFAULT_MUTE_SOUND_FOR_IM_AND_SMS_WHEN_VIEWING);
            CheckBoxMuteIMAndSMSWhenBusy = _configurationService.Get(ConfFolder.Sounds, ConfEntry.MuteSoundForIMAndSMSWhenBusy, BogheCore.Model.Configuration.DEFAULT_MUTE_SOUND_FOR_IM_AND_SMS_WHEN_BUSY);
            CheckBoxMuteIMAndSMSWhenOnThePhone = _configurationService.Get(ConfFolder.Sounds, ConfEntry.MuteSoundForIMAndSMSWhenOnThePhone, BogheCore.Model.Configuration.DEFAULT_MUTE_SOUND_FOR_IM_AND_SMS_WHEN_ON_THE_PHONE);
            CheckBoxMuteVoiceWhenBusy = _configurationService.Get(ConfFolder.Sounds, ConfEntry.MuteSoundForVoiceWhenBusy, BogheCore.Model.Configuration.DEFAULT_MUTE_SOUND_FOR_VOICE_WHEN_BUSY);
            // This one reads from the C2DSounds folder rather than GUI or Sounds, and Save writes
            // it back to the same folder.
            CheckBoxSoundOnKeyDown = _configurationService.Get(ConfFolder.C2DSounds, ConfEntry.EnableC2DSounds, BogheCore.Model.Configuration.DEFAULT_NOTIFY_KEY_DOWN);
            CheckBoxSyncWithExchangeIsChecked = _configurationService.Get(ConfFolder.GUI, ConfEntry.SyncWithExchangeIsChecked, false);
            CheckBoxC2DEnable = _configurationService.Get(ConfFolder.GUI, ConfEntry.EnableC2D, BogheCore.Model.Configuration.DEFAULT_C2D_ENABLE);

            // When this constant disables sync, the stored checked state is overridden to false
            // and both the checkbox and its label are hidden.
            if (!Constants.SyncWithMicrosoftExchange)
            {
                CheckBoxSyncWithExchangeIsChecked = false;
                CheckBoxSyncWithExchangeVisibility = false;
                TextBlockSyncWithExchangeVisibility = false;
            }

            // The && short-circuits on a null timer (older Windows), so the recording data source,
            // which only LoadAudioSettings fills on Windows 7 or newer, is not read there.
            // Metering starts only when at least one capture device is listed.
            if (peakMeterTimer != null && ComboBoxAudioRecordingDataSource.Count > 0)
            {
                peakMeterTimer.Enabled = true;
                // Starts capture from the default recording device. The stop call in
                // ScreenUnloaded is its pair.
                AudioDevicesManager.startRecordingFromDefaultIntoVoid();

            }

            if (audioSettingsTimer != null)
            {
                // Starts the 5-second device list refresh.
                audioSettingsTimer.Start();
            }

            // These three are evaluated on each load from the current account and constants.
            HideRCSSettings();
            HideAddressBookSettings();
            HideVideoSettings();
        }

        /// <summary>
        /// Only ever hides this section. Nothing in this class sets the flag back to true.
        /// </summary>
        public void HideAddressBookSettings()
        {
            if (!Constants.AreCorporateContacts)
            {
                 AddressBookSettingsVisibility = false;
            }
        }

        /// <summary>
        /// Reads the flags of the account at Global.SipAccountNumber and writes VideoAlwaysAccept
        /// at once, without waiting for Save. When video is disabled it stores 3. When video is
        /// enabled it replaces a stored 3 with 0 and leaves the values 0 to 2 as they are.
        /// </summary>
        public void HideVideoSettings()
        {
            if (!Win32ServiceManager.SharedManager.AccountServiceCollection[Global.SipAccountNumber].VideoEnabled)
            {
                VideoSettingsVisibility = false;
                _configurationService.Set(ConfFolder.GUI, ConfEntry.VideoAlwaysAccept, 3);
            }
            else
            {
                VideoSettingsVisibility = true;
                if (_configurationService.Get(ConfFolder.GUI, ConfEntry.VideoAlwaysAccept, 0) == 3)
                {
                    _configurationService.Set(ConfFolder.GUI, ConfEntry.VideoAlwaysAccept, 0);
                }
            }
        }

        public void HideRCSSettings()
        {
            // The RCS section is visible exactly when presence is enabled on the active SIP
            // account.
            RCSSettingsVisibility = Win32ServiceManager.SharedManager.AccountServiceCollection[Global.SipAccountNumber].PresenceEnabled;
        }

        /// <summary>
        /// Rebuilds both device lists from the current system devices and reselects the current
        /// defaults. The match is by FriendlyName, so if two devices share a name, the later one in
        /// the list ends up selected. If nothing matches, the previous selected item stays in
        /// place. Only runs on Windows 7 or newer.
        /// </summary>
        private void LoadAudioSettings()
        {

            if (Util.IsWindows7OrNewer())
            {
                // These three are reset to visible first, so a device that reappears after the
                // list was empty is shown again.
                AudioPlaybackDeviceTestGridVisibility = true;
                PlaybackProgressBarVisibility = true;
                RecordingProgressBarVisibility = true;

                currentAudioPlaybackDevice = AudioDevicesManager.GetDefaultMMDevice(EDataFlow.eRender);
                // Reading the defaults again picks up changes made outside the application since
                // the last refresh.
                currentAudioRecordingDevice = AudioDevicesManager.GetDefaultMMDevice(EDataFlow.eCapture);

                IList audioPlaybackCombobox = new List<ComboboxItem>();
                ICollection<MMDevice> audioPlaybackDevs = AudioDevicesManager.GetDeviceList(EDataFlow.eRender);
                foreach (MMDevice playbackDevice in audioPlaybackDevs)
                {
                    ComboboxItem playbackComboboxItem = new ComboboxItem(playbackDevice.FriendlyName, playbackDevice.ID);
                    audioPlaybackCombobox.Add(playbackComboboxItem);
                    if (playbackDevice.FriendlyName.Equals(currentAudioPlaybackDevice.FriendlyName))
                    {
                        ComboBoxAudioPlaybackSelectedItem = playbackComboboxItem;
                    }
                }

                // The list is assigned only after it is filled, so the binding receives one
                // complete collection.
                ComboBoxAudioPlaybackDataSource = audioPlaybackCombobox;
                // With no playback devices, the test controls and the playback meter are hidden.
                if (audioPlaybackDevs.Count == 0)
                {
                    AudioPlaybackDeviceTestGridVisibility = false;
                    PlaybackProgressBarVisibility = false;
                }

                ICollection<MMDevice> audioRecordingDevs = AudioDevicesManager.GetDeviceList(EDataFlow.eCapture);
                IList audioRecordingCombobox = new List<ComboboxItem>();
                foreach (MMDevice recordingDevice in audioRecordingDevs)
                {
                    ComboboxItem recordingComboboxItem = new ComboboxItem(recordingDevice.FriendlyName, recordingDevice.ID);
                    audioRecordingCombobox.Add(recordingComboboxItem);
                    if (recordingDevice.FriendlyName.Equals(currentAudioRecordingDevice.FriendlyName))
                    {
                        ComboBoxAudioRecordingSelectedItem = recordingComboboxItem;
                    }
                }

                // Replaces the recording source. ScreenLoaded checks its Count before it starts
                // metering.
                ComboBoxAudioRecordingDataSource = audioRecordingCombobox;
                // With no capture devices, the recording meter and the level slider grid are
                // hidden.
                if (audioRecordingDevs.Count == 0)
                {
                    RecordingProgressBarVisibility = false;
                    AudioRecordingDeviceLevelGridVisibility = false;
                }

                
            }
        }

        /// <summary>
        /// Runs on the UI thread every 5 seconds while the screen is loaded.
        /// </summary>
        private void audioSettingsTimer_Tick(object sender, EventArgs e)
        {
            LoadAudioSettings();
        }

        /// <summary>
        /// Called on a thread-pool thread. Invoke runs RefreshPeakMeters synchronously on the UI
        /// thread, and any exception from the dispatch is discarded.
        /// </summary>
        private void OnTimerElapsed(Object source, ElapsedEventArgs e)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    RefreshPeakMeters();
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Converts each master peak (0.0 to 1.0) to a whole percentage; 0.125 becomes 12.5, which
        /// Math.Round turns into 12 under its default round-half-to-even rule. If reading either
        /// meter throws, the timer is disabled and the meters freeze until the next ScreenLoaded
        /// enables it again.
        /// </summary>
        private void RefreshPeakMeters()
        {
            try
            {
                if (currentAudioPlaybackDevice != null)
                {
                    float peakValue = currentAudioPlaybackDevice.AudioMeterInformation.MasterPeakValue;
                    PlaybackProgressBarValue = (int)Math.Round(peakValue * 100);
                }
                if (currentAudioRecordingDevice != null)
                {
                    float peakValue = currentAudioRecordingDevice.AudioMeterInformation.MasterPeakValue;
                    RecordingProgressBarValue = (int)Math.Round(peakValue * 100);
                }
            }
            catch
            {
                if (peakMeterTimer != null)
                {
                    peakMeterTimer.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Marks audio as changed, then rebuilds the lists on the UI thread so the combo boxes
        /// select the new default device.
        /// </summary>
        private void AudioDeviceChanged(string devID)
        {
            audioHasBeenChanged = true;
            Application.Current.Dispatcher.Invoke(delegate
            {
                LoadAudioSettings();
            });
        }

        /// <summary>
        /// Fills every combo box and selects each current value from configuration. The constructor
        /// calls it, and Save calls it again. Each language code from the pipe-separated
        /// Constants.Languages looks up its friendly name from a resource key in which the hyphen
        /// becomes an underscore: "en-US" reads ScreenHome_MenuOptionsLanguage_en_US. A stored
        /// language that is missing from the map falls back to "en-US".
        /// </summary>
        private void ConstructComboBoxes()
        {
            string[] languages = Constants.Languages.Split('|');
            ResourceManager rm = Infrastructure.embedded.Strings.ResourceManager;
            foreach (string lang in languages)
            {
                try
                {
                    string friendlyNameLang = rm.GetString("ScreenHome_MenuOptionsLanguage_" + lang.Replace("-", "_"));
                    // A language listed twice (or met again when Save rebuilds the lists) makes
                    // Add throw; the catch logs it and the first entry is kept, not listed twice.
                    languageKeys.Add(lang, friendlyNameLang);
                    availableLanguages.Add(friendlyNameLang);
                }
                catch (Exception e)
                {
                    Log.Error(e.Message + " " + e.StackTrace + " Language Error with Lang: " + lang);
                }
            }
            ComboBoxLanguagesItemsSource = availableLanguages;
            string selectedLanguage = _configurationService.Get(ConfFolder.GENERAL, ConfEntry.DISPLAY_LANGUAGE, "en-US");
            if (!languageKeys.ContainsKey(selectedLanguage))
            {
                selectedLanguage = "en-US";
            }
            ComboBoxLanguagesSelectedItem = languageKeys[selectedLanguage];

            // The values are minutes or seconds as text. The stored integer is shown through
            // ToString, so it must equal one of these strings to appear selected.
            IList newChatPopupTimeoutList = new List<string>();
            newChatPopupTimeoutList.Add("5");
            newChatPopupTimeoutList.Add("10");
            newChatPopupTimeoutList.Add("15");
            newChatPopupTimeoutList.Add("20");
            newChatPopupTimeoutList.Add("25");
            newChatPopupTimeoutList.Add("30");
            newChatPopupTimeoutList.Add("60");
            newChatPopupTimeoutList.Add("90");
            ComboBoxNewChatPopupTimeoutDataSource = newChatPopupTimeoutList;
            int selectedNewChatPopupTimeout = _configurationService.Get(ConfFolder.Sounds, ConfEntry.NewMessagePopupTimeout, BogheCore.Model.Configuration.DEFAULT_NEW_MESSAGE_POPUP_TIMEOUT);
            ComboBoxNewChatPopupTimeoutSelectedItem = selectedNewChatPopupTimeout.ToString();

            // The same text matching applies here. A stored delay of 5 selects "5".
            IList awayTimeoutDelayList = new List<string>();
            awayTimeoutDelayList.Add("1");
            awayTimeoutDelayList.Add("2");
            awayTimeoutDelayList.Add("3");
            awayTimeoutDelayList.Add("4");
            awayTimeoutDelayList.Add("5");
            awayTimeoutDelayList.Add("10");
            awayTimeoutDelayList.Add("15");
            awayTimeoutDelayList.Add("20");
            awayTimeoutDelayList.Add("25");
            awayTimeoutDelayList.Add("30");
            awayTimeoutDelayList.Add("60");
            awayTimeoutDelayList.Add("90");
            ComboBoxAwayTimeoutDelayDataSource = awayTimeoutDelayList;
            int selectedAwayTimeoutDelay = _configurationService.Get(ConfFolder.GUI, ConfEntry.AwayTimeoutDelay, BogheCore.Model.Configuration.DEFAULT_AWAY_TIMEOUT_DELAY);
            ComboBoxAwayTimeoutDelaySelectedItem = selectedAwayTimeoutDelay.ToString();

            // HideVideoSettings runs before the read, so the value 3 has already been written or
            // cleared. A stored 3 (video disabled) is then shown as index 2, and a Save writes 2
            // back. With video still disabled, the next HideVideoSettings call stores 3 again.
            HideVideoSettings();
            ComboBoxVideoAcceptSelectedIndex = _configurationService.Get(ConfFolder.GUI, ConfEntry.VideoAlwaysAccept, 0);
            if (ComboBoxVideoAcceptSelectedIndex == 3)
            {
                ComboBoxVideoAcceptSelectedIndex = 2;
                _comboBoxVideoAcceptSelectedIndex = 2;
            }


            // Before Windows 7 there is no device selection, so every audio device grid is hidden.
            if (!Util.IsWindows7OrNewer())
            {
                AudioPlaybackDeviceSelectionGridVisibility = false;
                AudioRecordingDeviceSelectionGridVisibility = false;
                AudioPlaybackDeviceTestGridVisibility = false;
                AudioRecordingDeviceLevelGridVisibility = false;
            }

            ResourceManager rmC2D = Infrastructure.embedded.Strings.ResourceManager;
            // Four actions, at indexes 0 to 3, in the order the stored C2DSelectionIndex expects.
            ComboBoxC2DActions = new List<string> { rmC2D.GetString("Ask"), rmC2D.GetString("AudioSettings"), rmC2D.GetString("VideoSettings"), rmC2D.GetString("Remote") };
            ComboBoxC2DSelectedIndex = _configurationService.Get(ConfFolder.GUI, ConfEntry.C2DSelectionIndex, 0);

            // Three preset key bindings plus "Custom" at index 3, which alone shows the text box.
            IList c2dDefaultBindings = new List<string> { rmC2D.GetString("C2D2Shift"), rmC2D.GetString("C2D2Tab"), rmC2D.GetString("C2D2Control"), rmC2D.GetString("Custom") };
            ComboBoxC2DBindingsSelectedIndex = _configurationService.Get(ConfFolder.GUI, ConfEntry.C2DKeybindingsIndex, 0);
            if(ComboBoxC2DBindingsSelectedIndex == 3){
                KeybindingsTextBoxVisibility = true;
            }
            ComboBoxC2DDefaultBindings = c2dDefaultBindings;
            KeybindingsText = _configurationService.Get(ConfFolder.GUI, ConfEntry.C2DKeybindingsString, string.Empty);

            
            // The resource set for the current UI culture, with createIfNotExists and tryParents
            // both true, so the lookup can fall back to parent cultures.
            System.Resources.ResourceSet resourceSet = Infrastructure.Properties.Resources.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);


            string selectedRingtone = _configurationService.Get(ConfFolder.C2DSounds, ConfEntry.Ringtone, BogheCore.Model.Configuration.DEFAULT_RINGTONE);
            IList ringtoneAuxList = new List<string>();
            // Every key that starts with "ringtone_" becomes an item. The stored ringtone is
            // compared against the display form, which is what Save writes.
            foreach (DictionaryEntry entry in resourceSet)
            {
                if (entry.Key.ToString().StartsWith("ringtone_"))
                {
                    string item = entry.Key.ToString().Replace("ringtone_", string.Empty).Replace("_", " ");
                    ringtoneAuxList.Add(item);
                    if (item.Equals(selectedRingtone))
                    {
                        ComboBoxRingtoneSelectedItem = item;
                    }
                }
            }

            ComboBoxRingtoneItemsSource = ringtoneAuxList;

            IList notificationTonesAuxList = new List<string>();
            string selectedNotificationTone = _configurationService.Get(ConfFolder.C2DSounds, ConfEntry.NotificationTone, BogheCore.Model.Configuration.DEFAULT_NOTIFICATION_TONE);

            // The same pass over the resource set, this time for keys that start with
            // "notification_".
            foreach (DictionaryEntry entry in resourceSet)
            {
                if (entry.Key.ToString().StartsWith("notification_"))
                {
                    string item = entry.Key.ToString().Replace("notification_", string.Empty).Replace("_", " ");
                    notificationTonesAuxList.Add(item);
                    if (item.Equals(selectedNotificationTone))
                    {
                        ComboBoxNotificationToneSelectedItem = item;
                    }
                }
            }
            ComboBoxNotificationToneItemsSource = notificationTonesAuxList;

            // The test call button is hidden when test calls are turned off.
            if (!Constants.TestCallEnabled)
            {
                TestCallVisibility = false;
            }

            // With an empty test number the button is still shown but disabled.
            if (Constants.TestCallNumber.Equals(string.Empty))
            {
                TestCallEnabled = false;
            }
            
        }

        /// <summary>
        /// Index 3 ("Custom") shows the text box; every other preset hides it.
        /// </summary>
        private void ExecuteComboBoxC2DActivationSelectionChanged()
        {
            if(ComboBoxC2DBindingsSelectedIndex == 3){
                KeybindingsTextBoxVisibility = true;
            }
            else
            {
                KeybindingsTextBoxVisibility = false;
            }
        }

        private void KeybindingsGotFocus()
        {
            // HookManager reports key-up events from the whole system, which is why the handler is
            // attached only while the text box has focus.
            HookManager.KeyUp += HookManagerOnKeyUp;
        }

        private void KeybindingsLostFocus()
        {
            // Detaching here matches the attach in KeybindingsGotFocus, so the handler is
            // registered at most once per focus period.
            HookManager.KeyUp -= HookManagerOnKeyUp;
        }


        /// <summary>
        /// The key code comes from the hook, while the Ctrl and Shift state is read from the WPF
        /// keyboard. Accepted: A to Z with Ctrl or Shift, or F1 to F24 with or without a modifier.
        /// Ctrl+Shift+F5 gives "Ctrl + Shift + F5", Shift+A gives "Shift + A", and A on its own is
        /// ignored.
        /// </summary>
        private void HookManagerOnKeyUp(object sender, System.Windows.Forms.KeyEventArgs keyEventArgs)
        {

            var lastKey = keyEventArgs.KeyCode;
            bool ctrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            bool shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            if (LimitAvailableKeys(lastKey) && !lastKey.Equals(System.Windows.Forms.Keys.LShiftKey) && !lastKey.Equals(System.Windows.Forms.Keys.RShiftKey) && !lastKey.Equals(System.Windows.Forms.Keys.RControlKey) && !lastKey.Equals(System.Windows.Forms.Keys.LControlKey) && (ctrl || shift || ((int)lastKey <= (int)System.Windows.Forms.Keys.F24 && (int)lastKey >= (int)System.Windows.Forms.Keys.F1)))
            {
                string lKey;
                lKey = lastKey.ToString();
                KeybindingsText = (ctrl ? "Ctrl" : "") + ((ctrl && shift) ? " + " : "") + (shift ? "Shift" : "") + ((ctrl || shift) ? " + " : "") + lKey;

                // Once a combination is captured, false is published on
                // KeybindingsTextBoxChangeFocus.
                _eventAggregator.GetEvent<SettingModule.Model.KeybindingsTextBoxChangeFocus>().Publish(false);

            }

        }

        /// <summary>
        /// Accepts the letter keys A to Z (codes 65 to 90) and the function keys F1 to F24 (codes
        /// 112 to 135).
        /// </summary>
        private bool LimitAvailableKeys(System.Windows.Forms.Keys keycode)
        {
            return ((int)keycode <= (int)System.Windows.Forms.Keys.Z && (int)keycode >= (int)System.Windows.Forms.Keys.A) || ((int)keycode <= (int)System.Windows.Forms.Keys.F24 && (int)keycode >= (int)System.Windows.Forms.Keys.F1);
        }

        /// <summary>
        /// The ringtone plays on a background thread, so the 3.5-second wait does not block the UI,
        /// and the thread cannot keep the process alive on exit.
        /// </summary>
        private void AudioPlay()
        {
            new Thread(() =>
            {
                _soundService.PlayRingTone(false);
                Thread.Sleep(3500);
                _soundService.StopRingTone();
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Shows an information box when no camera is found. Otherwise it creates and keeps a new
        /// preview popup, unless the previous one is still visible.
        /// </summary>
        private void VideoPreview()
        {
            if (!MissingMedia.IsThereCamera())
            {
                MyMessageBox.Show(
                    Infrastructure.embedded.Strings.MessageBox_Confirmation, Infrastructure.embedded.Strings.ErrorNoCameras,
                    MessageBoxButton.OK, MyMessageBox.MessageBoxImage.Information);
                return;
            }

            if (cameraPreviewWindow != null && cameraPreviewWindow.IsVisible)
            {
                return; // prevent opening more than one instance of camera
            }

            cameraPreviewWindow = new CameraPreviewPopup();
        }

        private void TestCall()
        {
            // The call is placed only when a test-call number is provisioned.
            if (!string.IsNullOrEmpty(Constants.TestCallNumber))
            {
                // The test number is turned into a SIP URI before the audio call is placed.
                Global.MakeAudioCall(UriUtils.GetValidSipUri(Constants.TestCallNumber), false);
            }
        }

        /// <summary>
        /// The slider's float percentage is divided by 100, so 65 writes a scalar of 0.65. Once the
        /// level differs from its value at screen load, audio is marked as changed; this method
        /// never clears the flag.
        /// </summary>
        private void SliderAudioRecordingDeviceLevel_ValueChanged()
        {
            currentAudioRecordingDevice.AudioEndpointVolume.MasterVolumeLevelScalar = SliderAudioRecordingDeviceLevelValue / 100;
            if (!audioHasBeenChanged && currentAudioRecordingDevice.AudioEndpointVolume.MasterVolumeLevelScalar != initialAudioRecordingDeviceLevel)
            {
                audioHasBeenChanged = true;
            }

        }


        /// <summary>
        /// Changing the Default Audio playback Device so that we can play notification sounds through the set default device
        /// </summary>
        private void ComboBoxAudioPlaybackSelect_SelectedItem()
        {
            try
            {
                // Switching happens only when the chosen ID differs from the current default. Any
                // exception, including one from a null selection, is discarded.
                if (!ComboBoxAudioPlaybackSelectedItem.Value.ToString().Equals(currentAudioPlaybackDevice.ID))
                {
                    AudioDevicesManager.SetDefaultDevice(ComboBoxAudioPlaybackSelectedItem.Value.ToString());
                    currentAudioPlaybackDevice = AudioDevicesManager.GetDefaultMMDevice(EDataFlow.eRender);
                    // Switching the default device sets the change flag and reloads the lists, so
                    // Cancel knows to restore the original device.
                    AudioDeviceChanged(currentAudioPlaybackDevice.ID);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Plays a sample only after the user has interacted (hasBeenChanged). The sample already
        /// playing is stopped first so two samples do not overlap. The resource key is rebuilt from
        /// the display name: "A B" becomes notification_A_B. The sample is stopped again after 2.5
        /// seconds on a background thread.
        /// </summary>
        private void ComboBoxNotificationToneSelect_SelectedItem()
        {
            if (hasBeenChanged)
            {
                _soundService.StopSample();
                var sound = "notification_" + ComboBoxNotificationToneSelectedItem.Replace(" ", "_");
                new Thread(() =>
                {
                    _soundService.PlaySample(Resources.ResourceManager.GetStream(sound));
                    Thread.Sleep(2500);
                    _soundService.StopSample();
                })
                { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Mirrors the playback handler for capture devices. It switches only when the chosen ID
        /// differs from the current default, and discards any exception.
        /// </summary>
        private void ComboBoxAudioRecordingSelect_SelectedItem()
        {
            try
            {
                if (!ComboBoxAudioRecordingSelectedItem.Value.ToString().Equals(currentAudioRecordingDevice.ID))
                {
                    AudioDevicesManager.SetDefaultDevice(ComboBoxAudioRecordingSelectedItem.Value.ToString());
                    currentAudioRecordingDevice = AudioDevicesManager.GetDefaultMMDevice(EDataFlow.eCapture);
                    AudioDeviceChanged(currentAudioRecordingDevice.ID);
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Restores the audio devices and navigates away. Settings that were not saved are not
        /// written, and the next ScreenLoaded reads them again from configuration.
        /// </summary>
        private void Cancel()
        {
            Log.Debug("ScreenSettings: Button, Cancel");
            ResumeAudioDevices();
            goBack();
        }
        /// <summary>
        /// Goes back through the ContentRegion journal when it can, and otherwise navigates to
        /// ContactsMain.
        /// </summary>
        private void goBack()
        {
            if (_regionManager.Regions["ContentRegion"].NavigationService.Journal.CanGoBack)
            {
                _regionManager.Regions["ContentRegion"].NavigationService.Journal.GoBack();
            }
            else
            {
                _regionManager.RequestNavigate("ContentRegion", "ContactsMain");
            }
        }

        /// <summary>
        /// Change playback and recording devices to the devices that were there when settings was initialized
        /// </summary>
        public void ResumeAudioDevices()
        {
            // Acts only when audio changed during this visit on Windows 7 or newer. It restores
            // the initial defaults and the recording level captured on screen load.
            if (audioHasBeenChanged && Util.IsWindows7OrNewer())
            {
                AudioDevicesManager.SetDefaultDevice(initialAudioPlaybackDevice.ID);
                if (initialAudioRecordingDevice != null)
                {
                    AudioDevicesManager.SetDefaultDevice(initialAudioRecordingDevice.ID);
                }
                if (currentAudioRecordingDevice != null)
                {
                    currentAudioRecordingDevice.AudioEndpointVolume.MasterVolumeLevelScalar = initialAudioRecordingDeviceLevel;
                }
            }
        }

        /// <summary>
        /// Writes every option to configuration in turn. If any step throws, for example int.Parse
        /// on a null selection, the writes already made stay, the rest are skipped, the error is
        /// logged and the saved notice is not shown.
        /// </summary>
        private void Save()
        {
            try
            {
                _configurationService.Set(ConfFolder.GUI, ConfEntry.ApplicationVolume, SliderApplicationVolumeValue);
                _configurationService.Set(ConfFolder.GUI, ConfEntry.AwayTimeoutDelay, int.Parse(ComboBoxAwayTimeoutDelaySelectedItem));
                _configurationService.Set(ConfFolder.GUI, ConfEntry.AddressBookShowAvatars, CheckBoxShowAvatarsInsideAddressBook);
                _configurationService.Set(ConfFolder.GUI, ConfEntry.AddressBookCallOnDoubleClick, CheckBoxCallOnDoubleClick);
                _configurationService.Set(ConfFolder.GUI, ConfEntry.ContactsShowAvatars, CheckBoxShowAvatarsInsideContacts);
                _configurationService.Set(ConfFolder.GUI, ConfEntry.MinimizeToNotification, CheckBoxMinimizeToNotification);
                _configurationService.Set(ConfFolder.GUI, ConfEntry.ExitWithX, CheckBoxExitWithX);
                _configurationService.Set(ConfFolder.GUI, ConfEntry.AutoStart, CheckBoxStartWhenWindowsStarts);
                // Applies the autostart choice to the system at once, along with storing it in
                // configuration.
                Tools.EnableAutoStart(CheckBoxStartWhenWindowsStarts);

                _configurationService.Set(ConfFolder.GUI, ConfEntry.AutoLogin, CheckBoxAutoLogin);
                _configurationService.Set(ConfFolder.GUI, ConfEntry.StartForeground, CheckBoxStartForeground);
                _configurationService.Set(ConfFolder.GUI, ConfEntry.VideoAlwaysAccept, ComboBoxVideoAcceptSelectedIndex);
                _configurationService.Set(ConfFolder.Sounds, ConfEntry.MuteSoundForIMAndSMSWhenViewing, CheckBoxMuteIMAndSMSWhenViewing);
                _configurationService.Set(ConfFolder.Sounds, ConfEntry.MuteSoundForIMAndSMSWhenBusy, CheckBoxMuteIMAndSMSWhenBusy);
                _configurationService.Set(ConfFolder.Sounds, ConfEntry.MuteSoundForIMAndSMSWhenOnThePhone, CheckBoxMuteIMAndSMSWhenOnThePhone);
                _configurationService.Set(ConfFolder.Sounds, ConfEntry.MuteSoundForVoiceWhenBusy, CheckBoxMuteVoiceWhenBusy);

                _configurationService.Set(ConfFolder.C2DSounds, ConfEntry.Ringtone, ComboBoxRingtoneSelectedItem);
                _configurationService.Set(ConfFolder.C2DSounds, ConfEntry.NotificationTone, ComboBoxNotificationToneSelectedItem);
                _configurationService.Set(ConfFolder.C2DSounds, ConfEntry.EnableC2DSounds, CheckBoxSoundOnKeyDown);

                _configurationService.Set(ConfFolder.Sounds, ConfEntry.NewMessagePopupTimeout, int.Parse(ComboBoxNewChatPopupTimeoutSelectedItem));
                _configurationService.Set(ConfFolder.Sounds, ConfEntry.NewMessagePopupTimeout, int.Parse(ComboBoxNewChatPopupTimeoutSelectedItem));

                _configurationService.Set(ConfFolder.GUI, ConfEntry.SyncWithExchangeIsChecked, CheckBoxSyncWithExchangeIsChecked);
                _configurationService.Set(ConfFolder.GUI, ConfEntry.EnableC2D, CheckBoxC2DEnable);
                _configurationService.Set(ConfFolder.GUI, ConfEntry.C2DSelectionIndex, ComboBoxC2DSelectedIndex);
                _configurationService.Set(ConfFolder.GUI, ConfEntry.C2DKeybindingsIndex, ComboBoxC2DBindingsSelectedIndex);
                _configurationService.Set(ConfFolder.GUI, ConfEntry.C2DKeybindingsString, KeybindingsText);
                // Re-applies the chosen devices as defaults and captures them as the new initial
                // devices, so a later Cancel restores these devices rather than the ones from
                // screen load.
                if (audioHasBeenChanged && Util.IsWindows7OrNewer())
                {
                    AudioDevicesManager.SetDefaultDevice(currentAudioPlaybackDevice.ID);
                    if (currentAudioRecordingDevice != null)
                    {
                        AudioDevicesManager.SetDefaultDevice(currentAudioRecordingDevice.ID);
                    }
                    initialAudioPlaybackDevice = AudioDevicesManager.GetDefaultMMDevice(EDataFlow.eRender);
                    initialAudioRecordingDevice = AudioDevicesManager.GetDefaultMMDevice(EDataFlow.eCapture);
                }
                // A reverse lookup from the selected friendly name to its culture code in
                // languageKeys.
                string selectedLanguage = languageKeys.FirstOrDefault(x => x.Value.Equals(ComboBoxLanguagesSelectedItem)).Key;
                // The culture switches only when the chosen language differs from the stored one,
                // so saving without a language change keeps the current culture.
                if (!_configurationService.Get(ConfFolder.GENERAL, ConfEntry.DISPLAY_LANGUAGE, string.Empty).Equals(selectedLanguage))
                {
                    _configurationService.Set(ConfFolder.GENERAL, ConfEntry.DISPLAY_LANGUAGE, selectedLanguage);
                    ToggleLanguageTick(selectedLanguage);
                }
                Log.Debug("ScreenSettings: Button, Saved");
                SavedTextVisibility = Visibility.Visible;
                // A one-shot notice: the Tick handler collapses the text and disables its own
                // timer, so it fires only once, 30 seconds after Save.
                var timer = new System.Windows.Threading.DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 30);
                timer.Tick += delegate(object sender, EventArgs args)
                {
                    SavedTextVisibility = Visibility.Collapsed;
                    timer.IsEnabled = false;
                };
                timer.Start();
                // Rebuilt after saving, so every list and selection is read back from the values
                // just stored.
                ConstructComboBoxes();
            }
            catch (Exception e)
            {
                Log.Error("Error while saving settings", e);
            }
        }

        /// <summary>
        /// Sets the culture used by localized bindings, publishes CultureChangeEvent, and then
        /// calls UpdateThisAccount on each account. Each IAccount is cast to
        /// Infrastructure.Support.Account; if the cast fails, the exception reaches Save's catch.
        /// </summary>
        private void ToggleLanguageTick(string culture)
        {
            LocalizeDictionary.Instance.Culture = new CultureInfo(culture);
            _eventAggregator.GetEvent<CultureChangeEvent>().Publish();
            foreach (IAccount service in Win32ServiceManager.SharedManager.AccountServiceCollection)
            {
                ((Infrastructure.Support.Account)service).UpdateThisAccount();
            }
        }

        private void SliderApplicationVolume_ValueChanged()
        {
            // Applies the volume at once on every slider change, while configuration is written
            // only by Save.
            Global.setApplicationVolume(SliderApplicationVolumeValue);
        }

        /// <summary>
        /// Same flow as the notification tone: it needs hasBeenChanged, stops the current sample,
        /// rebuilds the key as ringtone_ plus the name with underscores, and stops playback after
        /// 3.5 seconds.
        /// </summary>
        private void ComboBoxRingtoneSelect_SelectedItem()
        {
            if (hasBeenChanged)
            {
                _soundService.StopSample();
                var sound = "ringtone_" + ComboBoxRingtoneSelectedItem.Replace(" ", "_");
                new Thread(() =>
                {
                    _soundService.PlaySample(Resources.ResourceManager.GetStream(sound));
                    Thread.Sleep(3500); // Sleep for 3.5 seconds
                    _soundService.StopSample();
                })
                { IsBackground = true }.Start();
            }
        }

        private void HasBeenChanged()
        {
            // Bound to the view's change notifications. Once set, tone selections play their
            // samples.
            hasBeenChanged = true;
        }

        /// <summary>
        /// Sets hasBeenChanged when any checkbox differs from its stored value, with the stored
        /// defaults used when nothing is stored. Autostart is compared against
        /// Tools.IsAutoStartEnabled rather than configuration. The method only ever sets the flag;
        /// it never clears it.
        /// </summary>
        private void CheckBox_Click()
        {
            if (CheckBoxShowAvatarsInsideAddressBook != _configurationService.Get(ConfFolder.GUI, ConfEntry.AddressBookShowAvatars, BogheCore.Model.Configuration.DEFAULT_ADDRESS_BOOK_SHOW_AVATARS) ||
                CheckBoxCallOnDoubleClick != _configurationService.Get(ConfFolder.GUI, ConfEntry.AddressBookCallOnDoubleClick, BogheCore.Model.Configuration.DEFAULT_ADDRESS_BOOK_CALL_ON_DOUBLE_CLICK) ||
                CheckBoxShowAvatarsInsideContacts != _configurationService.Get(ConfFolder.GUI, ConfEntry.ContactsShowAvatars, BogheCore.Model.Configuration.DEFAULT_CONTACTS_SHOW_AVATARS) ||
                CheckBoxSoundOnKeyDown != _configurationService.Get(ConfFolder.C2DSounds, ConfEntry.EnableC2DSounds, BogheCore.Model.Configuration.DEFAULT_NOTIFY_KEY_DOWN) ||
                CheckBoxMinimizeToNotification != _configurationService.Get(ConfFolder.GUI, ConfEntry.MinimizeToNotification, BogheCore.Model.Configuration.DEFAULT_MINIMIZE_TO_NOTIFICATION) ||
                CheckBoxExitWithX != _configurationService.Get(ConfFolder.GUI, ConfEntry.ExitWithX, BogheCore.Model.Configuration.DEFAULT_EXIT_WITH_X) ||
                CheckBoxStartWhenWindowsStarts != Tools.IsAutoStartEnabled() ||
                CheckBoxAutoLogin != _configurationService.Get(ConfFolder.GUI, ConfEntry.AutoLogin, BogheCore.Model.Configuration.DEFAULT_AUTO_LOGIN) ||
                CheckBoxStartForeground != _configurationService.Get(ConfFolder.GUI, ConfEntry.StartForeground, BogheCore.Model.Configuration.DEFAULT_START_FOREGROUND) ||
                CheckBoxMuteIMAndSMSWhenViewing != _configurationService.Get(ConfFolder.Sounds, ConfEntry.MuteSoundForIMAndSMSWhenViewing, BogheCore.Model.Configuration.DEFAULT_MUTE_SOUND_FOR_IM_AND_SMS_WHEN_VIEWING) ||
                CheckBoxMuteIMAndSMSWhenBusy != _configurationService.Get(ConfFolder.Sounds, ConfEntry.MuteSoundForIMAndSMSWhenBusy, BogheCore.Model.Configuration.DEFAULT_MUTE_SOUND_FOR_IM_AND_SMS_WHEN_BUSY) ||
                CheckBoxMuteIMAndSMSWhenOnThePhone != _configurationService.Get(ConfFolder.Sounds, ConfEntry.MuteSoundForIMAndSMSWhenOnThePhone, BogheCore.Model.Configuration.DEFAULT_MUTE_SOUND_FOR_IM_AND_SMS_WHEN_ON_THE_PHONE) ||
                CheckBoxMuteVoiceWhenBusy != _configurationService.Get(ConfFolder.Sounds, ConfEntry.MuteSoundForVoiceWhenBusy, BogheCore.Model.Configuration.DEFAULT_MUTE_SOUND_FOR_VOICE_WHEN_BUSY)
                )
            {
                hasBeenChanged = true;
            }
        }
    }
}
