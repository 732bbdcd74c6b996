// Stand-in for the SIP client core (BogheCore), written for this project: URI, string, resource, encryption and time helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using BogheCore.Services.Impl;

namespace BogheCore.Utils
{
    public static class UriUtils
    {
        private static readonly Regex SipUri = new Regex(@"^(sips?|tel):[^\s@]+(@[^\s@;>]+)?(;[^\s]*)?$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Host used to make a SIP URI from a bare number; when unset, the realm of the first started SIP service.
        /// </summary>
        public static string DefaultRealm { get; set; }

        public static ServiceManager ServiceManager => ServiceManager.SharedManager;

        /// <summary>
        /// Case-insensitive pattern that finds the search text anywhere (an empty text matches everything).
        /// </summary>
        public static Regex MakeRegexName(string text) =>
            new Regex(Regex.Escape((text ?? string.Empty).Trim()), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// A SIP URI for a number, user@host or URI: "0123 45" → "sip:012345@realm", "bob@host" → "sip:bob@host";
        /// "" when it can't be made (empty, or a bare number with no realm known).
        /// </summary>
        public static string GetValidSipUri(string numberOrUri)
        {
            var text = (numberOrUri ?? string.Empty).Trim().Trim('<', '>');
            if (text.Length == 0)
            {
                return string.Empty;
            }
            if (!Regex.IsMatch(text, "^(sips?|tel):", RegexOptions.IgnoreCase))
            {
                if (text.Contains("@"))
                {
                    text = "sip:" + text;
                }
                else
                {
                    var user = IsPhoneNumber(text) ? NormalizeNumber(text) : text;
                    var realm = DefaultRealm ?? RealmOfFirstService();
                    if (string.IsNullOrEmpty(realm) || user.Length == 0 || user.Any(char.IsWhiteSpace))
                    {
                        return string.Empty;
                    }
                    text = "sip:" + user + "@" + realm;
                }
            }
            return SipUri.IsMatch(text) ? text : string.Empty;
        }

        /// <summary>
        /// User part of a URI ("\"Bob\" &lt;sip:12@host;x&gt;" → "12", "tel:+12" → "+12"); the text itself when it is no URI; "" for null.
        /// </summary>
        public static string GetNumberFromUri(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return string.Empty;
            }
            var text = uri.Trim();
            var lt = text.IndexOf('<');
            if (lt >= 0)
            {
                text = text.Substring(lt + 1).TrimEnd('>');
            }
            var colon = text.IndexOf(':');
            if (colon >= 0 && Regex.IsMatch(text, "^(sips?|tel):", RegexOptions.IgnoreCase))
            {
                text = text.Substring(colon + 1);
            }
            var end = text.IndexOfAny(new[] { '@', ';', '>', '?' });
            return (end >= 0 ? text.Substring(0, end) : text).Trim();
        }

        /// <summary>
        /// Name of the party: the display name of a matching contact, else its number.
        /// </summary>
        public static string GetNameFromUri(string uri)
        {
            var contacts = ServiceManager?.ContactService;
            var contact = contacts?.CorporateContactFindUris(uri) ?? contacts?.ContactFind(uri);
            return !string.IsNullOrEmpty(contact?.DisplayName) ? contact.DisplayName : GetNumberFromUri(uri);
        }

        /// <summary>
        /// Phone number without spaces, dashes, dots or brackets ("+1 (23) 4-5" → "+12345").
        /// </summary>
        public static string NormalizeNumber(string number) =>
            new string((number ?? string.Empty).Where(c => !char.IsWhiteSpace(c) && "-.()/".IndexOf(c) < 0).ToArray());

        private static bool IsPhoneNumber(string text) => Regex.IsMatch(text, @"^\+?[\d\s\-.()/*#]+$");

        private static string RealmOfFirstService()
        {
            var services = ServiceManager?.SipServiceCollection;
            var identity = services?.Select(s => s?.DefaultIdentity).FirstOrDefault(i => !string.IsNullOrEmpty(i) && i.Contains("@"));
            return identity?.Substring(identity.IndexOf('@') + 1);
        }
    }

    public static class StringUtils
    {
        public const string Separator = ",";

        /// <summary>
        /// Items joined by ","; "" for null or empty.
        /// </summary>
        public static string GetStringFromList(List<string> list) =>
            list == null ? string.Empty : string.Join(Separator, list.Where(s => s != null).Select(s => s.Trim()));

        /// <summary>
        /// Reverse of GetStringFromList: items split at "," and trimmed, empty ones dropped.
        /// </summary>
        public static List<string> GetListFromString(string text) =>
            (text ?? string.Empty).Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim()).Where(s => s.Length > 0).ToList();

        public static List<string> GetNumbersFromUris(List<string> uris) =>
            (uris ?? new List<string>()).Select(UriUtils.GetNumberFromUri).ToList();

        /// <summary>
        /// Media names joined by "," (e.g. "AudioVideo,Sms").
        /// </summary>
        public static string GetStringFromMediaTypeList(List<MediaType> list) =>
            GetStringFromList((list ?? new List<MediaType>()).Select(m => m.ToString()).ToList());

        /// <summary>
        /// Reverse of GetStringFromMediaTypeList; unknown names are skipped.
        /// </summary>
        public static List<MediaType> GetMediaTypeListFromString(string text) =>
            GetListFromString(text).Select(s => Enum.TryParse(s, true, out MediaType m) ? (MediaType?)m : null)
                .Where(m => m.HasValue).Select(m => m.Value).ToList();
    }

    public static class ResourceUtils
    {
        /// <summary>
        /// Text for key from the resource table named baseName ("Strings" finds "…Strings.resources" in any loaded
        /// assembly), in the current UI culture; the key itself when there is none.
        /// </summary>
        public static string GetString(string baseName, string key)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }
                string[] names;
                try
                {
                    names = assembly.GetManifestResourceNames();
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (var name in names.Where(n => n == baseName + ".resources" || n.EndsWith("." + baseName + ".resources")))
                {
                    try
                    {
                        var text = new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly).GetString(key, CultureInfo.CurrentUICulture);
                        if (text != null)
                        {
                            return text;
                        }
                    }
                    catch (Exception)
                    {
                        /* not a readable table */
                    }
                }
            }
            return key;
        }
    }

    /// <summary>
    /// DES encryption of XML files with an 8-character key (key and IV are the key's bytes).
    /// </summary>
    public static class EncryptionUtils
    {
        private static DES MakeDes(string key)
        {
            var bytes = Encoding.ASCII.GetBytes(key ?? string.Empty);
            if (bytes.Length != 8)
            {
                throw new ArgumentException("The key must have 8 characters.", nameof(key));
            }
            var des = DES.Create();
            des.Key = bytes;
            des.IV = bytes;
            return des;
        }

        /// <summary>
        /// Stream that reads the decrypted content of input (closing it closes input).
        /// </summary>
        public static Stream GetDecryptedXmlStream(Stream input, string key) =>
            new CryptoStream(input, MakeDes(key).CreateDecryptor(), CryptoStreamMode.Read);

        /// <summary>
        /// Stream whose writes go encrypted into the file (created or overwritten); close it to finish the file.
        /// </summary>
        public static Stream GetEncryptedXmlStream(string filePath, string key)
        {
            var des = MakeDes(key);
            var folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return new CryptoStream(new FileStream(filePath, FileMode.Create, FileAccess.Write), des.CreateEncryptor(), CryptoStreamMode.Write);
        }
    }

    /// <summary>
    /// Short English texts for how long ago something happened.
    /// </summary>
    public static class PrettyTime
    {
        /// <summary>
        /// "just now", "5 minutes ago", "2 hours ago", "yesterday", "3 days ago", or the date; "" for an unset time.
        /// </summary>
        public static string GetStringTimeAgo(DateTime time)
        {
            if (time == default(DateTime))
            {
                return string.Empty;
            }
            var span = DateTime.Now - time;
            if (span < TimeSpan.FromMinutes(1))
            {
                return "just now";
            }
            if (span < TimeSpan.FromHours(1))
            {
                return Plural((int)span.TotalMinutes, "minute") + " ago";
            }
            if (span < TimeSpan.FromDays(1))
            {
                return Plural((int)span.TotalHours, "hour") + " ago";
            }
            if (span < TimeSpan.FromDays(2))
            {
                return "yesterday";
            }
            if (span < TimeSpan.FromDays(7))
            {
                return Plural((int)span.TotalDays, "day") + " ago";
            }
            return time.ToString("d", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Time of a message: the clock time today, "Yesterday HH:mm", or the date and time.
        /// </summary>
        public static string GetStringTimeAgoForMessage(DateTime time)
        {
            var culture = CultureInfo.CurrentCulture;
            var today = DateTime.Today;
            if (time.Date == today)
            {
                return time.ToString("t", culture);
            }
            if (time.Date == today.AddDays(-1))
            {
                return "Yesterday " + time.ToString("t", culture);
            }
            return time.ToString("g", culture);
        }

        private static string Plural(int n, string unit) => n + " " + unit + (n == 1 ? string.Empty : "s");
    }
}
