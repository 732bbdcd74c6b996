namespace Infrastructure.Global
{
    /// <summary>
    /// The reader of the phone system's service notifications, registered by the bootstrapper. The SIP core
    /// hands those notifications on already parsed (ForwardingEvent, DoNotDisturbEvent), so it has nothing to read.
    /// </summary>
    public class SipEventParser
    {
    }
}
