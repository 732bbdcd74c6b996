/*
 * A list entry pairing shown text with any value; ToString returns the text so lists display it.
 */
namespace SettingModule.Model
{
    public class ComboboxItem
    {
        public ComboboxItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; }
        public object Value { get; }

        public override string ToString()
        {
            return Text;
        }
    }
}
