/*
 * Prism event carrying an int; the view model publishes the chosen sorting index.
 */
using Prism.Events;

namespace ContactsModule.Events {
    public class SelectionIndexChangedEvent : PubSubEvent<int> {
        
    }
}
