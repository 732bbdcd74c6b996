/*
 * A Prism confirmation that also carries the SIP invite session it refers to.
 */
using BogheCore.Sip;
using Prism.Interactivity.InteractionRequest;

namespace CallModule.Model
{
    public class IncomingCallConfirmation : Confirmation
    {
        public MyInviteSession Session { get; set; }
    }
}
