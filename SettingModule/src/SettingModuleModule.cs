/*
 * Prism module entry point for the settings module: the constructor stores the injected region
 * manager, and Initialize registers no views or services.
 */
using BogheCore;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Services.Impl;
using Infrastructure.Services.Impl;
using log4net;
using Prism.Modularity;
using Prism.Regions;

namespace SettingModule
{
    public class SettingModuleModule : IModule
    {
        private readonly IRegionManager _regionManager;

        public SettingModuleModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void Initialize()
        {
        }
    }
}
