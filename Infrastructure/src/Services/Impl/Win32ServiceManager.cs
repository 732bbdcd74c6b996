using System;
using System.Collections.Generic;
using BogheCore.Services;
using BogheCore.Services.Impl;
using static BogheCore.Model.Configuration;

namespace Infrastructure.Services.Impl
{
    /// <summary>
    /// The client's service manager: the SIP core's services plus the presence storage. There is one, made on
    /// first use (before Start, so its data folder can be read early); it is also ServiceManager.SharedManager.
    /// </summary>
    public class Win32ServiceManager : ServiceManager
    {
        private static readonly object Lock = new object();
        private static Win32ServiceManager _shared;
        private List<ISipService> _sipServices = new List<ISipService>();

        public static new Win32ServiceManager SharedManager
        {
            get
            {
                lock (Lock)
                {
                    // The base constructor also makes it ServiceManager.SharedManager.
                    return _shared ?? (_shared = new Win32ServiceManager());
                }
            }
        }

        protected Win32ServiceManager()
        {
            // The ringtone (the speaker test's and a ringing call's) is the one saved on the settings page, read at each ring.
            ((SoundService)SoundService).RingToneSource = () =>
                Properties.Resources.GetSound("ringtone_", ConfigurationService.Get(ConfFolder.C2DSounds, ConfEntry.Ringtone, DEFAULT_RINGTONE), DEFAULT_RINGTONE);
        }

        public IPresenceStorageService PresenceStorageService { get; } = new PresenceStorageService();

        /// <summary>
        /// Raised when the SIP services are replaced (after a login or an account choice).
        /// </summary>
        public event EventHandler SipServicesChanged;

        public override List<ISipService> SipServiceCollection
        {
            get { return _sipServices; }
            set
            {
                _sipServices = value ?? new List<ISipService>();
                SipServicesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override bool Stop()
        {
            PresenceStorageService.Clear();
            return base.Stop();
        }
    }
}
