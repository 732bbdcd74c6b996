/*
 * Prism event with no payload; subscribers only learn that it fired.
 */
using Prism.Events;

namespace ContactsModule.Events {
    public class RefreshPersonalContactsEvent :PubSubEvent
    {
    }
}
