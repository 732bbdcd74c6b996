// Stand-in for the mutex and inter-process channel behind Microsoft.Shell.SingleInstance (no WPF types, so it runs under Mono too).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace Microsoft.Shell
{
    /// <summary>
    /// The first instance owns a named mutex and serves a named pipe; a later instance writes its
    /// arguments to that pipe, one per line, and closes it.
    /// </summary>
    internal sealed class SingleInstanceChannel : IDisposable
    {
        internal const int ConnectTimeoutMs = 1000;

        private readonly Mutex mutex;
        private readonly string pipeName;
        private Thread listener;
        private volatile bool closed;

        private SingleInstanceChannel(Mutex mutex, string pipeName)
        {
            this.mutex = mutex;
            this.pipeName = pipeName;
        }

        /// <summary>
        /// Key for both the mutex and the pipe; backslashes would mean a namespace to the OS.
        /// </summary>
        internal static string MakeKey(string uniqueName, string userName)
        {
            return ((uniqueName ?? "") + (userName ?? "")).Replace('\\', '_');
        }

        internal static string PipeName(string key) => key + ":SingleInstanceArgs";

        internal static IList<string> ArgsWithoutExe(string[] commandLineArgs)
        {
            var list = new List<string>();
            if (commandLineArgs == null)
            {
                return list;
            }
            for (int i = 1; i < commandLineArgs.Length; i++)
            {
                list.Add(commandLineArgs[i]);
            }
            return list;
        }

        /// <summary>
        /// The channel when this process is the first to claim the key; otherwise null.
        /// </summary>
        internal static SingleInstanceChannel TryClaim(string key)
        {
            var m = new Mutex(true, key, out bool createdNew);
            if (!createdNew)
            {
                m.Dispose();
                return null;
            }
            return new SingleInstanceChannel(m, PipeName(key));
        }

        /// <summary>
        /// Listens on a background thread; every connection's lines become one argument list
        /// handed to <paramref name="onArgs"/> on that thread.
        /// </summary>
        internal void StartListening(Action<IList<string>> onArgs)
        {
            if (onArgs == null)
            {
                throw new ArgumentNullException(nameof(onArgs));
            }
            if (listener != null)
            {
                return;
            }

            listener = new Thread(() => Listen(onArgs))
            {
                IsBackground = true,
                Name = "SingleInstance listener"
            };
            listener.Start();
        }

        private void Listen(Action<IList<string>> onArgs)
        {
            while (!closed)
            {
                IList<string> args;
                try
                {
                    using (var server = new NamedPipeServerStream(pipeName, PipeDirection.In, 1))
                    {
                        server.WaitForConnection();
                        args = ReadArgs(server);
                    }
                }
                catch (Exception)
                {
                    if (closed)
                    {
                        return;
                    }
                    // A broken connection loses that launch's arguments; wait briefly and serve again.
                    Thread.Sleep(100);
                    continue;
                }

                if (closed)
                {
                    return;
                }

                try
                {
                    onArgs(args);
                }
                catch (Exception)
                {
                    /* the receiver's failure must not stop the listener */
                }
            }
        }

        internal static IList<string> ReadArgs(Stream stream)
        {
            var args = new List<string>();
            using (var reader = new StreamReader(stream, new UTF8Encoding(false), false, 1024, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    args.Add(line);
                }
            }
            return args;
        }

        internal static void WriteArgs(Stream stream, IList<string> args)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))
            {
                writer.NewLine = "\n";
                if (args != null)
                {
                    foreach (string a in args)
                    {
                        writer.WriteLine(a ?? "");
                    }
                }
                writer.Flush();
            }
        }

        /// <summary>
        /// Sends the arguments to the first instance; false when none answers in time.
        /// </summary>
        internal static bool Send(string key, IList<string> args)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", PipeName(key), PipeDirection.Out))
                {
                    client.Connect(ConnectTimeoutMs);
                    WriteArgs(client, args);
                }
                return true;
            }
            catch (Exception ex) when (ex is TimeoutException || ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (closed)
            {
                return;
            }
            closed = true;

            // Wakes a listener blocked in WaitForConnection; it sees the flag and ends.
            if (listener != null && listener.IsAlive)
            {
                try
                {
                    using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                    {
                        client.Connect(200);
                    }
                }
                catch (Exception) { }
            }

            try
            {
                mutex.ReleaseMutex();
            }
            catch (ApplicationException)
            {
                /* released from a thread that does not own it */
            }
            mutex.Dispose();
        }
    }
}
