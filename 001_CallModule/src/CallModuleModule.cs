using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BogheCore.Services;
using CallModule.Events;
using Infrastructure.Services.Impl;
using Prism;
using Prism.Events;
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
        private readonly IEventAggregator _eventAggregator;
        private readonly HashSet<ISipService> _hookedSipServices = new HashSet<ISipService>();

        /// <summary>
        /// Default constructor: inject the dependencies
        /// </summary>
        /// <param name="regionManager">injected region manager</param>
        /// <param name="eventAggregator">injected event aggregator</param>
        public CallModuleModule(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
        }
        /// <summary>
        /// Initializes the Call module
        /// </summary>
        public void Initialize()
        {
            //register the CallMain as default view for contentRegion
            this._regionManager.RegisterViewWithRegion("ContentRegion", typeof(CallMain));
            // Every call change (placed, answered, held, ended) refreshes the ongoing-calls list.
            Win32ServiceManager.SharedManager.SipServicesChanged += (sender, e) => HookSipServices();
            HookSipServices();
        }

        private void HookSipServices()
        {
            foreach (ISipService service in Win32ServiceManager.SharedManager.SipServiceCollection.ToList())
            {
                if (service != null && _hookedSipServices.Add(service))
                {
                    service.onInviteEvent += (sender, e) => _eventAggregator.GetEvent<UpdateOngoingCalls>().Publish();
                }
            }
        }
    }
}
