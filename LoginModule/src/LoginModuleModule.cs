/*
 * Prism module that, on initialization, registers the login screen view with the "MainRegion"
 * region through the injected region manager.
 */
using Prism.Modularity;
using Prism.Regions;

namespace LoginModule
{
    public class LoginModuleModule : IModule
    {
        private readonly IRegionManager _regionManager;

        public LoginModuleModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void Initialize()
        {
            _regionManager.RegisterViewWithRegion("MainRegion", typeof(Views.LoginScreen));
        }
    }
}
