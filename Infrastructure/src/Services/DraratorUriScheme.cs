using System;
using System.Collections.Generic;
using System.Linq;
using BogheCore.Services.Impl;
using Infrastructure.Services.Impl;

namespace Infrastructure.Services
{
    /// <summary>
    /// Links that start the client or are handed to the running one (command-line arguments): "drarator:1234" or
    /// "drarator:alice@pbx.test", also with "//" after the scheme, calls that number or SIP address.
    /// Links that come before a SIP account is registered wait until one is (SipEvents then calls HandlePending).
    /// Every caller is on the UI thread: App's start, SingleInstance's hand-over and the SIP events.
    /// </summary>
    public static class DraratorUriScheme
    {
        public const string Scheme = "drarator";

        private static readonly List<string> Pending = new List<string>();

        /// <summary>
        /// True when any argument is a link the client handles.
        /// </summary>
        public static bool Check(IList<string> args) => args != null && args.Any(a => Target(a) != null);

        /// <summary>
        /// Calls the number or SIP address of each link.
        /// </summary>
        public static void HandleSchemes(IList<string> args)
        {
            if (args == null)
            {
                return;
            }
            foreach (string arg in args)
            {
                string target = Target(arg);
                if (target != null)
                {
                    Call(target);
                }
            }
        }

        /// <summary>
        /// Carries out the links that waited for a registered SIP account.
        /// </summary>
        public static void HandlePending()
        {
            List<string> pending;
            lock (Pending)
            {
                pending = Pending.ToList();
                Pending.Clear();
            }
            foreach (string target in pending)
            {
                Call(target);
            }
        }

        /// <summary>
        /// The number or SIP address (URL-decoded) of a drarator link; null for any other argument or a link without one.
        /// </summary>
        private static string Target(string arg)
        {
            if (arg == null || !arg.StartsWith(Scheme + ":", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string target = Uri.UnescapeDataString(arg.Substring(Scheme.Length + 1).Trim('/')).Trim();
            return target.Length > 0 ? target : null;
        }

        private static void Call(string target)
        {
            var sipServices = ((ServiceManager)Win32ServiceManager.SharedManager).SipServiceCollection;
            if (sipServices == null || !sipServices.Any(s => s != null && s.IsRegistered) || Global.Global._eventAggregator == null)
            {
                lock (Pending)
                {
                    Pending.Add(target);
                }
                return;
            }
            Global.Global.MakeAudioCall(target, false);
        }
    }
}
