namespace SettingModule.Model
{
    /// <summary>
    /// A combo box entry: the text shown and the value it stands for (e.g. an audio device id).
    /// </summary>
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
