/*
 * Prism pub-sub event whose payload is a single Contact.
 */
using BogheCore.Model;
using Prism.Events;

namespace ContactsModule.Events {
    public class ChangeContactDetailsEvent :PubSubEvent<Contact> {
    }
}
