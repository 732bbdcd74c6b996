// Stand-in for Prism written for this project: ViewModelLocator.AutoWireViewModel.
using System;
using System.ComponentModel;
using System.Windows;

namespace Prism.Mvvm
{
    /// <summary>
    /// Setting AutoWireViewModel to true on a view sets its DataContext to a new view model:
    /// view X.Views.Name gives X.ViewModels.NameViewModel (X.ViewModels.NameViewModel also for a
    /// view named NameView) from the view's assembly, built by the factory (the bootstrapper sets
    /// it to the container's Resolve; before that, the parameterless constructor is used).
    /// </summary>
    public static class ViewModelLocator
    {
        private static Func<Type, object> _factory = Activator.CreateInstance;

        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireViewModelChanged));

        public static bool GetAutoWireViewModel(DependencyObject obj) => (bool)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool value) => obj.SetValue(AutoWireViewModelProperty, value);

        public static void SetDefaultViewModelFactory(Func<Type, object> factory)
            => _factory = factory ?? throw new ArgumentNullException(nameof(factory));

        private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue || !(d is FrameworkElement view) || DesignerProperties.GetIsInDesignMode(d))
            {
                return;
            }
            var viewModelType = ViewModelTypeOf(view.GetType());
            if (viewModelType != null)
            {
                view.DataContext = _factory(viewModelType);
            }
        }

        private static Type ViewModelTypeOf(Type viewType)
        {
            var ns = viewType.Namespace ?? "";
            if (ns == "Views")
            {
                ns = "ViewModels";
            }
            else if (ns.EndsWith(".Views", StringComparison.Ordinal))
            {
                ns = ns.Substring(0, ns.Length - "Views".Length) + "ViewModels";
            }
            var name = viewType.Name + (viewType.Name.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel");
            return viewType.Assembly.GetType(ns.Length == 0 ? name : ns + "." + name);
        }
    }
}
