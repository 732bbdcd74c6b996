/*
 * An immutable pair of a display label and a MediaType value, both set once in the constructor and
 * exposed read-only.
 */
using BogheCore;

namespace ChatModule.Model
{
    public class MessagingTypes
    {
        private readonly string _text;
        private readonly MediaType _value;

        public MessagingTypes(string text, MediaType value)
        {
            _text = text;
            _value = value;
        }

        public string Text
        {
            get { return _text; }
        }

        public MediaType Value
        {
            get { return _value; }
        }
    }
}
