// Stand-in for Prism written for this project: IActiveAware.
using System;

namespace Prism
{
    /// <summary>
    /// Implemented by views or view models that want to know whether their region shows them as active.
    /// </summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}
