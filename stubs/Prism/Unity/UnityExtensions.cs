// Stand-in for Prism written for this project: registering views as navigation targets.
using Microsoft.Practices.Unity;
using Prism.Regions;

namespace Prism.Unity
{
    public static class UnityExtensions
    {
        /// <summary>
        /// Makes RequestNavigate(region, name) build a <typeparamref name="T"/> through the container; the name defaults to typeof(T).Name.
        /// </summary>
        public static IUnityContainer RegisterTypeForNavigation<T>(this IUnityContainer container, string name = null)
        {
            RegionManager.NavigationTargets[name ?? typeof(T).Name] = typeof(T);
            return container;
        }
    }
}
