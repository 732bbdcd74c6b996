using System;
using System.Linq;
using System.Xml.Linq;
using BogheCore.Generated.parsedPBx;

namespace Infrastructure.Global
{
    /// <summary>
    /// Reads the phone system's service notifications (NOTIFY bodies, XML) into the SIP core's parsed forms:
    /// a forwarding state (elements forwardingType, forwardStatus, forwardTo, ringCount) or a do-not-disturb
    /// state (doNotDisturbOn). Element names are matched anywhere in the document, in any namespace.
    /// </summary>
    public class SipEventParser
    {
        /// <summary>The forwarding state in the body; null when it is not one.</summary>
        public ForwardingEvent ParseForwarding(string xml)
        {
            XDocument doc = Load(xml);
            string type = Value(doc, "forwardingType");
            if (type == null) return null;
            return new ForwardingEvent
            {
                forwardingType = type,
                forwardStatus = Value(doc, "forwardStatus") ?? string.Empty,
                forwardTo = Value(doc, "forwardTo") ?? string.Empty,
                ringCount = Value(doc, "ringCount") ?? string.Empty
            };
        }

        /// <summary>The do-not-disturb state in the body; null when it is not one.</summary>
        public DoNotDisturbEvent ParseDoNotDisturb(string xml)
        {
            string on = Value(Load(xml), "doNotDisturbOn");
            return on == null ? null : new DoNotDisturbEvent { doNotDisturbOn = on };
        }

        private static XDocument Load(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml)) return null;
            try { return XDocument.Parse(xml); }
            catch (Exception) { return null; }
        }

        private static string Value(XDocument doc, string localName)
            => doc?.Descendants().FirstOrDefault(e => e.Name.LocalName.Equals(localName, StringComparison.OrdinalIgnoreCase))?.Value.Trim();
    }
}
