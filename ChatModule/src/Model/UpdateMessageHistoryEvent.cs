/*
 * A Prism event with no payload; publishing it only signals subscribers.
 */
using Prism.Events;

namespace ChatModule.Model
{
    public class UpdateMessageHistoryEvent : PubSubEvent
    {
    }
}
