using BogheCore;
using System.Windows.Media;

namespace HeaderModule.Model
{
    /// <summary>
    /// One entry of the header's presence list: the text shown, the presence it stands for and
    /// the colour of its dot.
    /// </summary>
    public class Status
    {
        public Status(string text, PresenceStatus value, SolidColorBrush color)
        {
            Text = text;
            Value = value;
            Color = color;
        }

        public string Text { get; }
        public PresenceStatus Value { get; }
        public SolidColorBrush Color { get; }

        public override string ToString()
        {
            return Text;
        }
    }
}
