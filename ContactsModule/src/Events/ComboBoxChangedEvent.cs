/*
 * Prism event carrying an int; the view model switches on its two constants.
 */
using Infrastructure.Events;
using Prism.Events;

namespace ContactsModule.Events {
    public class ComboBoxChangedEvent : PubSubEvent<int> {
        public const int FromPersonalContacts = 1;
        public const int FromCorporateContacts = 2;
    }
}
