/*
 * Payload-free Prism event the view model publishes when search text changes enough.
 */
using Prism.Events;

namespace ContactsModule.Events {
    public class TextChangedEvent : PubSubEvent
    {
    }
}
