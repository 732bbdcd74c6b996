// Stand-in for Prism written for this project: the Unity bootstrapper that starts the application.
using System.Windows;
using Microsoft.Practices.Unity;
using Prism.Events;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;

namespace Prism.Unity
{
    public abstract class UnityBootstrapper
    {
        public IUnityContainer Container { get; protected set; }

        public IModuleCatalog ModuleCatalog { get; protected set; }

        /// <summary>
        /// Creates the catalog, then ConfigureModuleCatalog; the container with IUnityContainer,
        /// IEventAggregator (EventAggregator singleton), IModuleCatalog, IRegionManager and
        /// RegionManager (the shared instance that XAML regions use), then ConfigureContainer;
        /// makes the container build view models (ViewModelLocator) and region views; then
        /// CreateShell, InitializeShell, and each module's Initialize, resolved through the
        /// container, in catalog order.
        /// </summary>
        public void Run()
        {
            ModuleCatalog = CreateModuleCatalog();
            ConfigureModuleCatalog();

            Container = new UnityContainer(); // registers itself as IUnityContainer
            var regionManager = RegionManager.Default;
            Container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            Container.RegisterInstance(ModuleCatalog);
            Container.RegisterInstance<IRegionManager>(regionManager);
            Container.RegisterInstance(regionManager);
            ConfigureContainer();

            var container = Container;
            ViewModelLocator.SetDefaultViewModelFactory(type => container.Resolve(type));
            RegionManager.ViewFactory = type => container.Resolve(type);

            // Regions in the shell register with RegionManager.Default as the shell is built,
            // so the shell already uses the registered region manager.
            var shell = CreateShell();
            if (shell != null)
            {
                InitializeShell();
            }

            foreach (var moduleType in ModuleCatalog.Modules)
            {
                ((IModule)Container.Resolve(moduleType)).Initialize();
            }
        }

        protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();

        protected virtual void ConfigureModuleCatalog() { }

        protected virtual void ConfigureContainer() { }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell() { }
    }
}
