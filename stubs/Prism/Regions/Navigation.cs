// Stand-in for Prism written for this project: navigation parameters, context, service and journal.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace Prism.Regions
{
    /// <summary>
    /// Named values handed to the navigated views; the indexer gives null for a missing name.
    /// </summary>
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NavigationContext
    {
        public NavigationContext(NavigationParameters parameters)
        {
            Parameters = parameters ?? new NavigationParameters();
        }

        public NavigationParameters Parameters { get; }
    }

    internal sealed class RegionNavigationService : IRegionNavigationService
    {
        private readonly RegionNavigationJournal _journal;

        public RegionNavigationService(IRegion region)
        {
            Region = region;
            _journal = new RegionNavigationJournal(this);
        }

        private IRegion Region { get; }

        public IRegionNavigationJournal Journal => _journal;

        public void RequestNavigate(string target, NavigationParameters navigationParameters)
            => Navigate(target, navigationParameters, true);

        /// <summary>
        /// Finds the target view (one registered for navigation under that name, or a view of that type name
        /// already in the region) or builds the registered one, tells the active views they are left and the target it
        /// is shown, activates it and (when <paramref name="record"/>) records it in the journal.
        /// Failures are written to Trace and give false, as Prism reports them only to a callback.
        /// </summary>
        internal bool Navigate(string target, NavigationParameters parameters, bool record)
        {
            try
            {
                RegionManager.NavigationTargets.TryGetValue(target ?? string.Empty, out var type);
                var context = new NavigationContext(parameters);
                // Without a registered type, a view matches only by its type's short name; Prism
                // also accepts the full type name.
                var view = Region.Views.FirstOrDefault(v => (type != null ? v.GetType() == type : v.GetType().Name == target) && IsTarget(v, context));
                if (view == null && type == null)
                {
                    Trace.WriteLine($"Prism stand-in: no view '{target}' to navigate region '{Region.Name}' to.");
                    return false;
                }
                // Active views are told OnNavigatedFrom at once; Prism first asks views and view
                // models that implement IConfirmNavigationRequest, and they can cancel, which
                // never happens in this stub.
                foreach (var active in ((Region)Region).ActiveViews)
                {
                    Notify(active, aware => aware.OnNavigatedFrom(context));
                }
                if (view == null)
                {
                    view = RegionManager.ViewFactory(type);
                    Region.Add(view);
                }
                Region.Activate(view);
                if (record)
                {
                    _journal.Record(target, parameters);
                }
                Notify(view, aware => aware.OnNavigatedTo(context));
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Prism stand-in: navigating region '{Region.Name}' to '{target}' failed: {ex}");
                return false;
            }
        }

        private static bool IsTarget(object view, NavigationContext context)
        {
            if (view is INavigationAware aware && !aware.IsNavigationTarget(context))
            {
                return false;
            }
            return !((view as FrameworkElement)?.DataContext is INavigationAware model) || model.IsNavigationTarget(context);
        }

        private static void Notify(object view, Action<INavigationAware> action)
        {
            var aware = view as INavigationAware;
            if (aware != null)
            {
                action(aware);
            }
            if ((view as FrameworkElement)?.DataContext is INavigationAware model && !ReferenceEquals(model, aware))
            {
                action(model);
            }
        }
    }

    /// <summary>
    /// Keeps only a back stack: Prism's journal also keeps a forward stack, cleared on each new
    /// record, with CanGoForward and GoForward.
    /// </summary>
    internal sealed class RegionNavigationJournal : IRegionNavigationJournal
    {
        private readonly RegionNavigationService _service;
        private readonly Stack<KeyValuePair<string, NavigationParameters>> _back = new Stack<KeyValuePair<string, NavigationParameters>>();
        private KeyValuePair<string, NavigationParameters>? _current;

        public RegionNavigationJournal(RegionNavigationService service)
        {
            _service = service;
        }

        public bool CanGoBack => _back.Count > 0;

        public void GoBack()
        {
            if (!CanGoBack)
            {
                return;
            }
            var entry = _back.Peek();
            if (!_service.Navigate(entry.Key, entry.Value, false))
            {
                return;
            }
            _back.Pop();
            _current = entry;
        }

        internal void Record(string target, NavigationParameters parameters)
        {
            if (_current.HasValue)
            {
                _back.Push(_current.Value);
            }
            _current = new KeyValuePair<string, NavigationParameters>(target, parameters);
        }
    }
}
