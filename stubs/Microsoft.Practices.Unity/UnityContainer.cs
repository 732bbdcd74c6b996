// Stand-in for Unity 4's API (Microsoft.Practices.Unity) written for this project: Unity 4 behaviour on top of the Unity 5 container.
using System;
using global::Unity.Lifetime;
using Inner = global::Unity.IUnityContainer;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// The container: the Unity 5 package does the building. Unity 4 behaviour kept on top of it:
    /// a mapping From -> To resolves through To's own registration, so a singleton registered as
    /// <c>RegisterType&lt;IFoo, Foo&gt;(new ContainerControlledLifetimeManager())</c> is the one
    /// object both <c>Resolve&lt;IFoo&gt;()</c> and <c>Resolve&lt;Foo&gt;()</c> (and constructor
    /// parameters of either type) receive. The container also hands out itself as
    /// <see cref="IUnityContainer"/>. Registered instances are disposed with the container, as in Unity 4.
    /// </summary>
    public class UnityContainer : IUnityContainer
    {
        private readonly Inner _inner = new global::Unity.UnityContainer();
        private bool _disposed;

        public UnityContainer()
        {
            _inner.RegisterInstance(typeof(IUnityContainer), null, this, new ExternallyControlledLifetimeManager());
        }

        public IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager)
        {
            if (to == null)
            {
                throw new ArgumentNullException(nameof(to));
            }
            from = from ?? to;
            if (from == to)
            {
                _inner.RegisterType(from, to, name, lifetimeManager?.CreateInner() ?? new TransientLifetimeManager());
                return this;
            }
            // Unity 4: the lifetime belongs to the built type, and the mapped type is resolved through it.
            if (lifetimeManager != null && lifetimeManager.IsSingleton)
            {
                _inner.RegisterType(to, to, name, lifetimeManager.CreateInner());
            }
            _inner.RegisterFactory(from, name, (c, t, n) => c.Resolve(to, n), new TransientLifetimeManager());
            return this;
        }

        public IUnityContainer RegisterInstance(Type type, string name, object instance)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            _inner.RegisterInstance(type, name, instance, new global::Unity.Lifetime.ContainerControlledLifetimeManager());
            return this;
        }

        public object Resolve(Type type, string name) => _inner.Resolve(type, name);

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            _inner.Dispose();
        }
    }
}
