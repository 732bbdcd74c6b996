/*
 * Prism module that, on initialization, registers the contacts views with the Unity container for
 * navigation and with named regions for automatic display. Initialize does all of this work, using
 * the region manager and container that the constructor stores.
 */
using Prism.Modularity;
using Prism.Regions;
using Microsoft.Practices.Unity;
using Prism.Unity;

namespace ContactsModule
{
    /// <summary>
    /// Module initialization
    /// </summary>
    [Module(ModuleName = "ContactsModule")]
    public class ContactsModuleModule : IModule
    {
        /*members*/
        private readonly IRegionManager _regionManager;
        private readonly IUnityContainer _container;

        /*initialization*/
        public ContactsModuleModule(IRegionManager regionManager, IUnityContainer container)
        {
            _regionManager = regionManager;
            _container = container;
        }

        /// <summary>
        /// Implements IModule.Initialize. Registers views and instantiates the main ContactsModule views.
        /// </summary>
        public void Initialize()
        {
            _container.RegisterTypeForNavigation<Views.ContactsMain>();

            // Both tab views are added to ContactsTabControlRegion whenever that region is
            // created, without any navigation request.
            _regionManager.RegisterViewWithRegion("ContactsTabControlRegion", typeof(Views.CorporateContacts));
            _regionManager.RegisterViewWithRegion("ContactsTabControlRegion", typeof(Views.PersonalContacts));

            // The tab and detail views are also registered under explicit names, so a navigation
            // request for "ContactDetails" creates a ContactDetails view.
            _container.RegisterTypeForNavigation<Views.PersonalContacts>("PersonalContacts");
            _container.RegisterTypeForNavigation<Views.CorporateContacts>("CorporateContacts");
            _container.RegisterTypeForNavigation<Views.AllContacts>("AllContacts");
            _container.RegisterTypeForNavigation<Views.ContactDetails>("ContactDetails");
            _container.RegisterTypeForNavigation<Views.ContactEdit>("ContactEdit");

            _regionManager.RegisterViewWithRegion("ContentRegion", typeof(Views.ContactsMain));
        }
    }
}
