// Stand-in for Camera_NET.Camera (device queries; the stand-in camera offers one HD frame size).
using System.Runtime.InteropServices.ComTypes;

namespace Camera_NET
{
    public class Camera
    {
        /// <summary>The frame sizes of the device.</summary>
        public static ResolutionList GetResolutionList(IMoniker moniker)
        {
            return new ResolutionList { new Resolution(1280, 720) };
        }
    }
}
