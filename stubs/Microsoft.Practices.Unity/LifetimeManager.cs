// Stand-in for Unity 4's API (Microsoft.Practices.Unity) written for this project: the lifetime managers the code passes.
using global::Unity.Lifetime;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// Says how long a registered object lives; each registration needs its own instance.
    /// </summary>
    public abstract class LifetimeManager
    {
        /// <summary>
        /// True when one object is kept per registration (a singleton in its container).
        /// </summary>
        internal abstract bool IsSingleton { get; }

        /// <summary>
        /// The Unity 5 lifetime manager that carries this lifetime out.
        /// </summary>
        internal abstract ITypeLifetimeManager CreateInner();
    }

    /// <summary>
    /// One object per registration, kept and disposed by the container.
    /// </summary>
    public class ContainerControlledLifetimeManager : LifetimeManager
    {
        internal override bool IsSingleton => true;
        internal override ITypeLifetimeManager CreateInner() => new global::Unity.Lifetime.ContainerControlledLifetimeManager();
    }
}
