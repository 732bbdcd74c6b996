// Stand-in for Prism written for this project: the region contracts the code calls.
using System;
using System.Collections.Generic;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        /// <summary>
        /// Creates a view of the type in the named region, now if the region exists and whenever a region of that name appears.
        /// </summary>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

        void RequestNavigate(string regionName, string source);

        /// <summary>
        /// Navigates the region to the view registered under <paramref name="source"/>; waits for the region if it does not exist yet.
        /// </summary>
        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        /// <summary>
        /// The region of that name; KeyNotFoundException when there is none, ArgumentException for an empty name.
        /// </summary>
        IRegion this[string regionName] { get; }
    }

    public interface IRegion
    {
        string Name { get; }

        /// <summary>
        /// The views in the region, in the order they were added.
        /// </summary>
        IViewsCollection Views { get; }

        IRegionNavigationService NavigationService { get; }

        void Add(object view);

        void Remove(object view);

        /// <summary>
        /// Shows the view (a content control shows one view, a selector selects it, other items controls show all).
        /// </summary>
        void Activate(object view);
    }

    public interface IViewsCollection : IEnumerable<object>
    {
    }

    public interface IRegionNavigationService
    {
        IRegionNavigationJournal Journal { get; }

        void RequestNavigate(string target, NavigationParameters navigationParameters);
    }

    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }

        void GoBack();
    }

    /// <summary>
    /// Views and view models (the view's DataContext) implementing this take part in navigation.
    /// </summary>
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        /// <summary>
        /// Whether this existing view is to be shown again for the navigation rather than a new one.
        /// </summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }
}
