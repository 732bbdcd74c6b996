// Stand-in for Unity 4's API (Microsoft.Practices.ObjectBuilder2) written for this project: the namespace exists so its using compiles.
namespace Microsoft.Practices.ObjectBuilder2
{
    internal static class Marker
    {
    }
}
