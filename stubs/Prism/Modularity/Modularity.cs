// Stand-in for Prism written for this project: modules and the module catalog.
using System;
using System.Collections.Generic;

namespace Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    /// <summary>
    /// Names a module; informational here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }
    }

    public interface IModuleCatalog
    {
        /// <summary>
        /// The module types, in the order they were added.
        /// </summary>
        IEnumerable<Type> Modules { get; }
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<Type> _modules = new List<Type>();

        public IEnumerable<Type> Modules => _modules.AsReadOnly();

        /// <summary>
        /// Adds a type implementing IModule (a type already present is not added again).
        /// </summary>
        public ModuleCatalog AddModule(Type moduleType)
        {
            if (moduleType == null)
            {
                throw new ArgumentNullException(nameof(moduleType));
            }
            if (!typeof(IModule).IsAssignableFrom(moduleType))
            {
                throw new ArgumentException(moduleType.FullName + " does not implement IModule.", nameof(moduleType));
            }
            if (!_modules.Contains(moduleType))
            {
                _modules.Add(moduleType);
            }
            return this;
        }
    }
}
