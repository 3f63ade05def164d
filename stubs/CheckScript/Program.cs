// Stand-in for the proxy check script (proxy.php) and the ban page, servers that can't be had: it
// listens on 127.0.0.1 at the port given on its command line and answers as the checking worker
// (ProxyStateContainer.Analize) expects. /ban answers as a search page that bans the addresses
// listed after the port; every other path answers with the script's echo of the caller's address
// and of the referer, cookie, POST data and proxy headers its request carried.
// Usage: CheckScript.exe <port> [banned address ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace CheckScript
{
    public static class Program
    {
        /// <summary>
        /// Headers a proxy adds to the requests it forwards, shown with the proxy_header marker.
        /// </summary>
        private static readonly string[] ProxyHeaders =
        {
            "Via", "X-Forwarded-For", "Forwarded", "Forwarded-For", "X-Forwarded", "Client-IP", "X-Client-IP",
            "X-Real-IP", "X-Cluster-Client-IP", "X-Originating-IP", "X-Proxy-ID", "Proxy-Connection", "X-Tinyproxy"
        };

        private static HashSet<string> _banned;

        public static void Main(string[] args)
        {
            _banned = new HashSet<string>(args.Skip(1));
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", int.Parse(args[0])));
            listener.Start();
            Console.WriteLine("Check script stand-in on " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            try
            {
                HttpListenerRequest request = context.Request;
                string caller = request.RemoteEndPoint.Address.ToString();
                string body;
                if (request.Url.AbsolutePath.TrimEnd('/') == "/ban")
                {
                    bool banned = _banned.Contains(caller);
                    context.Response.AddHeader("X-Check", banned ? "ban_header" : "allowed_header");
                    body = banned ? "<p>ban_body</p>" : "<p>results</p>";
                }
                else
                {
                    body = Echo(request, caller);
                }

                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
        }

        private static string Echo(HttpListenerRequest request, string caller)
        {
            var echo = new StringBuilder("REMOTE_ADDR=" + caller + "\n");
            if (request.Headers["Referer"] != null)
                echo.Append("HTTP_REFERER=" + request.Headers["Referer"] + "\n");
            if (request.Headers["Cookie"] != null)
                echo.Append("Set-Cookie: " + request.Headers["Cookie"] + "\n");
            if (request.HttpMethod == "POST")
            {
                using (var reader = new StreamReader(request.InputStream))
                {
                    string posted = reader.ReadToEnd();
                    if (posted.Length > 0)
                        echo.Append("post_marker POST=" + posted + "\n");
                }
            }

            foreach (string name in ProxyHeaders.Where(n => request.Headers[n] != null))
                echo.Append("proxy_header HTTP_" + name.ToUpperInvariant().Replace('-', '_') + "=" + request.Headers[name] + "\n");
            return echo.ToString();
        }
    }
}
