using BogheCore;
using BogheCore.Generated.parsedPBx;
using BogheCore.Model;
using Infrastructure.Events.Model;
using Prism.Events;

namespace Infrastructure.Events
{
    // The application's Prism events. Payload meanings are given where the number or text encodes something.

    /// <summary>
    /// 1 opens the call details pane, 2 closes it.
    /// </summary>
    public class CallDetailsOpenCloseEvent : PubSubEvent<int> { }

    /// <summary>
    /// Busy forwarding state of the current account (published by Support.Account).
    /// </summary>
    public class CallForwardingBusyEvent : PubSubEvent<ForwardingStatus> { }

    /// <summary>
    /// No-reply forwarding state of the current account (published by Support.Account).
    /// </summary>
    public class CallForwardingNoReplyEvent : PubSubEvent<ForwardingStatus> { }

    /// <summary>
    /// Unconditional forwarding state of the current account (published by Support.Account).
    /// </summary>
    public class CallForwardingUnconditionalEvent : PubSubEvent<ForwardingStatus> { }

    /// <summary>
    /// A forwarding NOTIFY from the phone system, as parsed (published by Global.SipEvents).
    /// </summary>
    public class CallForwardingServiceEvent : PubSubEvent<ForwardingEvent> { }

    /// <summary>
    /// True when the application window is activated, false when deactivated.
    /// </summary>
    public class ChangeApplicationStatusEvent : PubSubEvent<bool> { }

    public class ChangeContactIsFavouriteEvent : PubSubEvent<Contact> { }

    /// <summary>
    /// 1 opens the chat details pane, 2 closes it.
    /// </summary>
    public class ChatDetailsOpenCloseEvent : PubSubEvent<int> { }

    public class CloseSplashScreenEvent : PubSubEvent { }

    /// <summary>
    /// 1 opens the contact details pane, 2 closes it.
    /// </summary>
    public class ContactsDetailsOpenCloseEvent : PubSubEvent<int> { }

    /// <summary>
    /// The display language changed; localized lists are rebuilt.
    /// </summary>
    public class CultureChangeEvent : PubSubEvent { }

    /// <summary>
    /// A do-not-disturb NOTIFY from the phone system, as parsed (published by Global.SipEvents).
    /// </summary>
    public class DoNotDisturbServiceEvent : PubSubEvent<DoNotDisturbEvent> { }

    /// <summary>
    /// Hides the login progress; a non-empty text is shown as the login error.
    /// </summary>
    public class HideLoadingEvent : PubSubEvent<string> { }

    /// <summary>
    /// An error text for the login screen ("" clears it).
    /// </summary>
    public class LoginErrorMessageEvent : PubSubEvent<string> { }

    /// <summary>
    /// True shows the login progress, false hides it.
    /// </summary>
    public class LoginProgressVisibilityEvent : PubSubEvent<bool> { }

    /// <summary>
    /// 1 opens the master (menu) column, 2 collapses it to 62 px.
    /// </summary>
    public class MasterOpenCloseEvent : PubSubEvent<int> { }

    public class OpenMessagesEvent : PubSubEvent<MessagesData> { }

    /// <summary>
    /// The participants of the open chat changed (name kept as the code spells it).
    /// </summary>
    public class ParticipantChangedEvent : PubSubEvent { }

    public class RefreshCallWindow : PubSubEvent { }

    /// <summary>
    /// The presence of this SIP URI changed; views showing it refresh.
    /// </summary>
    public class RefreshContactsViewEvent : PubSubEvent<string> { }

    /// <summary>
    /// A message event was added to the conversation that is on screen.
    /// </summary>
    public class RefreshMessage : PubSubEvent<HistoryEvent> { }

    /// <summary>
    /// The own presence (or the account's DND/registration state) changed; the header redraws it.
    /// </summary>
    public class RefreshPresenceEvent : PubSubEvent { }

    /// <summary>
    /// A new login replaced the SIP services and accounts.
    /// </summary>
    public class ReLoginEvent : PubSubEvent { }

    /// <summary>
    /// The menu entry shown: 1 keypad, 2 contacts, 3 calls, 4 chats, 5 settings.
    /// </summary>
    public class SelectedMenu : PubSubEvent<int> { }

    /// <summary>
    /// 1 opens the settings details pane, 2 closes it.
    /// </summary>
    public class SettingsDetailsOpenCloseEvent : PubSubEvent<int> { }

    /// <summary>
    /// The SIP accounts were set up (true).
    /// </summary>
    public class SipAccountsEvent : PubSubEvent<bool> { }

    public class UpdateTrayIconPresenceEvent : PubSubEvent<PresenceStatus> { }
}
