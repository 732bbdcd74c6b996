using Prism.Events;

namespace SettingModule.Model
{
    /// <summary>
    /// Tells the Settings view whether the click-to-dial shortcut box keeps the focus.
    /// </summary>
    public class KeybindingsTextBoxChangeFocus : PubSubEvent<bool>
    {
    }
}
