using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Infrastructure.Support
{
    /// <summary>
    /// Windows restart support: the client registers to be restarted with RestartArgument after an update or
    /// crash, and IsRestart tells, at start, that this launch is such a restart (the login then recovers).
    /// </summary>
    public static class RestartManager
    {
        public const string RestartArgument = "/restart";

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterApplicationRestart(string commandLineArgs, int flags);

        public static bool IsRestart() => IsRestart(Environment.GetCommandLineArgs().Skip(1));

        public static bool IsRestart(IEnumerable<string> args)
            => args != null && args.Any(a => string.Equals(a?.Trim(), RestartArgument, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Asks Windows to restart the client with RestartArgument; false where that is not possible.
        /// </summary>
        public static bool Register()
        {
            try
            {
                return RegisterApplicationRestart(RestartArgument, 0) == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
