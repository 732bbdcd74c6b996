// Stand-in for Camera_NET.CameraControl (WinForms control showing a camera's video; here it only records the chosen camera).
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace Camera_NET
{
    /// <summary>Keeps the camera and frame size it is given; it shows no video.</summary>
    public class CameraControl : Control
    {
        private IMoniker moniker;
        private Resolution resolution;

        public void SetCamera(IMoniker moniker, Resolution resolution)
        {
            if (moniker == null) throw new ArgumentNullException(nameof(moniker));
            this.moniker = moniker;
            this.resolution = resolution;
        }

        public void CloseCamera()
        {
            moniker = null;
            resolution = null;
        }
    }
}
