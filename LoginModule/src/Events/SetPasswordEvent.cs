/*
 * Prism pub/sub event whose payload is a single string, routed through an event aggregator.
 */
using Prism.Events;

namespace LoginModule.Events
{
    public class SetPasswordEvent : PubSubEvent<string>
    {
    }
}
