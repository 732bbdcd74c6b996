using System;
using System.Diagnostics;
using System.IO;

namespace Infrastructure.Support.Openvpn
{
    /// <summary>
    /// The provisioned VPN tunnel: runs openvpn.exe (next to the client) with a configuration file in the
    /// data folder. The tunnel is "establishing" from start until OpenVPN reports the initialization complete.
    /// </summary>
    public class OpenVpnManager
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(OpenVpnManager));
        public const string ReadyLine = "Initialization Sequence Completed";
        public static OpenVpnManager Instance { get; } = new OpenVpnManager();

        private readonly object _lock = new object();
        private Process _process;
        private bool _establishing;

        private OpenVpnManager() { }

        public bool IsEstablishing()
        {
            lock (_lock) return _establishing;
        }

        /// <summary>Starts the tunnel with the given OpenVPN configuration text; false if OpenVPN cannot be started.</summary>
        public bool EstablishTunnel(string configuration, string dataFolder)
        {
            ReleaseTunnel();
            try
            {
                string configFile = Path.Combine(dataFolder, "tunnel.ovpn");
                File.WriteAllText(configFile, configuration ?? string.Empty);
                var psi = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "openvpn.exe"),
                    "--config \"" + configFile + "\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                };
                var process = new Process { StartInfo = psi, EnableRaisingEvents = true };
                process.OutputDataReceived += (s, e) =>
                {
                    if (e.Data != null && e.Data.Contains(ReadyLine)) lock (_lock) _establishing = false;
                };
                process.Exited += (s, e) => { lock (_lock) _establishing = false; };
                lock (_lock)
                {
                    _establishing = true;
                    _process = process;
                }
                process.Start();
                process.BeginOutputReadLine();
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("EstablishTunnel: " + ex.Message);
                lock (_lock) _establishing = false;
                return false;
            }
        }

        /// <summary>Stops the tunnel this client started, if any.</summary>
        public void ReleaseTunnel()
        {
            Process process;
            lock (_lock)
            {
                process = _process;
                _process = null;
                _establishing = false;
            }
            if (process == null) return;
            try
            {
                if (!process.HasExited) process.Kill();
            }
            catch (Exception ex)
            {
                Log.Warn("ReleaseTunnel: " + ex.Message);
            }
            finally
            {
                process.Dispose();
            }
        }
    }
}
