// Stand-in for the DirectShow device entry (DsDevice) listed by Camera_NET.CameraChoice.
using System.Runtime.InteropServices.ComTypes;

namespace Camera_NET
{
    public class DsDevice
    {
        public DsDevice(string name, IMoniker mon)
        {
            Name = name;
            Mon = mon;
        }

        public string Name { get; }
        public IMoniker Mon { get; }
    }
}
