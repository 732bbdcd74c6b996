/*
 * A payload-free Prism event, internal to its assembly, that subscribers receive with no
 * arguments.
 */
using Prism.Events;

namespace CallModule.Events
{
    internal class UpdateOngoingCalls : PubSubEvent
    {
        
    }
}
