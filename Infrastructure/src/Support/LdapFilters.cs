/*
 * Turns the directory settings in Constants into LDAP query text and maps a returned entry back
 * into a Contact. ParseServer splits the configured address into host, port and SSL flag.
 * ExactFilter and SearchFilter build RFC 4515 filters from the attribute names in Constants,
 * reducing a SIP or tel URI to its number through NumberOf, escaping the value with Escape and
 * joining terms with Or. Attributes and ToContact use the same names. Constants is read on each
 * call, and attribute names left empty are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BogheCore.Model;

namespace Infrastructure.Support
{
    /// <summary>
    /// The corporate directory queries, free of the LDAP library: server address parsing, RFC 4515 filters on
    /// the provisioned attribute names (Constants), and mapping an entry's attributes to a Contact.
    /// </summary>
    public static class LdapFilters
    {
        /// <summary>
        /// "ldaps://dir.example:1636", "dir.example:389" or "dir.example" → host, port and SSL (ldaps:// or useSsl; 636 by default with SSL, else 389).
        /// </summary>
        public static (string Host, int Port, bool Ssl) ParseServer(string server, bool useSsl)
        {
            // A null server counts as empty. Trimming first lets the scheme test see the real
            // start of the text.
            string s = (server ?? string.Empty).Trim();
            bool ssl = useSsl;
            if (s.StartsWith("ldaps://", StringComparison.OrdinalIgnoreCase))
            {
                ssl = true;
                s = s.Substring(8);
            }
            else if (s.StartsWith("ldap://", StringComparison.OrdinalIgnoreCase))
            {
                s = s.Substring(7);
            }
            s = s.TrimEnd('/');
            // Anything after the first slash, such as a base DN path, is dropped. The trailing
            // slashes are trimmed first, so "dir.example/" keeps its whole host.
            int slash = s.IndexOf('/');
            if (slash >= 0)
            {
                s = s.Substring(0, slash);
            }
            int port = ssl ? 636 : 389;
            // The last colon marks the port, and colon > 0 requires a host before it. A port that
            // is not numeric or not positive stays in the host: "dir.example:abc" gives
            // ("dir.example:abc", 389).
            int colon = s.LastIndexOf(':');
            if (colon > 0 && int.TryParse(s.Substring(colon + 1), out int p) && p > 0)
            {
                port = p;
                s = s.Substring(0, colon);
            }
            return (s, port, ssl);
        }

        /// <summary>
        /// Escapes a value for an LDAP filter (RFC 4515): \ * ( ) and NUL.
        /// </summary>
        public static string Escape(string value)
        {
            // Each special character becomes a backslash and two hex digits: "a*b" gives "a\2ab".
            // All other characters pass through unchanged.
            var sb = new StringBuilder();
            foreach (char c in value ?? string.Empty)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The number in "sip:1234@host;user=phone" or "tel:1234" ("1234"); other text unchanged (trimmed).
        /// </summary>
        public static string NumberOf(string numberOrUri)
        {
            string s = (numberOrUri ?? string.Empty).Trim();
            foreach (string scheme in new[] { "sips:", "sip:", "tel:" })
            {
                // Only the first scheme that matches is removed, ignoring case.
                if (s.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
                {
                    s = s.Substring(scheme.Length);
                    break;
                }
            }
            // Cutting at the first '@' or ';' removes the host and the parameters:
            // "sip:1234@host;user=phone" gives "1234".
            int cut = s.IndexOfAny(new[] { '@', ';' });
            return (cut >= 0 ? s.Substring(0, cut) : s).Trim();
        }

        private static IEnumerable<string> NumberAttributes()
            => new[] { Constants.WorkNumber, Constants.ShortWorkNumber, Constants.PhoneNumber, Constants.ShortPhoneNumber }.Where(a => !string.IsNullOrEmpty(a));

        private static IEnumerable<string> NameAttributes()
            => new[] { Constants.DisplayName, Constants.FirstName, Constants.LastName, Constants.Mail }.Where(a => !string.IsNullOrEmpty(a));

        private static string Or(IEnumerable<string> terms)
        {
            var list = terms.ToList();
            // Returns null for no terms, a single term as it is, or "(|" with the terms joined and
            // a closing parenthesis.
            return list.Count == 0 ? null : list.Count == 1 ? list[0] : "(|" + string.Concat(list) + ")";
        }

        /// <summary>
        /// One person by number (work, short work, mobile, short mobile) or exact display name; null when nothing can be searched.
        /// </summary>
        public static string ExactFilter(string numberOrName)
        {
            string value = NumberOf(numberOrName);
            if (value.Length == 0)
            {
                return null;
            }
            string v = Escape(value);
            // The escaped value is matched exactly against each provisioned number attribute, and
            // the display name is added last.
            var terms = NumberAttributes().Select(a => "(" + a + "=" + v + ")").ToList();
            if (!string.IsNullOrEmpty(Constants.DisplayName))
            {
                terms.Add("(" + Constants.DisplayName + "=" + v + ")");
            }
            // Null when no number or display-name attribute is provisioned.
            return Or(terms);
        }

        /// <summary>
        /// People whose names, mail or numbers contain the text; everyone with a display name (or any entry) for empty text.
        /// </summary>
        public static string SearchFilter(string text)
        {
            string t = (text ?? string.Empty).Trim();
            if (t.Length == 0)
            {
                // Empty text lists every entry that has a display name, or every entry when no
                // display-name attribute is set.
                return string.IsNullOrEmpty(Constants.DisplayName) ? "(objectClass=*)" : "(" + Constants.DisplayName + "=*)";
            }
            string v = Escape(t);
            // Each term is a substring match, "attr=*value*". With Mail = "mail" as the only name
            // provisioned, "ann" gives "(mail=*ann*)". With no names at all, the null from Or
            // falls back to every entry.
            return Or(NameAttributes().Concat(NumberAttributes()).Select(a => "(" + a + "=*" + v + "*)")) ?? "(objectClass=*)";
        }

        /// <summary>
        /// Distinct removes repeats when two settings name the same attribute.
        /// </summary>
        public static string[] Attributes()
            => new[]
            {
                Constants.DisplayName, Constants.FirstName, Constants.LastName, Constants.MiddleName, Constants.Department,
                Constants.WorkNumber, Constants.ShortWorkNumber, Constants.PhoneNumber, Constants.ShortPhoneNumber,
                Constants.Mail, Constants.Title, Constants.Avatar, Constants.UniqueId, Constants.PresenceId
            }.Where(a => !string.IsNullOrEmpty(a)).Distinct().ToArray();

        /// <summary>
        /// A corporate contact from an entry: <paramref name="text"/> gives an attribute's text (or null), <paramref name="binary"/> its bytes.
        /// </summary>
        public static Contact ToContact(Func<string, string> text, Func<string, byte[]> binary)
        {
            // An attribute name left empty is never passed to the text accessor, and a null value
            // becomes "".
            string Get(string attribute) => string.IsNullOrEmpty(attribute) ? string.Empty : (text(attribute) ?? string.Empty);
            var contact = new Contact
            {
                DisplayFirstName = Get(Constants.FirstName),
                DisplayLastName = Get(Constants.LastName),
                DisplayMiddleName = Get(Constants.MiddleName),
                Department = Get(Constants.Department),
                Title = Get(Constants.Title),
                Work1Phone = Get(Constants.WorkNumber),
                Work1PhoneShort = Get(Constants.ShortWorkNumber),
                MobilePhone = Get(Constants.PhoneNumber),
                MobilePhoneShort = Get(Constants.ShortPhoneNumber),
                IsCorporate = true,
            };
            string display = Get(Constants.DisplayName);
            // Without a display name, the first and last names are joined, and Trim removes the
            // gap when one of them is missing.
            contact.DisplayName = display.Length > 0 ? display : (contact.DisplayFirstName + " " + contact.DisplayLastName).Trim();
            // The binary accessor is called only when an avatar attribute is configured. Non-empty
            // bytes are stored as Base64 text.
            byte[] avatar = string.IsNullOrEmpty(Constants.Avatar) ? null : binary(Constants.Avatar);
            if (avatar != null && avatar.Length > 0)
            {
                contact.Avatar = Convert.ToBase64String(avatar);
            }
            contact.UniqueId = Get(Constants.UniqueId);
            contact.PresenceId = Get(Constants.PresenceId);
            contact.ContactType = "Corporate";
            contact.UriStringWork = SipUri(contact.Work1Phone);
            contact.UriStringWorkShort = SipUri(contact.Work1PhoneShort);
            contact.UriStringMobile = SipUri(contact.MobilePhone);
            contact.UriStringMobileShort = SipUri(contact.MobilePhoneShort);
            return contact;
        }

        /// <summary>
        /// "sip:number@RegistrarHost", or "" for no number.
        /// </summary>
        public static string SipUri(string number)
        {
            // Spaces are removed, so "12 34" gives "sip:1234@" followed by RegistrarHost.
            string n = (number ?? string.Empty).Trim().Replace(" ", string.Empty);
            return n.Length == 0 ? string.Empty : "sip:" + n + "@" + Constants.RegistrarHost;
        }
    }
}
