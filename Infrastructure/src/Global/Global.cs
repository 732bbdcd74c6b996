using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media;
using BogheCore;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Services.Impl;
using BogheCore.Sip;
using BogheCore.Utils;
using Infrastructure.Events;
using Infrastructure.Events.Model;
using Infrastructure.Services;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using Infrastructure.Support.Openvpn;
using log4net;
using Prism.Events;
using Prism.Regions;

namespace Infrastructure.Global
{
    /// <summary>
    /// State shared across modules and the actions any view may start: calls, messages, presence colours,
    /// friendly dates, logout. Built once by the container after the bootstrapper has run; that sets the
    /// event aggregator and region manager the item views use.
    /// </summary>
    public class Global
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Global));

        public static IEventAggregator _eventAggregator { get; private set; }
        public static IRegionManager _regionManager { get; private set; }

        /// <summary>
        /// Index of the current account in AccountServiceCollection / SipServiceCollection (kept in step with SipEvents).
        /// </summary>
        public static int SipAccountNumber { get; set; }
        /// <summary>
        /// Whether the master (menu) column is open; follows MasterOpenCloseEvent (1 open, 2 collapsed).
        /// </summary>
        public static bool masterOpen { get; private set; } = true;
        /// <summary>
        /// Set when DND was just switched by the services page or the header, so the header's presence list skips one toggle.
        /// </summary>
        public static bool _toDndByServices;
        public static int NumOfActiveSipServices { get; set; }
        public static bool IsSplashScreenOpen { get; set; }
        /// <summary>
        /// The remote party URIs (joined) of the conversation on screen; empty when none is.
        /// </summary>
        public static string currentMessagingUri { get; set; } = string.Empty;
        /// <summary>
        /// Subscriptions kept for the application's lifetime.
        /// </summary>
        public static List<SubscriptionToken> tokens { get; } = new List<SubscriptionToken>();
        public static event Action<bool> MissedCallsChanged;

        public Global(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            _eventAggregator = eventAggregator;
            _regionManager = regionManager;
            tokens.Add(eventAggregator.GetEvent<MasterOpenCloseEvent>().Subscribe(state => masterOpen = state != 2, ThreadOption.PublisherThread, true));
        }

        /// <summary>
        /// Also brings up the SIP event bridge and the messages helper, so both exist from the start (the container picks this constructor).
        /// </summary>
        public Global(IEventAggregator eventAggregator, IRegionManager regionManager, SipEvents sipEvents, MessagesHelper messagesHelper)
            : this(eventAggregator, regionManager)
        {
        }

        private static ServiceManager Manager => Win32ServiceManager.SharedManager;

        private static ISipService CurrentSipService()
        {
            List<ISipService> services = Manager.SipServiceCollection;
            if (services == null || services.Count == 0)
            {
                return null;
            }
            return services[SipAccountNumber >= 0 && SipAccountNumber < services.Count ? SipAccountNumber : 0];
        }

        /// <summary>
        /// An audio call to a number or SIP URI on the current account; <paramref name="remote"/> places it from the desk phone (remote call control). Shows the call window.
        /// </summary>
        public static void MakeAudioCall(string uri, bool remote) => MakeCall(uri, false, remote);

        /// <summary>
        /// A video call to a number or SIP URI on the current account. Shows the call window.
        /// </summary>
        public static void MakeVideoCall(string uri) => MakeCall(uri, true, false);

        private static void MakeCall(string uri, bool video, bool remote)
        {
            string target = ToSipUri(uri);
            ISipService service = CurrentSipService();
            if (string.IsNullOrEmpty(target) || service == null)
            {
                Log.Warn("No call placed to '" + uri + "': " + (service == null ? "no SIP account" : "not a valid number"));
                return;
            }
            MyAVSession session = video ? MyAVSession.MakeVideoCall(service.SipStack, target) : MyAVSession.MakeAudioCall(service.SipStack, target);
            if (session == null)
            {
                return;
            }
            // A remote call is placed from the desk phone by remote call control; the session records it as such.
            if (remote && session.AvHistoryEvent != null)
            {
                session.AvHistoryEvent.isRemote = true;
            }
            ShowCall(session);
        }

        public static void ShowCall(MyAVSession session)
        {
            MyAVSessionManager.selectSession(session);
            _regionManager?.RequestNavigate("ContentRegion", "CallMain");
            _regionManager?.RequestNavigate("CallContent", "CallWindow");
            _eventAggregator?.GetEvent<RefreshCallWindow>().Publish();
            _eventAggregator?.GetEvent<CallDetailsOpenCloseEvent>().Publish(1);
            _eventAggregator?.GetEvent<SelectedMenu>().Publish(3);
        }

        /// <summary>
        /// Opens the message window for a number, a SIP URI or a thread's joined URIs (instant messages).
        /// </summary>
        public static void SendInstantMessage(string numberOrThreadUris)
        {
            List<string> uris = StringUtils.GetListFromString(numberOrThreadUris ?? string.Empty)
                .Select(ToSipUri).Where(u => !string.IsNullOrEmpty(u)).Distinct().ToList();
            if (uris.Count == 0 || _eventAggregator == null)
            {
                return;
            }
            int threadId = MessageThreadHelper.GetThreadId(StringUtils.GetStringFromList(uris), MediaType.Message);
            OpenMessages(new MessagesData(threadId, string.Empty, uris, MediaType.Message));
        }

        public static void OpenMessages(MessagesData messages)
        {
            _regionManager?.RequestNavigate("ContentRegion", "ChatMain");
            _regionManager?.RequestNavigate("ChatContent", "Chat");
            _eventAggregator?.GetEvent<OpenMessagesEvent>().Publish(messages);
            _eventAggregator?.GetEvent<ChatDetailsOpenCloseEvent>().Publish(1);
            _eventAggregator?.GetEvent<SelectedMenu>().Publish(4);
        }

        public static bool IsBusy =>
            Manager.ConfigurationService.Get("ACCOUNT" + (SipAccountNumber + 1), Configuration.ConfEntry.presenceState, Configuration.DEFAULT_RCS_STATUS.ToString())
            == PresenceStatus.Busy.ToString();

        private static string ToSipUri(string numberOrUri) => UriUtils.GetValidSipUri(numberOrUri);

        /// <summary>
        /// The number to call a contact on: the first of work, short work, mobile, short mobile, home, additional 1–5; null for none.
        /// </summary>
        public static string GetNumber(Contact contact) => contact?.Numbers().FirstOrDefault(n => !string.IsNullOrWhiteSpace(n));

        /// <summary>
        /// The URI with its host replaced by the provisioned registrar (Constants.RegistrarHost): with registrar "reg",
        /// "sip:1234@old:5060;user=phone" gives "sip:1234@reg;user=phone" and "sip:1234" gives "sip:1234@reg".
        /// Empty text, no registrar, or text that is not a SIP URI is returned unchanged.
        /// </summary>
        public static string ChangeRemoteUriHost(string uri)
        {
            string host = Constants.RegistrarHost;
            if (string.IsNullOrEmpty(uri) || string.IsNullOrEmpty(host))
            {
                return uri;
            }
            int colon = uri.IndexOf(':');
            if (colon < 0)
            {
                return uri;
            }
            string scheme = uri.Substring(0, colon).ToLowerInvariant();
            if (scheme != "sip" && scheme != "sips")
            {
                return uri;
            }
            string rest = uri.Substring(colon + 1);
            int at = rest.IndexOf('@');
            int paramStart = rest.IndexOfAny(new[] { ';', '?' }, at < 0 ? 0 : at);
            string user = at < 0 ? (paramStart < 0 ? rest : rest.Substring(0, paramStart)) : rest.Substring(0, at);
            string tail = paramStart < 0 ? string.Empty : rest.Substring(paramStart);
            if (user.Length == 0)
            {
                return uri;
            }
            return uri.Substring(0, colon + 1) + user + "@" + host + tail;
        }

        /// <summary>
        /// A date and/or time as shown in lists: "Today", "Yesterday", the weekday within a week, else the short date; the short time.
        /// </summary>
        public static string GetFriendlyDateString(DateTime date, bool datePart, bool timePart)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            var parts = new List<string>();
            if (datePart)
            {
                int daysAgo = (DateTime.Now.Date - date.Date).Days;
                if (daysAgo == 0)
                {
                    parts.Add(embedded.Strings.Today);
                }
                else if (daysAgo == 1)
                {
                    parts.Add(embedded.Strings.Yesterday);
                }
                else if (daysAgo > 1 && daysAgo < 7)
                {
                    parts.Add(culture.DateTimeFormat.GetDayName(date.DayOfWeek));
                }
                else
                {
                    parts.Add(date.ToString("d", culture));
                }
            }
            if (timePart)
            {
                parts.Add(date.ToString("t", culture));
            }
            return string.Join(" ", parts);
        }

        /// <summary>
        /// The colour of a presence state, as "#AARRGGBB".
        /// </summary>
        public static string GetPresenceColor(PresenceStatus status)
        {
            switch (status.ToString())
            {
                case "Available": return "#FF4CAF50";
                case "Away": case "BeRightBack": case "Idle": case "MediaAway": return "#FFFFB300";
                case "Busy": case "OnThePhone": case "InCall": case "InCallAndBusy": return "#FFE53935";
                case "DND": case "DoNotDisturb": return "#FFB71C1C";
                case "OutOfOffice": return "#FF8E24AA";
                case "Hidden": case "Invisible": case "AppearOffline": case "Offline": return "#FF9E9E9E";
                default: return "#FFCFD8DC";
            }
        }

        public static SolidColorBrush GetPresenceBrush(PresenceStatus status)
        {
            var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(GetPresenceColor(status)));
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Recomputes whether there are missed calls not yet looked at (the history's missed-event flags) and raises MissedCallsChanged.
        /// </summary>
        public static void RefreshMissedCalls()
        {
            IHistoryService history = Manager.HistoryService;
            bool missed = history != null && history.AreMissedEvents
                          && (history.MissedEventTypes?.Any(t => (t & MediaType.AudioVideo) != 0) ?? false);
            MissedCallsChanged?.Invoke(missed);
        }

        [DllImport("winmm.dll")]
        private static extern int waveOutSetVolume(IntPtr device, uint volume);

        /// <summary>
        /// Sets this program's sound output volume, 0 to 100 (the per-application volume in the Windows mixer).
        /// </summary>
        public static void setApplicationVolume(int percent)
        {
            uint level = (uint)(Math.Max(0, Math.Min(100, percent)) * 0xFFFF / 100);
            try
            {
                waveOutSetVolume(IntPtr.Zero, level | (level << 16));
            }
            catch (Exception ex)
            {
                Log.Warn("setApplicationVolume: " + ex.Message);
            }
        }

        /// <summary>
        /// Signs out of every SIP account (unregister, stop the stacks) and releases the VPN tunnel; for exit and Windows sign-off.
        /// </summary>
        public static void InitLogOut()
        {
            List<ISipService> services = Manager.SipServiceCollection;
            if (services != null)
            {
                foreach (ISipService service in services.ToList())
                {
                    try
                    {
                        if (service == null)
                        {
                            continue;
                        }
                        if (service.IsRegistered)
                        {
                            service.UnRegister();
                        }
                        service.StopStack();
                    }
                    catch (Exception ex)
                    {
                        Log.Error("InitLogOut: " + ex.Message);
                    }
                }
            }
            OpenVpnManager.Instance.ReleaseTunnel();
        }
    }
}
