/*
 * Turns the stored portal credentials into a browser login: ObtainWPToken posts them to
 * Constants.WPAuthUrl, ParseToken extracts the token from the reply, and openWPLink passes it
 * through BuildWPLink to Constants.WPLoginUrl before handing the link to the shell. Only the
 * logger is shared state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using log4net;

namespace Infrastructure.Support
{
    /// <summary>
    /// The provisioned web portal: trades the stored portal credentials for a temporary token at
    /// Constants.WPAuthUrl and opens Constants.WPLoginUrl with it in the browser.
    /// </summary>
    public static class WPClient
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WPClient));

        /// <summary>
        /// POSTs with Basic authentication; the answer is the token as plain text or as JSON {"token": "..."}. Null on any failure.
        /// </summary>
        public static string ObtainWPToken(string user, string password)
        {
            if (string.IsNullOrEmpty(Constants.WPAuthUrl))
            {
                return null;
            }
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(new Uri(Constants.WPAuthUrl));
                request.Method = "POST";
                // Five-second timeout, and a zero content length since the POST carries no body.
                request.Timeout = 5000;
                request.ContentLength = 0;
                // Basic credentials are the Base64 of the UTF-8 text "user:password"; a null part
                // is sent as empty.
                request.Headers[HttpRequestHeader.Authorization] = "Basic " +
                    Convert.ToBase64String(Encoding.UTF8.GetBytes((user ?? string.Empty) + ":" + (password ?? string.Empty)));
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream() ?? Stream.Null))
                {
                    // GetResponse throws for error statuses, which the catch turns into null;
                    // other non-200 successes also yield null.
                    return response.StatusCode == HttpStatusCode.OK ? ParseToken(reader.ReadToEnd()) : null;
                }
            }
            catch (Exception ex)
            {
                Log.Error("ObtainWPToken: " + ex.Message);
                return null;
            }
        }

        public static string ParseToken(string body)
        {
            if (string.IsNullOrWhiteSpace(body))
            {
                return null;
            }
            body = body.Trim();
            if (body.StartsWith("{"))
            {
                // Takes the first "token" string value without escaped quotes; an empty value
                // gives null, and a body not starting with '{' is returned trimmed as the token
                // itself.
                Match m = Regex.Match(body, "\"token\"\\s*:\\s*\"([^\"]*)\"");
                return m.Success && m.Groups[1].Value.Length > 0 ? m.Groups[1].Value : null;
            }
            return body;
        }

        public static void openWPLink(string token)
        {
            string link = BuildWPLink(Constants.WPLoginUrl, token);
            if (link != null)
            {
                Process.Start(link);
            }
        }

        public static string BuildWPLink(string loginUrl, string token)
        {
            if (string.IsNullOrEmpty(loginUrl))
            {
                return null;
            }
            return loginUrl + (loginUrl.Contains("?") ? "&" : "?") + "token=" + Uri.EscapeDataString(token ?? string.Empty);
        }
    }
}
