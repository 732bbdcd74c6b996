// Stand-in for the SIP client core (BogheCore), written for this project: a plain account record.
using System.Collections.Generic;
using BogheCore.Model;

namespace BogheCore.Services.Impl
{
    /// <summary>Plain account record: every capability and service state as a settable property.</summary>
    public class AccountService : IAccount
    {
        public virtual bool PresenceEnabled { get; set; }
        public virtual bool VideoEnabled { get; set; }
        public virtual bool SmsEnabled { get; set; }
        public virtual bool ImEnabled { get; set; }
        public virtual bool PbxEnabled { get; set; }
        public virtual bool FileTransferEnabled { get; set; }
        public virtual bool ScreenShareEnabled { get; set; }
        public virtual int FileTransferMaxSize { get; set; }
        public virtual bool IsPbxUnconditionalEnabled { get; set; }
        public virtual bool IsPbxBusyEnabled { get; set; }
        public virtual bool IsPbxNoReplyEnabled { get; set; }
        public virtual bool IsRccEnabled { get; set; }
        public virtual bool IsDoNotDisturbEnabled { get; set; }
        public virtual List<Terminal> RccTerminals { get; set; } = new List<Terminal>();
        public virtual UICC_Code UiccIdentifier { get; set; } = new UICC_Code(string.Empty, string.Empty);
    }
}
