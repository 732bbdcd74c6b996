using System.Windows;
using System.Windows.Controls;
using Prism;
using Prism.Regions;
using Prism.Modularity;
using CallModule.Views;

namespace CallModule
{
    /// <summary>
    /// Prism loads this module under this name, and Initialize registers CallMain so the view is
    /// created when ContentRegion is shown.
    /// </summary>
    [Module(ModuleName = "CallModule")]
    public class CallModuleModule : IModule
    {
        private readonly IRegionManager _regionManager;

        /// <summary>
        /// Default constructor: inject the dependencies
        /// </summary>
        /// <param name="regionManager">injected region manager</param>
        public CallModuleModule(IRegionManager regionManager)
        {
            this._regionManager = regionManager;
        }
        /// <summary>
        /// Initializes the Call module
        /// </summary>
        public void Initialize()
        {
            //register the CallMain as default view for contentRegion
            this._regionManager.RegisterViewWithRegion("ContentRegion", typeof(CallMain));
        }
    }
}
