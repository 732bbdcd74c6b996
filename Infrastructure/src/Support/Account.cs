using System.Collections.Generic;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Services.Impl;
using Infrastructure.Events;
using Infrastructure.Events.Model;
using Infrastructure.Services.Impl;
using Prism.Events;
using static BogheCore.Model.Configuration;

namespace Infrastructure.Support
{
    /// <summary>
    /// One provisioned SIP account: the features provisioning grants (set by LoginModule's Parse) and the
    /// service states the phone system reports (forwarding, do not disturb). A change of a forwarding or DND
    /// state is published for the header when this is the current account.
    /// </summary>
    public class Account : IAccount
    {
        private readonly IEventAggregator _eventAggregator;
        private bool _pbxUnconditional, _pbxBusy, _pbxNoReply, _doNotDisturb;

        public Account(int index, IEventAggregator eventAggregator)
        {
            Index = index;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Position in the provisioning.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// Position in the manager's account list (the current account number refers to it); Index when not listed.
        /// </summary>
        public int Position
        {
            get
            {
                int position = Win32ServiceManager.SharedManager.AccountServiceCollection?.IndexOf(this) ?? -1;
                return position >= 0 ? position : Index;
            }
        }

        /// <summary>
        /// The configuration section of this account's settings, as the header and services page name it: "ACCOUNT" + (Position + 1).
        /// </summary>
        public string Section => "ACCOUNT" + (Position + 1);

        // Granted by provisioning
        public bool PresenceEnabled { get; set; }
        public bool VideoEnabled { get; set; }
        public bool SmsEnabled { get; set; }
        public bool ImEnabled { get; set; }
        public bool PbxEnabled { get; set; }
        public bool FileTransferEnabled { get; set; }
        public bool ScreenShareEnabled { get; set; }
        /// <summary>
        /// Largest file to send, in MB.
        /// </summary>
        public int FileTransferMaxSize { get; set; }
        public List<Terminal> RccTerminals { get; set; } = new List<Terminal>();
        public UICC_Code UiccIdentifier { get; set; } = new UICC_Code(string.Empty, string.Empty);

        // Reported by the phone system
        public bool IsRccEnabled { get; set; }

        public bool IsPbxUnconditionalEnabled
        {
            get { return _pbxUnconditional; }
            set
            {
                if (Change(ref _pbxUnconditional, value))
                {
                    PublishForwarding(ForwardingKind.Unconditional);
                }
            }
        }

        public bool IsPbxBusyEnabled
        {
            get { return _pbxBusy; }
            set
            {
                if (Change(ref _pbxBusy, value))
                {
                    PublishForwarding(ForwardingKind.Busy);
                }
            }
        }

        public bool IsPbxNoReplyEnabled
        {
            get { return _pbxNoReply; }
            set
            {
                if (Change(ref _pbxNoReply, value))
                {
                    PublishForwarding(ForwardingKind.NoReply);
                }
            }
        }

        public bool IsDoNotDisturbEnabled
        {
            get { return _doNotDisturb; }
            set
            {
                if (Change(ref _doNotDisturb, value) && IsCurrent)
                {
                    _eventAggregator?.GetEvent<RefreshPresenceEvent>().Publish();
                }
            }
        }

        private bool IsCurrent => Global.Global.SipAccountNumber == Position;

        /// <summary>
        /// Republishes this account's forwarding states with the targets now stored (after the services page saves, or a language change).
        /// </summary>
        public void UpdateThisAccount()
        {
            PublishForwarding(ForwardingKind.Unconditional);
            PublishForwarding(ForwardingKind.Busy);
            PublishForwarding(ForwardingKind.NoReply);
        }

        public enum ForwardingKind { Unconditional, Busy, NoReply }

        /// <summary>
        /// The forwarding target stored for this account: the number of the services page (the header toggles with it).
        /// </summary>
        public string ForwardingTarget(ForwardingKind kind)
        {
            IConfigurationService config = ((ServiceManager)Win32ServiceManager.SharedManager).ConfigurationService;
            if (config == null)
            {
                return string.Empty;
            }
            switch (kind)
            {
                case ForwardingKind.Busy:
                    return config.Get(Section, ConfEntry.ForwardBusyNumber, string.Empty);
                case ForwardingKind.NoReply:
                    return config.Get(Section, ConfEntry.ForwardNoReplyNumber, string.Empty);
                default:
                    return config.Get(Section, ConfEntry.ForwardUnconditionalNumber, string.Empty);
            }
        }

        private void PublishForwarding(ForwardingKind kind)
        {
            if (_eventAggregator == null || !IsCurrent)
            {
                return;
            }
            bool on = kind == ForwardingKind.Busy ? _pbxBusy : kind == ForwardingKind.NoReply ? _pbxNoReply : _pbxUnconditional;
            string target = ForwardingTarget(kind);
            var status = new ForwardingStatus(on, string.IsNullOrEmpty(target) ? string.Empty : " " + target);
            switch (kind)
            {
                case ForwardingKind.Busy: _eventAggregator.GetEvent<CallForwardingBusyEvent>().Publish(status); break;
                case ForwardingKind.NoReply: _eventAggregator.GetEvent<CallForwardingNoReplyEvent>().Publish(status); break;
                default: _eventAggregator.GetEvent<CallForwardingUnconditionalEvent>().Publish(status); break;
            }
        }

        private static bool Change(ref bool field, bool value)
        {
            if (field == value)
            {
                return false;
            }
            field = value;
            return true;
        }
    }
}
