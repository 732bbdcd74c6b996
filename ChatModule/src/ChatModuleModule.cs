/*
 * Prism module entry for the chat feature; its constructor receives the region manager and keeps
 * it in a field.
 */
using Prism.Modularity;
using Prism.Regions;

namespace ChatModule
{
    public class ChatModuleModule : IModule
    {
        private readonly IRegionManager _regionManager;

        public ChatModuleModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void Initialize()
        {
        }
    }
}
