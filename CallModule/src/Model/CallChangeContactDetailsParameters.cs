/*
 * The payload of CallChangeContactDetailsEvent: a contact and number, plus two independent flags.
 */
using BogheCore.Model;

namespace CallModule.Model
{
    public class CallChangeContactDetailsParameters
    {
        public Contact Contact { get; set; }
        public string Number { get; set; }
        public bool LoadLdap { get; set; }
        public bool Clicked { get; set; } 
    }
}
