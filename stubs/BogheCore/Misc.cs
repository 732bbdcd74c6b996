// Stand-in for the SIP client core (BogheCore), written for this project: codec record, phone-system notifications, and namespaces the callers import.
using org.doubango.tinyWRAP;

namespace BogheCore.Helper
{
    public class Codec
    {
        public Codec(string name, string description, tdav_codec_id_t id)
        {
            Name = name;
            Description = description;
            Id = id;
        }

        public string Name { get; }
        public string Description { get; }
        public tdav_codec_id_t Id { get; }
        public bool IsEnabled { get; set; }
        public override string ToString() => Description;
    }
}

namespace BogheCore.Generated.parsedPBx
{
    /// <summary>
    /// Do-not-disturb state reported by the phone system ("true"/"false").
    /// </summary>
    public class DoNotDisturbEvent
    {
        public string doNotDisturbOn { get; set; }
    }

    /// <summary>
    /// Call forwarding state reported by the phone system.
    /// </summary>
    public class ForwardingEvent
    {
        /// <summary>
        /// "forwardImmediate", "forwardBusy" or "forwardNoAns".
        /// </summary>
        public string forwardingType { get; set; }
        /// <summary>
        /// "true" or "false".
        /// </summary>
        public string forwardStatus { get; set; }
        public string forwardTo { get; set; }
        /// <summary>
        /// Rings (no-answer delay) before forwarding.
        /// </summary>
        public string ringCount { get; set; }
    }
}

// Namespaces that callers import though they use no type of them; each needs a type to exist.
namespace BogheCore.Extensions { internal static class ExtensionsNamespace { } }
namespace BogheCore.Generated.callcontrol { internal static class CallControlNamespace { } }
namespace BogheCore.Model.Account { internal static class AccountNamespace { } }
namespace BogheCore.Model.SipProvisioning { internal static class SipProvisioningNamespace { } }
namespace BogheCore.ViewModels.Impl { internal static class ViewModelsNamespace { } }
