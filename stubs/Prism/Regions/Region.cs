// Stand-in for Prism written for this project: a region hosted by a content control or an items control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Prism.Regions
{
    /// <summary>
    /// A ContentControl host shows the one active view as its Content; an ItemsControl host lists
    /// all views (its ItemsSource) and, when it is a Selector (TabControl), the selected view is
    /// the one active view, following the user's selection. The first view added is activated.
    /// Views and DataContexts implementing IActiveAware get IsActive set as they are (de)activated.
    /// </summary>
    internal sealed class Region : IRegion
    {
        private readonly ObservableCollection<object> _views = new ObservableCollection<object>();
        private readonly List<object> _active = new List<object>();
        private readonly Control _host;
        private bool _showing;

        public Region(string name, Control host)
        {
            Name = name;
            _host = host;
            Views = new ViewsCollection(_views);
            NavigationService = new RegionNavigationService(this);
            if (host is ItemsControl items)
            {
                items.ItemsSource = _views;
            }
            if (host is Selector selector)
            {
                selector.SelectionChanged += OnSelectionChanged;
            }
        }

        public string Name { get; }

        public IViewsCollection Views { get; }

        public IRegionNavigationService NavigationService { get; }

        internal IReadOnlyList<object> ActiveViews => _active.ToList();

        /// <summary>
        /// A plain items control shows every view: all of them are active.
        /// </summary>
        private bool AllActive => _host is ItemsControl && !(_host is Selector);

        public void Add(object view)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }
            if (_views.Contains(view))
            {
                return;
            }
            _views.Add(view);
            if (AllActive || _active.Count == 0)
            {
                Activate(view);
            }
        }

        public void Remove(object view)
        {
            if (!_views.Contains(view))
            {
                throw new ArgumentException("The view is not in region " + Name + ".", nameof(view));
            }
            SetActive(view, false);
            _views.Remove(view);
            Show();
        }

        public void Activate(object view)
        {
            if (!_views.Contains(view))
            {
                throw new ArgumentException("The view is not in region " + Name + ".", nameof(view));
            }
            if (!AllActive)
            {
                foreach (var other in _active.Where(v => !ReferenceEquals(v, view)).ToList())
                {
                    SetActive(other, false);
                }
            }
            SetActive(view, true);
            Show();
        }

        private void SetActive(object view, bool active)
        {
            if (active == _active.Contains(view))
            {
                return;
            }
            if (active)
            {
                _active.Add(view);
            }
            else
            {
                _active.Remove(view);
            }
            var aware = view as IActiveAware;
            if (aware != null)
            {
                aware.IsActive = active;
            }
            if ((view as FrameworkElement)?.DataContext is IActiveAware model && !ReferenceEquals(model, aware))
            {
                model.IsActive = active;
            }
        }

        private void Show()
        {
            _showing = true;
            try
            {
                if (_host is ContentControl content)
                {
                    content.Content = _active.FirstOrDefault();
                }
                else if (_host is Selector selector)
                {
                    selector.SelectedItem = _active.FirstOrDefault();
                }
            }
            finally
            {
                _showing = false;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_showing || !ReferenceEquals(e.OriginalSource, _host))
            {
                return;
            }
            var selected = ((Selector)_host).SelectedItem;
            if (selected != null && _views.Contains(selected))
            {
                Activate(selected);
            }
            else
            {
                foreach (var view in _active.ToList())
                {
                    SetActive(view, false);
                }
            }
        }

        private sealed class ViewsCollection : IViewsCollection
        {
            private readonly IList<object> _items;

            public ViewsCollection(IList<object> items)
            {
                _items = items;
            }

            /// <summary>
            /// Enumerates a copy, so views can be removed while enumerating.
            /// </summary>
            public IEnumerator<object> GetEnumerator() => _items.ToList().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
