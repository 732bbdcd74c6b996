using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Infrastructure.Support;

namespace DraratorWatchdog
{
    /// <summary>
    /// Started by App.StartWatchdog with: "APP-NAME" WATCHDOG-ID "DATA-FOLDER". While the
    /// application runs it watches the heartbeat file the application refreshes every second; when
    /// the file goes stale (the application hangs) or the application ends with the crash exit
    /// code, it starts the application again with the watchdog argument, which logs in again.
    /// </summary>
    public static class Program
    {
        private const int CrashExitCode = -5;
        private static readonly TimeSpan StaleAfter = TimeSpan.FromSeconds(15);

        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                return 2;
            }
            string appName = args[0], heartbeat = HeartbeatPath(args[2]);
            bool first;
            using (new Mutex(true, args[1], out first))
            {
                if (!first)
                {
                    return 0;
                }
                var app = Process.GetProcessesByName(appName).FirstOrDefault();
                // Opened now, the handle keeps the exit code readable once the application has ended.
                IntPtr handle = app?.Handle ?? IntPtr.Zero;
                while (app != null)
                {
                    Thread.Sleep(1000);
                    bool crashed = app.HasExited && app.ExitCode == CrashExitCode;
                    bool hung = !app.HasExited && IsStale(heartbeat, DateTime.Now);
                    if (app.HasExited && !crashed)
                    {
                        return 0;
                    }
                    if (crashed || hung)
                    {
                        if (hung)
                        {
                            app.Kill();
                            app.WaitForExit();
                        }
                        app = Restart(appName);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// The heartbeat file in the data folder App passes as "FOLDER\": Windows reads the closing
        /// backslash-quote as a literal quote, which is dropped here.
        /// </summary>
        public static string HeartbeatPath(string dataFolder)
        {
            return Path.Combine(dataFolder.TrimEnd('"'), "heartbeat");
        }

        /// <summary>
        /// True when the heartbeat file is missing or was last written too long ago.
        /// </summary>
        public static bool IsStale(string heartbeatPath, DateTime now)
        {
            return !File.Exists(heartbeatPath) || now - File.GetLastWriteTime(heartbeatPath) > StaleAfter;
        }

        private static Process Restart(string appName)
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var start = new ProcessStartInfo(Path.Combine(folder, appName + ".exe"), Constants.watchdogAutologin)
            {
                WorkingDirectory = folder
            };
            var process = Process.Start(start);
            // Give the new instance time to write its first heartbeat.
            Thread.Sleep((int)StaleAfter.TotalMilliseconds);
            return process;
        }
    }
}
