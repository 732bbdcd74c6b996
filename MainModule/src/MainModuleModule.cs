using CallModule.Views;
using ChatModule.Views;
using Infrastructure.Events;
using LoginModule.ViewModels;
using Microsoft.Practices.Unity;
using Prism.Events;
using Prism.Modularity;
using Prism.Regions;
using Prism.Unity;
using SettingModule.Views;
using BogheCore;

namespace MainModule
{
    /// <summary>
    /// The shell's module: registers the navigation targets no other module registers, switches
    /// MainRegion from the login screen to the main view once the account is registered and back
    /// on logout.
    /// </summary>
    public class MainModuleModule : IModule
    {
        private readonly IRegionManager _regionManager;
        private readonly IUnityContainer _container;
        private readonly IEventAggregator _eventAggregator;

        public MainModuleModule(IRegionManager regionManager, IUnityContainer container, IEventAggregator eventAggregator)
        {
            _regionManager = regionManager;
            _container = container;
            _eventAggregator = eventAggregator;
        }

        public void Initialize()
        {
            _container.RegisterTypeForNavigation<Views.MainView>("MainView");
            _container.RegisterTypeForNavigation<ChatMain>("ChatMain");
            _container.RegisterTypeForNavigation<Chat>("Chat");
            _container.RegisterTypeForNavigation<CallWindow>("CallWindow");
            _container.RegisterTypeForNavigation<Keypad>("Keypad");
            _container.RegisterTypeForNavigation<CallContactDetails>("CallContactDetails");
            _container.RegisterTypeForNavigation<SettingsMain>("SettingsMain");
            _container.RegisterTypeForNavigation<Settings>("Settings");
            _container.RegisterTypeForNavigation<ServicesOptions>("ServicesOptions");
            _container.RegisterTypeForNavigation<Help>("Help");
            _container.RegisterTypeForNavigation<History>("History");

            // A successful registration is reported as HideLoadingEvent with no error text.
            _eventAggregator.GetEvent<HideLoadingEvent>().Subscribe(ShowMainView, ThreadOption.UIThread, true, string.IsNullOrEmpty);
            // Logout (and the login screen itself) publish the logged-out tray presence.
            _eventAggregator.GetEvent<UpdateTrayIconPresenceEvent>().Subscribe(ShowLoginScreen, ThreadOption.UIThread, true, status => status == PresenceStatus.LoggedOut);
        }

        private void ShowMainView(string error)
        {
            LoginScreenViewModel.LoginDone = true;
            _regionManager.RequestNavigate("MainRegion", "MainView");
        }

        private void ShowLoginScreen(PresenceStatus status)
        {
            _regionManager.RequestNavigate("MainRegion", "LoginScreen");
        }
    }
}
