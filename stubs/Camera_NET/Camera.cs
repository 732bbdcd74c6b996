// Stand-in for Camera_NET.Camera (device queries; the stand-in camera offers one HD frame size).
using System.Runtime.InteropServices.ComTypes;

namespace Camera_NET
{
    public class Camera
    {
        public static ResolutionList GetResolutionList(IMoniker moniker)
        {
            return new ResolutionList { new Resolution(1280, 720) };
        }
    }
}
