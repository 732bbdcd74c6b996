/*
 * Configures the Prism Unity bootstrapper that App.Application_Startup runs. It registers helper
 * and event types in the container and adds six feature modules to the catalog. It also creates
 * and shows the main window as the shell. The base Run calls these overrides itself.
 */
using static BogheCore.Model.Configuration;
using ChatModule;
using ContactsModule;
using HeaderModule;
using Infrastructure.Global;
using Infrastructure.Popups;
using Infrastructure.Services;
using LoginModule;
using LoginModule.Model;
using MainModule;
using Microsoft.Practices.Unity;
using Prism.Events;
using Prism.Logging;
using Prism.Modularity;
using Prism.Unity;
using W10_v2.Views;
using System.Windows;
using CallModule;

namespace W10_v2
{
    internal class Bootstrapper : UnityBootstrapper
    {
        protected override DependencyObject CreateShell()
        {
            // Resolving through the container injects the dependencies of MainWindow; as the first
            // window created, it becomes Application.Current.MainWindow, which InitializeShell
            // shows.
            return Container.Resolve<MainWindow>();
        }

        protected override void InitializeShell()
        {
            Application.Current.MainWindow.Show();
        }

        protected override void ConfigureModuleCatalog()
        {

            base.ConfigureModuleCatalog();
            // The cast assumes the base catalog is a ModuleCatalog.
            var moduleCatalog = (ModuleCatalog)ModuleCatalog;

            moduleCatalog.AddModule(typeof(ContactsModuleModule));
            moduleCatalog.AddModule(typeof(CallModuleModule));
            moduleCatalog.AddModule(typeof(LoginModuleModule));
            moduleCatalog.AddModule(typeof(MainModuleModule));
            moduleCatalog.AddModule(typeof(HeaderModuleModule));
            moduleCatalog.AddModule(typeof(ChatModuleModule));
        }

        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();

            // Registered without a lifetime manager, so each resolve returns a new instance.
            Container.RegisterType<Parse>();
            Container.RegisterType<RegistrationHelper>();
            Container.RegisterType<CodecHelper>();

            // ContainerControlledLifetimeManager keeps one shared instance per container, so
            // Global resolved in App is the same instance that other resolves of Global receive.
            Container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            Container.RegisterType<SipEventParser>(new ContainerControlledLifetimeManager());
            Container.RegisterType<SipEvents>(new ContainerControlledLifetimeManager());
            Container.RegisterType<Global>(new ContainerControlledLifetimeManager());
            Container.RegisterType<MessagesHelper>(new ContainerControlledLifetimeManager());
        }
    }
}
