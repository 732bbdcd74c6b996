/*
 * Prism module whose Initialize registers HeaderView with the region named HeaderRegion, using the
 * region manager given to its constructor, so the view appears there.
 */
using Prism.Modularity;
using Prism.Regions;
using HeaderModule.Views;

namespace HeaderModule
{
    public class HeaderModuleModule : IModule
    {
        private readonly IRegionManager _regionManager;
        
        public HeaderModuleModule(IRegionManager regionManager)
		{
            _regionManager = regionManager;
        }

        public void Initialize()
        {
            _regionManager.RegisterViewWithRegion("HeaderRegion", typeof(HeaderView));
		}
    }
}
