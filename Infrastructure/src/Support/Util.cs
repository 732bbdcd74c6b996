using System;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

namespace Infrastructure.Support
{
    public static class Util
    {
        public const string DefaultLanguage = "en-US";

        // GSM 03.38 default alphabet (and the extension table, whose characters count twice).
        private const string GsmBasic = "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
        private const string GsmExtended = "^{}\\[~]|€\f";

        public static bool IsNullOrWhiteSpace(string text) => string.IsNullOrWhiteSpace(text);

        /// <summary>
        /// True on Windows 7 (NT 6.1) or newer; false on other systems (no Core Audio there).
        /// </summary>
        public static bool IsWindows7OrNewer()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version >= new Version(6, 1);
        }

        /// <summary>
        /// The SMS counter shown under the input: characters used and the capacity of the SMS parts needed,
        /// e.g. "17/160", "170/306" (two parts). GSM text has 160 characters in one SMS and 153 per part
        /// after that; text with other characters (UCS-2) has 70 and 67.
        /// </summary>
        public static string GetNumberOfCharacters(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            bool gsm = text.All(c => GsmBasic.IndexOf(c) >= 0 || GsmExtended.IndexOf(c) >= 0);
            int length = gsm ? text.Sum(c => GsmExtended.IndexOf(c) >= 0 ? 2 : 1) : text.Length;
            int single = gsm ? 160 : 70;
            int perPart = gsm ? 153 : 67;
            if (length <= single)
            {
                return length + "/" + single;
            }
            int parts = (length + perPart - 1) / perPart;
            return length + "/" + (parts * perPart);
        }

        public static string ConvertToUnsecureString(SecureString secure)
        {
            if (secure == null)
            {
                return string.Empty;
            }
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.SecureStringToGlobalAllocUnicode(secure);
                return Marshal.PtrToStringUni(ptr) ?? string.Empty;
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(ptr);
                }
            }
        }

        /// <summary>
        /// MAC address of the first working non-loopback interface, as "AA:BB:CC:DD:EE:FF"; "" if none.
        /// </summary>
        public static string GetSystemMacAddress()
        {
            try
            {
                var nic = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                    .OrderByDescending(n => n.OperationalStatus == OperationalStatus.Up)
                    .FirstOrDefault(n => n.GetPhysicalAddress().GetAddressBytes().Length == 6);
                return nic == null ? string.Empty : FormatMac(nic.GetPhysicalAddress().GetAddressBytes());
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static string FormatMac(byte[] address)
            => address == null ? string.Empty : string.Join(":", address.Select(b => b.ToString("X2")));

        /// <summary>
        /// Applies the display language: the culture of <paramref name="cultureName"/> if the client offers it
        /// (Constants.Languages), else one of the same language, else en-US. Sets the UI and format culture of
        /// this thread and of new threads, and the culture the string resources use. Returns the culture applied.
        /// </summary>
        public static CultureInfo SetLanguage(string cultureName)
        {
            CultureInfo culture;
            try
            {
                culture = new CultureInfo(ChooseLanguage(cultureName, Constants.Languages));
            }
            catch (CultureNotFoundException)
            {
                culture = new CultureInfo(DefaultLanguage);
            }
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            embedded.Strings.Culture = culture;
            return culture;
        }

        /// <summary>
        /// Picks the offered culture name for a requested one. <paramref name="languages"/> is the '|'-separated
        /// list of offered names. An exact match (any letter case) wins, then the first offered culture of the
        /// same language ("de-AT" gives "de-DE"), then en-US (or the first offered name if en-US is not offered).
        /// </summary>
        public static string ChooseLanguage(string requested, string languages)
        {
            string[] offered = (languages ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            string fallback = offered.FirstOrDefault(l => l.Equals(DefaultLanguage, StringComparison.OrdinalIgnoreCase))
                              ?? offered.FirstOrDefault() ?? DefaultLanguage;
            if (string.IsNullOrWhiteSpace(requested))
            {
                return fallback;
            }
            requested = requested.Trim().Replace('_', '-');
            string exact = offered.FirstOrDefault(l => l.Equals(requested, StringComparison.OrdinalIgnoreCase));
            if (exact != null)
            {
                return exact;
            }
            string language = requested.Split('-')[0];
            string sameLanguage = offered.FirstOrDefault(l => l.Split('-')[0].Equals(language, StringComparison.OrdinalIgnoreCase));
            return sameLanguage ?? fallback;
        }
    }
}
