using System;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using BogheCore.Model;
using log4net;

namespace Infrastructure.Support
{
    /// <summary>
    /// A connection to the provisioned corporate directory (Constants.Server, UserName, UserPassword, BaseDn,
    /// MaxHits, UseSsl) through System.DirectoryServices.Protocols. Failures are logged; the connection then
    /// reports not connected and lookups return nothing.
    /// </summary>
    public class LdapConnect
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LdapConnect));
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        private LdapConnection _connection;
        private bool _connected;

        public LdapConnect() : this(true) { }

        public LdapConnect(bool connectNow)
        {
            if (connectNow)
            {
                ConnectLdap();
            }
        }

        /// <summary>
        /// Connects and binds (anonymously when no user is provisioned); true on success.
        /// </summary>
        public bool ConnectLdap()
        {
            CloseConnection();
            if (string.IsNullOrWhiteSpace(Constants.Server))
            {
                return false;
            }
            try
            {
                var (host, port, ssl) = LdapFilters.ParseServer(Constants.Server, Constants.UseSsl);
                var connection = new LdapConnection(new LdapDirectoryIdentifier(host, port))
                {
                    AuthType = string.IsNullOrEmpty(Constants.UserName) ? AuthType.Anonymous : AuthType.Basic,
                    Timeout = Timeout
                };
                connection.SessionOptions.ProtocolVersion = 3;
                if (ssl)
                {
                    connection.SessionOptions.SecureSocketLayer = true;
                    if (!Constants.CheckCertificates)
                    {
                        connection.SessionOptions.VerifyServerCertificate = (c, cert) => true;
                    }
                }
                if (string.IsNullOrEmpty(Constants.UserName))
                {
                    connection.Bind();
                }
                else
                {
                    connection.Bind(new NetworkCredential(Constants.UserName, Constants.UserPassword));
                }
                _connection = connection;
                _connected = true;
            }
            catch (Exception ex)
            {
                Log.Error("ConnectLdap: " + ex.Message);
                _connected = false;
            }
            return _connected;
        }

        public bool IsConnected() => _connected && _connection != null;

        /// <summary>
        /// The person with this number (or URI, or exact display name); null when not found.
        /// </summary>
        public Contact GetContact(string numberOrName)
        {
            string filter = LdapFilters.ExactFilter(numberOrName);
            return filter == null ? null : Search(filter, 1).FirstOrDefault();
        }

        /// <summary>
        /// Up to Constants.MaxHits people matching the search text.
        /// </summary>
        public MyObservableCollection<Contact> GetContactsList(string search)
        {
            var result = new MyObservableCollection<Contact>();
            foreach (Contact c in Search(LdapFilters.SearchFilter(search), Math.Max(1, Constants.MaxHits)))
            {
                result.Add(c);
            }
            return result;
        }

        public void CloseConnection()
        {
            _connected = false;
            try
            {
                _connection?.Dispose();
            }
            catch (Exception) { }
            _connection = null;
        }

        private Contact[] Search(string filter, int limit)
        {
            if (!IsConnected())
            {
                return new Contact[0];
            }
            try
            {
                var request = new SearchRequest(Constants.BaseDn, filter, SearchScope.Subtree, LdapFilters.Attributes()) { SizeLimit = limit };
                var response = (SearchResponse)_connection.SendRequest(request, Timeout);
                return response.Entries.Cast<SearchResultEntry>().Select(ToContact).ToArray();
            }
            catch (DirectoryOperationException ex) when (ex.Response is SearchResponse partial && ex.Response.ResultCode == ResultCode.SizeLimitExceeded)
            {
                return partial.Entries.Cast<SearchResultEntry>().Select(ToContact).ToArray();
            }
            catch (Exception ex)
            {
                Log.Error("LDAP search " + filter + ": " + ex.Message);
                return new Contact[0];
            }
        }

        private static Contact ToContact(SearchResultEntry entry)
        {
            return LdapFilters.ToContact(
                name => entry.Attributes.Contains(name) && entry.Attributes[name].Count > 0 ? entry.Attributes[name][0] as string ?? ToText(entry.Attributes[name][0]) : null,
                name => entry.Attributes.Contains(name) && entry.Attributes[name].Count > 0 ? entry.Attributes[name].GetValues(typeof(byte[]))[0] as byte[] : null);
        }

        private static string ToText(object value) => value is byte[] bytes ? System.Text.Encoding.UTF8.GetString(bytes) : value?.ToString();
    }
}
