namespace Infrastructure.Support.Openvpn
{
    /// <summary>
    /// The provisioned VPN tunnel. Nothing in this client starts one, so none is ever being established,
    /// and releasing has nothing to stop.
    /// </summary>
    public class OpenVpnManager
    {
        public static OpenVpnManager Instance { get; } = new OpenVpnManager();

        private OpenVpnManager() { }

        public bool IsEstablishing() => false;

        public void ReleaseTunnel() { }
    }
}
