// Stand-in for Microsoft.Shell.ISingleInstanceApp (the application side of the SingleInstance helper).
using System.Collections.Generic;

namespace Microsoft.Shell
{
    /// <summary>
    /// Implemented by the application class; the first instance receives here the arguments of a
    /// later launch, on its UI thread.
    /// </summary>
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
