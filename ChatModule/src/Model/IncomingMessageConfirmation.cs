/*
 * A Prism confirmation request that also carries the short-message history event it concerns.
 */
using BogheCore.Model;
using Infrastructure.enumeration;
using Prism.Interactivity.InteractionRequest;

namespace ChatModule.Model
{
    public class IncomingMessageConfirmation : Confirmation
    {
        public HistoryShortMessageEvent historyShortMessageEvent { get; set; }
    }
}
