// Stand-in for Camera_NET.CameraChoice (enumerates video input devices; none exist here).
using System.Collections.Generic;

namespace Camera_NET
{
    /// <summary>This stand-in has no device access, so the list stays empty.</summary>
    public class CameraChoice
    {
        public List<DsDevice> Devices { get; } = new List<DsDevice>();

        public void UpdateDeviceList()
        {
            Devices.Clear();
        }
    }
}
