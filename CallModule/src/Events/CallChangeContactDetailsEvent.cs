/*
 * A Prism pub/sub event whose payload is CallChangeContactDetailsParameters.
 */
using CallModule.Model;
using Prism.Events;

namespace CallModule.Events
{
    public class CallChangeContactDetailsEvent : PubSubEvent<CallChangeContactDetailsParameters>
    {
    }
}
