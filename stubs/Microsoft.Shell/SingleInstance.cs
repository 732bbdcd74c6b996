// Stand-in for Microsoft.Shell.SingleInstance<TApplication> (first instance by a named mutex; later launches hand over their arguments).
using System;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Shell
{
    /// <summary>
    /// Keeps one running instance per user. The WPF part is only the hand-off to the application's
    /// dispatcher; the mutex and the pipe live in <see cref="SingleInstanceChannel"/>.
    /// </summary>
    public static class SingleInstance<TApplication>
        where TApplication : Application, ISingleInstanceApp
    {
        private static SingleInstanceChannel channel;

        /// <summary>
        /// True in the first instance (which then listens for later launches); false in a later
        /// instance, after it has sent its command-line arguments to the first one.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string key = SingleInstanceChannel.MakeKey(uniqueName, Environment.UserName);

            SingleInstanceChannel claimed = SingleInstanceChannel.TryClaim(key);
            if (claimed == null)
            {
                SingleInstanceChannel.Send(key, SingleInstanceChannel.ArgsWithoutExe(Environment.GetCommandLineArgs()));
                return false;
            }

            channel = claimed;
            channel.StartListening(Deliver);
            return true;
        }

        /// <summary>
        /// Stops listening and releases the mutex.
        /// </summary>
        public static void Cleanup()
        {
            SingleInstanceChannel c = channel;
            channel = null;
            c?.Dispose();
        }

        // Called on the listener thread; the application gets the arguments on its UI thread.
        private static void Deliver(IList<string> args)
        {
            Application app = Application.Current;
            if (app == null)
            {
                return;
            }

            app.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (app is TApplication target)
                {
                    target.SignalExternalCommandLineArgs(args);
                }
            }));
        }
    }
}
