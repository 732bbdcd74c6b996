using System.Collections.Generic;
using BogheCore;

namespace Infrastructure.Events.Model
{
    /// <summary>
    /// Which message thread to open: its id, name, remote party URIs and message kind.
    /// </summary>
    public class MessagesData
    {
        public MessagesData(int threadId, string threadName, List<string> remotePartyUris, MediaType type)
        {
            ThreadId = threadId;
            ThreadName = threadName;
            RemotePartyUris = remotePartyUris ?? new List<string>();
            Type = type;
        }

        public int ThreadId { get; }
        public string ThreadName { get; }
        /// <summary>
        /// The receiver may rewrite entries in place.
        /// </summary>
        public List<string> RemotePartyUris { get; }
        public MediaType Type { get; }
    }

    /// <summary>
    /// A forwarding state for the header: on/off and the tooltip text after the forwarding name (e.g. " 1234").
    /// </summary>
    public class ForwardingStatus
    {
        public ForwardingStatus(bool status, string toolTip)
        {
            Status = status;
            ToolTip = toolTip ?? string.Empty;
        }

        public bool Status { get; }
        public string ToolTip { get; }
    }
}
