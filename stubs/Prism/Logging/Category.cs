// Stand-in for Prism written for this project: the Prism.Logging namespace exists so its using compiles.
namespace Prism.Logging
{
    internal static class Category
    {
    }
}
