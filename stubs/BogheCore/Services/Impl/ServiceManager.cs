// Stand-in for the SIP client core (BogheCore), written for this project: the service manager and the base of the local services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace BogheCore.Services.Impl
{
    /// <summary>
    /// Holds the services of the client. The local services (configuration, contacts, history) are made on
    /// first use and keep their files in ApplicationDataPath, so set that path before touching them.
    /// </summary>
    public class ServiceManager
    {
        /// <summary>
        /// Data folder of managers that were given none: Drarator in the user's application-data folder (%APPDATA%).
        /// </summary>
        public static string DefaultApplicationDataPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Drarator");

        /// <summary>
        /// The manager made last.
        /// </summary>
        public static ServiceManager SharedManager { get; protected set; }

        private string _applicationDataPath;
        private IConfigurationService _configurationService;
        private IContactService _contactService;
        private IHistoryService _historyService;
        private ISoundService _soundService;
        private Thread _uiThread;

        public ServiceManager() : this(null) { }

        public ServiceManager(string applicationDataPath)
        {
            _applicationDataPath = applicationDataPath;
            SharedManager = this;
        }

        public virtual string ApplicationDataPath
        {
            get => _applicationDataPath ?? DefaultApplicationDataPath;
            set => _applicationDataPath = value;
        }

        public virtual IConfigurationService ConfigurationService => Once(ref _configurationService, () => new ConfigurationService(this));
        public virtual IContactService ContactService => Once(ref _contactService, () => new ContactService(this));
        public virtual IHistoryService HistoryService => Once(ref _historyService, () => new HistoryService(this));
        public virtual ISoundService SoundService => Once(ref _soundService, () => new SoundService());

        /// <summary>
        /// Accounts, index-parallel to SipServiceCollection.
        /// </summary>
        public virtual List<IAccount> AccountServiceCollection { get; set; } = new List<IAccount>();
        public virtual List<ISipService> SipServiceCollection { get; set; } = new List<ISipService>();

        /// <summary>
        /// Dispatcher of the thread that called Start (null before).
        /// </summary>
        public virtual Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Context that service events raised on other threads are posted to (taken by Start).
        /// </summary>
        public SynchronizationContext UiContext { get; set; }

        /// <summary>
        /// Takes the calling thread as the UI thread and loads the local services.
        /// </summary>
        public virtual bool Start()
        {
            _uiThread = Thread.CurrentThread;
            UiContext = UiContext ?? SynchronizationContext.Current;
            try
            {
                TakeDispatcher();
            }
            catch (Exception)
            {
                /* no WPF here */
            }
            try
            {
                Directory.CreateDirectory(ApplicationDataPath);
                (ConfigurationService as LocalService)?.Load();
                (ContactService as LocalService)?.Load();
                (HistoryService as LocalService)?.Load();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Stops every SIP stack and writes the local services' files.
        /// </summary>
        public virtual bool Stop()
        {
            var ok = true;
            foreach (var sip in SipServiceCollection ?? new List<ISipService>())
            {
                try
                {
                    sip?.StopStack();
                }
                catch (Exception)
                {
                    ok = false;
                }
            }
            foreach (var service in new object[] { _configurationService, _contactService, _historyService })
            {
                ok &= (service as LocalService)?.Save() ?? true;
            }
            return ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TakeDispatcher()
        {
            if (Dispatcher == null)
            {
                Dispatcher = Dispatcher.CurrentDispatcher;
            }
        }

        /// <summary>
        /// Runs a handler now, or posts it to UiContext when called off the UI thread.
        /// </summary>
        internal void Raise(Action action)
        {
            var context = UiContext;
            if (context != null && _uiThread != null && Thread.CurrentThread != _uiThread)
            {
                context.Post(_ => action(), null);
            }
            else
            {
                action();
            }
        }

        private T Once<T>(ref T field, Func<T> make) where T : class
        {
            if (field == null)
            {
                Interlocked.CompareExchange(ref field, make(), null);
            }
            return field;
        }
    }

    /// <summary>
    /// Base of the services that keep a file in the data folder.
    /// </summary>
    public abstract class LocalService
    {
        private readonly ServiceManager _manager;
        protected readonly object Sync = new object();
        private bool _loaded;

        protected LocalService(ServiceManager manager) => _manager = manager;

        protected ServiceManager Manager => _manager;

        public string DataFolder => _manager?.ApplicationDataPath ?? ServiceManager.DefaultApplicationDataPath;

        protected abstract string FileName { get; }

        public string FilePath => Path.Combine(DataFolder, FileName);

        /// <summary>
        /// Reads the file (once; later calls do nothing).
        /// </summary>
        public void Load()
        {
            lock (Sync)
            {
                if (_loaded)
                {
                    return;
                }
                _loaded = true;
                Read(File.Exists(FilePath) ? FilePath : null);
            }
        }

        /// <summary>
        /// Writes the file; false when it could not be written.
        /// </summary>
        public bool Save()
        {
            lock (Sync)
            {
                if (!_loaded)
                {
                    return true;
                }
                try
                {
                    Directory.CreateDirectory(DataFolder);
                    var temp = FilePath + ".tmp";
                    Write(temp);
                    if (File.Exists(FilePath))
                    {
                        File.Delete(FilePath);
                    }
                    File.Move(temp, FilePath);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads the state from the file, or starts empty when path is null or the file is unreadable.
        /// </summary>
        protected abstract void Read(string path);

        protected abstract void Write(string path);

        /// <summary>
        /// What the serializer reads from the file; null when path is null or the file is unreadable.
        /// </summary>
        protected static object Deserialize(XmlSerializer serializer, string path)
        {
            if (path == null)
            {
                return null;
            }
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return serializer.Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler == null)
            {
                return;
            }
            if (_manager != null)
            {
                _manager.Raise(() => handler(this, args));
            }
            else
            {
                handler(this, args);
            }
        }
    }
}
