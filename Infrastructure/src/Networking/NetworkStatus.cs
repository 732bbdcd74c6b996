/*
 * Reports whether any network is available and whether a cellular interface is up, answering false
 * whenever the system query throws.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Infrastructure.Networking
{
    public static class NetworkStatus
    {
        public static bool IsAvailable
        {
            get
            {
                try
                {
                    return NetworkInterface.GetIsNetworkAvailable();
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True when a mobile broadband (cellular) connection, such as a USB dongle, is up.
        /// </summary>
        public static bool IsThereADongle()
        {
            try
            {
                // Only interfaces that are up count; a cellular interface that is down is ignored.
                return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && IsCellular(n.NetworkInterfaceType, n.Description));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Cellular means a Wwanpp or Wwanpp2 type, or a description containing "Mobile Broadband"
        /// in any case; an Ethernet-typed adapter described as "Generic mobile broadband adapter"
        /// therefore counts, and a null description is treated as empty.
        /// </summary>
        public static bool IsCellular(NetworkInterfaceType type, string description)
            => type == NetworkInterfaceType.Wwanpp || type == NetworkInterfaceType.Wwanpp2
               || (description ?? string.Empty).IndexOf("Mobile Broadband", StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
