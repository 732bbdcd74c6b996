// Stand-in for the IDMS provisioning (sign-in) server, written for this project: it answers the
// client's provisioning POST on loopback and makes no licence decision.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace IdmsServer
{
    /// <summary>
    /// Answers every POST with the provisioning document when the Basic credentials match the
    /// configured user, with 401 "Unauthorized" when they don't, and with an error document
    /// (the shape the client's Parse.ParseErrors reads) when an error text is configured.
    /// </summary>
    public class StandInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _user, _password, _document;

        /// <summary>
        /// Error description answered with 403 instead of the document; null for none.
        /// </summary>
        public string Error { get; set; }

        public string LastRequest { get; private set; }

        public StandInServer(string prefix, string user, string password, string document)
        {
            _user = user;
            _password = password;
            _document = document;
            _listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    LastRequest = reader.ReadToEnd();
                }
                var (status, body) = Answer(context.Request.HttpMethod, context.Request.Headers["Authorization"]);
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/xml";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private (int, string) Answer(string method, string authorization)
        {
            if (method != "POST")
            {
                return (404, "Not Found");
            }
            var expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(_user + ":" + _password));
            if (authorization != expected)
            {
                return (401, "Unauthorized");
            }
            if (Error != null)
            {
                return (403, "<?xml version=\"1.0\" encoding=\"utf-8\"?><dmsresponse><error description=\"" +
                    System.Security.SecurityElement.Escape(Error) + "\"/></dmsresponse>");
            }
            return (200, _document);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    public static class Program
    {
        /// <summary>
        /// IdmsServer PORT USER PASSWORD DOCUMENT.xml [ERROR-TEXT]: serves on
        /// http://127.0.0.1:PORT/ until Enter is pressed.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: IdmsServer PORT USER PASSWORD DOCUMENT.xml [ERROR-TEXT]");
                return 2;
            }
            var prefix = "http://127.0.0.1:" + args[0] + "/";
            using (var server = new StandInServer(prefix, args[1], args[2], File.ReadAllText(args[3])))
            {
                server.Error = args.Length > 4 ? args[4] : null;
                server.Start();
                Console.WriteLine("IDMS stand-in listening on " + prefix + " (Enter stops it)");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
