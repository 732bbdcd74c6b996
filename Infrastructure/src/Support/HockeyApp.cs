// Stand-in for the HockeyApp telemetry service (which can't be had): events and crash logs go to log4net and the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Infrastructure.Services.Impl;
using log4net;

namespace Infrastructure.Support
{
    public static class HockeyApp
    {
        public const string EVENT_SCREEN = "screen";
        public const string EVENT_SEND_MESSAGE = "send_message";
        public const string EVENT_PRESENCE_CHANGED = "presence_changed";
        public const string EVENT_SET_DND = "set_dnd";
        public const string EVENT_SET_FORWARDING = "set_forwarding";
        public const string EVENT_REGISTRATION = "registration";

        private static readonly ILog Log = LogManager.GetLogger(typeof(HockeyApp));

        /// <summary>
        /// True while the registration in progress is the first of this sign-in; sent with each event.
        /// </summary>
        public static bool IsInitial { private get; set; }

        public static void SendEvent(string name, Dictionary<string, string> data)
        {
            try
            {
                Log.Info(FormatEvent(name, data, IsInitial));
            }
            catch (Exception)
            {
                // Telemetry never disturbs the caller.
            }
        }

        /// <summary>
        /// "event screen {screen_name=ScreenChat, initial=False}".
        /// </summary>
        public static string FormatEvent(string name, Dictionary<string, string> data, bool initial)
        {
            var parts = (data ?? new Dictionary<string, string>()).Select(kv => kv.Key + "=" + kv.Value).ToList();
            parts.Add("initial=" + initial);
            return "event " + name + " {" + string.Join(", ", parts) + "}";
        }

        /// <summary>
        /// Writes the exception, with program and system versions, to crash_yyyyMMdd_HHmmss.log in the data folder and to the log.
        /// </summary>
        public static void CreateCrashLog(Exception ex)
        {
            string text = string.Format("Crash at {0:u}\r\nVersion: {1}\r\nOS: {2}\r\nCLR: {3}\r\n\r\n{4}\r\n",
                DateTime.UtcNow, (Assembly.GetEntryAssembly() ?? typeof(HockeyApp).Assembly).GetName().Version,
                Environment.OSVersion, Environment.Version, ex);
            try
            {
                Log.Fatal(text);
            }
            catch (Exception) { }
            try
            {
                string folder = DataFolder();
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "crash_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log"), text);
            }
            catch (Exception)
            {
                // Nothing more can be done when the process is already failing.
            }
        }

        private static string DataFolder()
        {
            try
            {
                string path = Win32ServiceManager.SharedManager.ApplicationDataPath;
                if (!string.IsNullOrEmpty(path))
                {
                    return path;
                }
            }
            catch (Exception) { }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Constants.AppName);
        }
    }
}
