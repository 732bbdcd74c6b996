// Stand-in for Camera_NET.ResolutionList (the frame sizes a camera offers).
using System.Collections.Generic;

namespace Camera_NET
{
    public class ResolutionList : List<Resolution>
    {
    }
}
