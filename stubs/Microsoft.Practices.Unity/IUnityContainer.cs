// Stand-in for Unity 4's API (Microsoft.Practices.Unity) written for this project: the container contract the code calls.
using System;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// Unity 4's container interface, reduced to the members the project and the Prism stand-in use.
    /// </summary>
    public interface IUnityContainer : IDisposable
    {
        /// <summary>
        /// Registers <paramref name="to"/> for <paramref name="from"/> under <paramref name="name"/>; a null lifetime means transient.
        /// </summary>
        IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager);

        /// <summary>
        /// Registers an existing object; the container hands out that same object.
        /// </summary>
        IUnityContainer RegisterInstance(Type type, string name, object instance);

        /// <summary>
        /// Builds or returns the object registered for the type and name; concrete unregistered types are built.
        /// </summary>
        object Resolve(Type type, string name);
    }
}
