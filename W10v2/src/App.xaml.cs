/*
 * Runs the WPF client as a single instance. Main suppresses Windows error dialogs, installs a
 * native crash filter, and then either starts the application or raises the window of the instance
 * that is already running. On startup it shows a splash screen, configures log4net from an
 * embedded template and starts the service manager. When no debugger is attached it also starts a
 * heartbeat file writer and an external watchdog process. It then applies the display language and
 * runs the Prism bootstrapper. The event aggregator taken from the bootstrapper carries activation
 * changes and the request to close the splash screen.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Collections.Generic;
using System.Resources;
using System.Globalization;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Text;
using System.Windows.Media.Imaging;
using Microsoft.Shell;
using Microsoft.Practices.Unity;
using Prism.Events;
using Prism.Modularity;
using Prism.Commands;
using static BogheCore.Model.Configuration;
using Infrastructure.Global;
using WPFLocalizeExtension.Engine;
using log4net.Config;
using log4net;
using Infrastructure.Services;
using Infrastructure.Events;
using Infrastructure.Support;
using Infrastructure.Services.Impl;
using Infrastructure.Properties;
using Infrastructure.Popups;
using LoginModule.ViewModels;

namespace W10_v2
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application, ISingleInstanceApp
    {
        /// <summary>
        /// Display language read from configuration, or the system culture name when none is
        /// stored; Application_Startup passes it to Util.SetLanguage.
        /// </summary>
        private string _setCulture;
        private string watchdogLockFileName = "watchdoglock";
        private string watchdogId = "DraratorWatchdog";
        /// <summary>
        /// Static because the native crash filter in DisableCrashReporting also writes to it; it
        /// stays null until Application_Startup configures log4net.
        /// </summary>
        static ILog _log;
        internal static CultureInfo CurrentCulture;
        EventAggregator _eventAggregator;
        public System.Windows.SplashScreen AppSplash { get; private set; }
        /// <summary>
        /// Token for the CloseSplashScreenEvent subscription; FuncCloseSplashScreen disposes it so
        /// the handler stops after its first run.
        /// </summary>
        SubscriptionToken _splashScreenSubscription;
        public static NotifyIcon _myNotifyIcon;
        /// <summary>
        /// Key passed to SingleInstance to decide whether this process is the first instance.
        /// </summary>
        private const string Unique = "UniqueAppId";
        private const string watchdogName = "DraratorWatchdog.exe";
        private const string HEARTBEAT_FILE_NAME = "heartbeat";
        /// <summary>
        /// Set by StartHeartbeat so that a second call does not start another writer thread.
        /// </summary>
        private bool heartbeatStarted = false;
        /// <summary>
        /// Flag values for kernel32 SetErrorMode; they combine with bitwise OR, as
        /// DisableCrashReporting does.
        /// </summary>
        [Flags]
        public enum ErrorModes : uint
        {
            SYSTEM_DEFAULT = 0x0,
            SEM_FAILCRITICALERRORS = 0x0001,
            SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
            SEM_NOGPFAULTERRORBOX = 0x0002,
            SEM_NOOPENFILEERRORBOX = 0x8000
        }

        [DllImport("kernel32.dll")]
        static extern ErrorModes SetErrorMode(ErrorModes uMode);

        /// <summary>
        /// Signature of the native unhandled-exception filter; the argument points to the exception
        /// information.
        /// </summary>
        private delegate uint Callback(IntPtr ptrToExceptionInfo);

        [DllImport("kernel32")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern int SetUnhandledExceptionFilter(Callback cb);

        [STAThread]
        [HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        public static int Main(string[] args)
        {
            // Only a single argument equal to the watchdog autologin constant marks a recovery
            // launch; Application_Startup then skips the splash screen.
            if(args.Length == 1 && args[0].Equals(Constants.watchdogAutologin))
            {
                LoginScreenViewModel.WatchdogRecover = true;
            }

            // Runs before any application object exists, so the error mode and crash filter cover
            // the whole startup.
            DisableCrashReporting();

            try
            {
                // True only for the first process holding the Unique key; later processes take the
                // else branch and end after bringing that instance forward.
                if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
                {
                    App application = new App();

                    application.InitializeComponent();
                    application.Run();

                    // Allow single instance code to perform cleanup operations
                    SingleInstance<App>.Cleanup();
                }
                else
                {
                    try
                    {
                        // A failure to raise the running instance is ignored, and this process
                        // just ends.
                        Tools.BringExistingApplicationInstanceUp();
                    }
                    catch {}                    
                }
            }
            catch (Exception ex)
            {
                // Any exception escaping startup or the message loop is written to a crash log.
                // The tray icon is then removed and the process exits with -5.
                HockeyApp.CreateCrashLog(ex);

                _myNotifyIcon?.Dispose();
                System.Environment.Exit(-5);
            }

            // Reached both after a normal run and after handing off to the running instance.
            return -1;
        }

        /// <summary>
        /// Receives arguments forwarded from a later launch and handles URI scheme arguments the
        /// same way as at first startup; it returns true whether or not any were recognised.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            if (DraratorUriScheme.Check(args))
            {
                DraratorUriScheme.HandleSchemes(args);
            }
            return true;
        }

        /// <summary>
        /// SetErrorMode returns the previous mode, so SetErrorMode(SetErrorMode(X) | X) first sets
        /// X alone and then sets the previous flags plus X. Traced: the mode becomes 0x1, then
        /// briefly 0x4 and then 0x1|0x4 = 0x5, then briefly 0x2 and then 0x5|0x2 = 0x7, so all
        /// three flags end up set.
        /// </summary>
        private static void DisableCrashReporting()
        {
            // Disable Windows Error Reporting dialog
            SetErrorMode(ErrorModes.SEM_FAILCRITICALERRORS);

            // Ensure future processes inherit this mode.
            SetErrorMode(SetErrorMode(ErrorModes.SEM_NOALIGNMENTFAULTEXCEPT)
                | ErrorModes.SEM_NOALIGNMENTFAULTEXCEPT);

            // Also disable the GP Fault error box
            SetErrorMode(SetErrorMode(ErrorModes.SEM_NOGPFAULTERRORBOX)
                | ErrorModes.SEM_NOGPFAULTERRORBOX);

            // Make sure exception handler is set before doing any other
            // initialization, since  some framework code calls SetUnhandledExceptionFilter
            // to specify its filter function, which would overwrite our filter.
            System.Threading.Thread.Sleep(100);
            // The filter removes the tray icon, logs the native exception code and ends the
            // process with -5, the same exit code used by the managed catch in Main.
            SetUnhandledExceptionFilter(ptrToExceptionInfo =>
            {
                // unhandled exception callback

                _myNotifyIcon?.Dispose();

                // Formats the code as lowercase hex with at least two digits; for example, 255
                // becomes 0xff.
                string exceptionCode = "0x" + Marshal.GetExceptionCode().ToString("x2");

                Console.Error.WriteLine("Error in unhandledExceptionFilter");

                _log.Error(string.Format("UnhandledException caught with error code={0}, error={1}", exceptionCode,  Marshal.GetExceptionForHR(Marshal.GetExceptionCode())));

                System.Environment.Exit(-5);

                return 1;
            });
        }

        /// <summary>
        /// Launches the watchdog and passes it the folder that GetFullPath returns for an empty
        /// name. The path comes from the same configuration service that resolves the heartbeat
        /// file.
        /// </summary>
        private void StartWatchdog()
        {
            var psi = new ProcessStartInfo();
            var fullDataPath = Win32ServiceManager.SharedManager.ConfigurationService.GetFullPath("");
            psi.FileName = Path.GetFileName(watchdogName);
            // Arguments are the quoted assembly name, the watchdog id and the quoted data folder,
            // e.g. "SelbeVio Cally" DraratorWatchdog "C:\data\".
            psi.Arguments = $"\"{Assembly.GetExecutingAssembly().GetName().Name}\" {watchdogId} \"{fullDataPath}\"";

            _log.Info($"Starting watchdog with arguments: {psi.Arguments}");

            // The Process object is not kept, so this method neither waits for nor tracks the
            // watchdog.
            Process.Start(psi);
        }

        /// <summary>
        /// Recreates the heartbeat file about once a second on its own thread; any file error is
        /// logged and the loop carries on.
        /// </summary>
        private void StartHeartbeat()
        {
            if (heartbeatStarted)
                return;

            heartbeatStarted = true;

            string heartbeatPath = Win32ServiceManager.SharedManager.ConfigurationService.GetFullPath(HEARTBEAT_FILE_NAME);

            var thread = new Thread(() => 
            {
                while (true)
                {
                    try
                    {
                        // File.Create truncates an existing file, and Close releases the handle at
                        // once so that no handle stays open between beats.
                        File.Create(heartbeatPath).Close();
                    }
                    catch(Exception ex)
                    {
                        _log?.Error(ex.StackTrace);
                    }
                    
                    Thread.Sleep(1000);
                }
            });
            // A background thread, so the process can end once the application has exited.
            thread.IsBackground = true;

            thread.Start();
        }

        /// <summary>
        /// Logging is configured before anything logs. Heartbeat, watchdog and language use the
        /// configuration service only after Start has succeeded. The bootstrapper runs after the
        /// language is set.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // A recovery launch skips the splash and leaves AppSplash null; the catch in
            // FuncCloseSplashScreen absorbs the resulting exception.
            if (!LoginScreenViewModel.WatchdogRecover)
            {
                AppSplash = new System.Windows.SplashScreen(Assembly.Load("Infrastructure"), @"embedded\Images\SplashScreen.png");                
                AppSplash.Show(false);
                Global.IsSplashScreenOpen = true;
            }
            try
            {
                // The embedded log4net XML is a format template whose {0} placeholder receives the
                // application data path.
                string log4net_xml = string.Format(Infrastructure.Properties.Resources.log4net_xml, Win32ServiceManager.SharedManager.ApplicationDataPath);
                using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(log4net_xml)))
                {
                    XmlConfigurator.Configure(stream);

                    _log = LogManager.GetLogger(typeof(App));
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.Show("",ex.ToString());
                // _log may still be null here if configuration failed, hence the null-conditional
                // call.
                _log?.Debug("Startup error: " + ex);
                this.Shutdown();
                return;
            }
            _log.Debug("====================================================");
            _log.Debug(string.Format("====== Starting Drarator Sip Client v{0} ======", Assembly.GetEntryAssembly().GetName().Version));
            _log.Debug("====================================================");

            // Starts the service manager
            if (Win32ServiceManager.SharedManager.Start() == false)
            {
                MyMessageBox.Show("","Failed to start service manager");
                _log.Debug("Startup error: Failed to start service manager");
                this.Shutdown();
                return;
            }

            // Start heartbeat and watchdog
            if (!Debugger.IsAttached)
            {
                // Heartbeat starts before the watchdog, and both start only when no debugger is
                // attached.
                StartHeartbeat();
                StartWatchdog();
            }

            // Windows restarts the client with /restart after an update or a crash; the login screen then recovers.
            RestartManager.Register();

            // set language
            try
            {
                _setCulture = Win32ServiceManager.SharedManager.ConfigurationService.Get(ConfFolder.GENERAL, ConfEntry.DISPLAY_LANGUAGE, string.Empty);
                // Example: with nothing stored and a system culture of de-DE, de-DE is stored and
                // passed to Util.SetLanguage. The name of the culture it returns is then stored
                // over it.
                if (_setCulture == string.Empty)
                {
                    _setCulture = System.Globalization.CultureInfo.CurrentCulture.ToString();
                    if (string.IsNullOrEmpty(_setCulture))
                    {
                        // Stores en-US when the system culture name is empty, as with the
                        // invariant culture; _setCulture itself stays empty.
                        Win32ServiceManager.SharedManager.ConfigurationService.Set(
                                ConfFolder.GENERAL, ConfEntry.DISPLAY_LANGUAGE, "en-US");
                    }
                    else
                    {
                        Win32ServiceManager.SharedManager.ConfigurationService.Set(
                                ConfFolder.GENERAL, ConfEntry.DISPLAY_LANGUAGE, _setCulture);
                    }
                }
                CurrentCulture = Util.SetLanguage(_setCulture);

                Win32ServiceManager.SharedManager.ConfigurationService.Set(
                        ConfFolder.GENERAL, ConfEntry.DISPLAY_LANGUAGE, CurrentCulture.Name);
                // Set before Culture, so that assigning the culture also updates the current
                // thread's culture.
                LocalizeDictionary.Instance.SetCurrentThreadCulture = true;

                LocalizeDictionary.Instance.Culture = CurrentCulture;
            }
            catch (Exception ex)
            {
                // A language failure is reported but does not stop startup.
                MyMessageBox.Show("",ex.ToString());
                _log.Debug("Startup error: " + ex);
            }

            try
            {
                // Closes the splash before the bootstrapper shows the main window; the
                // subscription is still null at this point, so only the splash is closed.
                FuncCloseSplashScreen();

                //pokretanje bootstrapera
                Bootstrapper bootstrapper = new Bootstrapper();
                bootstrapper.Run();
                _eventAggregator = bootstrapper.Container.Resolve<EventAggregator>();
                // Resolving Global here creates its single container-held instance early.
                bootstrapper.Container.Resolve<Global>();

                //event and start shutdown - splash screen
                _splashScreenSubscription = _eventAggregator.GetEvent<CloseSplashScreenEvent>().Subscribe(FuncCloseSplashScreen);

            }
            catch (Exception ex)
            {
                _log.Error("Error trying to run bootstrapper: " + ex);
                this.Shutdown();
            }            
            
            // Handles URI scheme arguments from the first launch; arguments from later launches
            // arrive through SignalExternalCommandLineArgs.
            if (DraratorUriScheme.Check(e.Args))
            {
                DraratorUriScheme.HandleSchemes(e.Args);
            }

            Current.SessionEnding += Current_SessionEnding;
        }

        private void Current_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            if (e.ReasonSessionEnding == ReasonSessionEnding.Shutdown || e.ReasonSessionEnding == ReasonSessionEnding.Logoff)
            {
                // Unsubscribes before logging out, so a repeated SessionEnding event does not
                // start another logout.
                Current.SessionEnding -= Current_SessionEnding;
                Global.InitLogOut();
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            Global.InitLogOut();
            LoginScreenViewModel.ManualLogout = true;
            _myNotifyIcon?.Dispose();

            // The service manager is stopped last, after the logout and tray icon cleanup.
            Win32ServiceManager.SharedManager.Stop();
        }

        private void Application_Activated(object sender, EventArgs e)
        {
            try
            {
                // _eventAggregator is null until the bootstrapper has run, so an activation during
                // startup throws and the empty catch absorbs it.
                _eventAggregator.GetEvent<ChangeApplicationStatusEvent>().Publish(true);
            }
            catch { }
        }

        private void Application_Deactivated(object sender, EventArgs e)
        {
            try
            {
                _eventAggregator.GetEvent<ChangeApplicationStatusEvent>().Publish(false);
            }
            catch { }
        }

        /// <summary>
        /// Called once directly during startup and again when CloseSplashScreenEvent fires;
        /// disposing the token ends the subscription, so later events do nothing.
        /// </summary>
        internal void FuncCloseSplashScreen()
        {
            try
            {
                // Fades the splash out over 0.2 seconds.
                AppSplash.Close(TimeSpan.FromSeconds(0.2));
                Global.IsSplashScreenOpen = false;
            }
            catch (Exception) { }

            if (_splashScreenSubscription != null)
                _splashScreenSubscription.Dispose();
        }

        /// <summary>
        /// Loads the 16x16 icon from the Infrastructure assembly and uses its first frame; any
        /// failure leaves the window's icon unchanged.
        /// </summary>
        public static void SetWindowIcon(Window window)
        {
            var uriSource = new Uri("pack://application:,,,/Infrastructure;component/embedded/Images/Icon_16x16.ico", UriKind.RelativeOrAbsolute);
            try
            {
                var ibd = new IconBitmapDecoder(
                uriSource,
                BitmapCreateOptions.None,
                BitmapCacheOption.Default);

                window.Icon = ibd.Frames[0];
            }
            catch { }
        }
    }
}
