using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BogheCore.Services.Impl;
using BogheCore.Utils;
using Infrastructure.Services.Impl;

namespace Infrastructure.Services
{
    /// <summary>
    /// Links that start the client or are handed to the running one (command-line arguments):
    /// "drarator:call/1234", "drarator:video/1234", "drarator:chat/1234", "drarator:1234" (a call), also with
    /// "//" after the scheme or "?number=1234"; and the standard "tel:", "sip:", "sips:", "callto:" links (calls).
    /// Links that come before a SIP account is registered wait until one is (SipEvents then calls HandlePending).
    /// </summary>
    public static class DraratorUriScheme
    {
        public const string Scheme = "drarator";

        public enum UriAction { Call, Video, Chat }

        private static readonly List<KeyValuePair<UriAction, string>> Pending = new List<KeyValuePair<UriAction, string>>();

        /// <summary>True when any argument is a link the client handles.</summary>
        public static bool Check(IList<string> args) => args != null && args.Any(a => TryParse(a, out _, out _));

        /// <summary>Carries out each link: a call, a video call or a message window to the number it names.</summary>
        public static void HandleSchemes(IList<string> args)
        {
            if (args == null) return;
            foreach (string arg in args)
            {
                if (TryParse(arg, out UriAction action, out string target))
                    Handle(action, target);
            }
        }

        /// <summary>Carries out the links that waited for a registered SIP account.</summary>
        public static void HandlePending()
        {
            List<KeyValuePair<UriAction, string>> pending;
            lock (Pending)
            {
                pending = Pending.ToList();
                Pending.Clear();
            }
            foreach (var p in pending) Handle(p.Key, p.Value);
        }

        /// <summary>
        /// Reads one argument: the action and its target (a number or SIP URI, URL-decoded). False for anything
        /// that is not a link the client handles, or a link without a target.
        /// </summary>
        public static bool TryParse(string arg, out UriAction action, out string target)
        {
            action = UriAction.Call;
            target = null;
            if (string.IsNullOrWhiteSpace(arg)) return false;
            string text = arg.Trim().Trim('"');
            int colon = text.IndexOf(':');
            if (colon <= 0) return false;
            string scheme = text.Substring(0, colon).ToLowerInvariant();
            string rest = text.Substring(colon + 1);
            switch (scheme)
            {
                case "tel":
                case "callto":
                    target = rest.TrimStart('/');
                    break;
                case "sip":
                case "sips":
                    target = text;
                    break;
                case Scheme:
                    rest = rest.TrimStart('/');
                    string path = rest, query = string.Empty;
                    int q = rest.IndexOf('?');
                    if (q >= 0) { path = rest.Substring(0, q); query = rest.Substring(q + 1); }
                    string[] segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    string verb = segments.Length > 0 ? segments[0].ToLowerInvariant() : string.Empty;
                    if (verb == "call" || verb == "video" || verb == "chat")
                    {
                        action = verb == "video" ? UriAction.Video : verb == "chat" ? UriAction.Chat : UriAction.Call;
                        target = string.Join("/", segments.Skip(1));
                    }
                    else
                    {
                        target = path.TrimEnd('/');
                    }
                    if (string.IsNullOrEmpty(target)) target = QueryValue(query, "number") ?? QueryValue(query, "uri");
                    break;
                default:
                    return false;
            }
            target = Uri.UnescapeDataString(target ?? string.Empty).Trim();
            return target.Length > 0;
        }

        private static string QueryValue(string query, string name)
        {
            foreach (string pair in (query ?? string.Empty).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && pair.Substring(0, eq).Equals(name, StringComparison.OrdinalIgnoreCase))
                    return pair.Substring(eq + 1);
            }
            return null;
        }

        private static void Handle(UriAction action, string target)
        {
            var sipServices = ((ServiceManager)Win32ServiceManager.SharedManager).SipServiceCollection;
            if (sipServices == null || !sipServices.Any(s => s != null && s.IsRegistered) || Global.Global._eventAggregator == null)
            {
                lock (Pending) Pending.Add(new KeyValuePair<UriAction, string>(action, target));
                return;
            }
            Action run = () =>
            {
                string uri = UriUtils.GetValidSipUri(target);
                if (string.IsNullOrEmpty(uri)) return;
                switch (action)
                {
                    case UriAction.Video: Global.Global.MakeVideoCall(uri); break;
                    case UriAction.Chat: Global.Global.SendInstantMessage(uri); break;
                    default: Global.Global.MakeAudioCall(uri, false); break;
                }
            };
            Application app = Application.Current;
            if (app != null && !app.Dispatcher.CheckAccess()) app.Dispatcher.BeginInvoke(run);
            else run();
        }
    }
}
