// Stand-in for Unity 4's API (Microsoft.Practices.Unity) written for this project: the generic registration and resolve helpers.
using System;

namespace Microsoft.Practices.Unity
{
    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterType<T>(this IUnityContainer container)
            => container.RegisterType(typeof(T), typeof(T), null, null);

        public static IUnityContainer RegisterType<T>(this IUnityContainer container, LifetimeManager lifetimeManager)
            => container.RegisterType(typeof(T), typeof(T), null, lifetimeManager);

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, LifetimeManager lifetimeManager) where TTo : TFrom
            => container.RegisterType(typeof(TFrom), typeof(TTo), null, lifetimeManager);

        public static IUnityContainer RegisterInstance<T>(this IUnityContainer container, T instance)
            => container.RegisterInstance(typeof(T), null, instance);

        /// <summary>
        /// Accepts no resolver overrides, unlike Unity 4's Resolve&lt;T&gt;, which takes them as a
        /// params argument.
        /// </summary>
        public static T Resolve<T>(this IUnityContainer container) => (T)container.Resolve(typeof(T), null);

        public static object Resolve(this IUnityContainer container, Type type) => container.Resolve(type, null);
    }
}
