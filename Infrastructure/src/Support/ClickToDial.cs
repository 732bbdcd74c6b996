using System;
using System.Windows.Forms;
using BogheCore.Services;
using Infrastructure.Services.Impl;
using Infrastructure.Support.GlobalHooks;
using log4net;
using static BogheCore.Model.Configuration;

namespace Infrastructure.Support
{
    /// <summary>
    /// Click-to-dial, as the settings page stores it: while GUI/EnableC2D is on, the key binding (C2DKeybindingsIndex:
    /// Shift, Tab or Ctrl pressed twice, or 3 for the recorded C2DKeybindingsString such as "Ctrl + Shift + K"), caught
    /// in any application through HookManager, runs the action C2DSelectionIndex (0 ask, 1 audio call, 2 video call,
    /// 3 call from the desk phone) on the number in the clipboard.
    /// </summary>
    public static class ClickToDial
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ClickToDial));
        private static readonly Keys[] TwiceKeys = { Keys.ShiftKey, Keys.Tab, Keys.ControlKey };
        private static Keys _lastKey;
        private static DateTime _lastKeyUp;

        /// <summary>
        /// Hooks the keyboard while the option is on, from now and after each change of it; call on the UI thread.
        /// </summary>
        public static void Start()
        {
            IConfigurationService config = Win32ServiceManager.SharedManager.ConfigurationService;
            Action hook = () =>
            {
                HookManager.KeyUp -= OnKeyUp;
                if (config.Get(ConfFolder.GUI, ConfEntry.EnableC2D, DEFAULT_C2D_ENABLE))
                {
                    HookManager.KeyUp += OnKeyUp;
                }
            };
            hook();
            config.onConfigurationEvent += (s, e) =>
            {
                if (e.Entry == ConfEntry.EnableC2D)
                {
                    hook();
                }
            };
        }

        private static void OnKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                IConfigurationService config = Win32ServiceManager.SharedManager.ConfigurationService;
                string number = IsBinding(config, e) && Clipboard.ContainsText() ? Clipboard.GetText().Trim() : string.Empty;
                if (number.Length == 0)
                {
                    return;
                }
                switch (config.Get(ConfFolder.GUI, ConfEntry.C2DSelectionIndex, 0))
                {
                    case 1: Global.Global.MakeAudioCall(number, false); break;
                    case 2: Global.Global.MakeVideoCall(number); break;
                    case 3: Global.Global.MakeAudioCall(number, true); break;
                    default:
                        var menu = new ContextMenuStrip();
                        menu.Items.Add(embedded.Strings.MakeVoiceCall, null, (s, a) => Global.Global.MakeAudioCall(number, false));
                        menu.Items.Add(embedded.Strings.MakeVideoCall, null, (s, a) => Global.Global.MakeVideoCall(number));
                        menu.Items.Add(embedded.Strings.MakeRemoteCall, null, (s, a) => Global.Global.MakeAudioCall(number, true));
                        menu.Show(Cursor.Position);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Click-to-dial: " + ex.Message);
            }
        }

        /// <summary>
        /// Whether this key release completes the stored binding (a double press counts within the double-click time).
        /// </summary>
        private static bool IsBinding(IConfigurationService config, KeyEventArgs e)
        {
            // The hook reports left and right Shift and Ctrl apart; a binding names either.
            Keys key = e.KeyCode == Keys.LShiftKey || e.KeyCode == Keys.RShiftKey ? Keys.ShiftKey
                : e.KeyCode == Keys.LControlKey || e.KeyCode == Keys.RControlKey ? Keys.ControlKey : e.KeyCode;
            int index = config.Get(ConfFolder.GUI, ConfEntry.C2DKeybindingsIndex, 0);
            if (index == 3)
            {
                // The same text SettingsViewModel records for a custom binding.
                string text = (e.Control ? "Ctrl" : "") + (e.Control && e.Shift ? " + " : "") + (e.Shift ? "Shift" : "") + (e.Control || e.Shift ? " + " : "") + e.KeyCode;
                return text == config.Get(ConfFolder.GUI, ConfEntry.C2DKeybindingsString, string.Empty);
            }
            bool twice = key == _lastKey && (DateTime.Now - _lastKeyUp).TotalMilliseconds <= SystemInformation.DoubleClickTime;
            _lastKey = twice ? Keys.None : key;
            _lastKeyUp = DateTime.Now;
            return twice && key == TwiceKeys[index];
        }
    }
}
