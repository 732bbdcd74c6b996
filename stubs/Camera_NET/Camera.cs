// Stand-in for Camera_NET.Camera (device queries; no device here, so nothing to report).
using System.Runtime.InteropServices.ComTypes;

namespace Camera_NET
{
    public class Camera
    {
        /// <summary>The frame sizes of the device; always empty in this stand-in.</summary>
        public static ResolutionList GetResolutionList(IMoniker moniker)
        {
            return new ResolutionList();
        }
    }
}
