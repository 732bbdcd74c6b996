// Stand-in for Camera_NET.CameraControl (WinForms control showing a camera's video; here it only checks the chosen camera).
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace Camera_NET
{
    /// <summary>
    /// Takes the camera and frame size it is given; it shows no video.
    /// </summary>
    public class CameraControl : Control
    {
        public void SetCamera(IMoniker moniker, Resolution resolution)
        {
            if (moniker == null)
            {
                throw new ArgumentNullException(nameof(moniker));
            }
        }

        public void CloseCamera()
        {
        }
    }
}
