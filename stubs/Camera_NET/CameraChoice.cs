// Stand-in for Camera_NET.CameraChoice (enumerates video input devices; a device can't be had here, so it lists one stand-in camera).
using System.Collections.Generic;

namespace Camera_NET
{
    public class CameraChoice
    {
        public List<DsDevice> Devices { get; } = new List<DsDevice>();

        public void UpdateDeviceList()
        {
            Devices.Clear();
            Devices.Add(new DsDevice("Stand-in camera", new StandInMoniker()));
        }
    }
}
