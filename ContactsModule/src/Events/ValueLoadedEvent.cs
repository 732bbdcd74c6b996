/*
 * Prism event carrying a Contact, internal to this assembly by default.
 */
using BogheCore.Model;
using Prism.Events;

namespace ContactsModule.Events {
    class ValueLoadedEvent :PubSubEvent<Contact>
    {
    }
}
