// Stand-in for the installer's licence and sale web service, a sign-in service that can't be had:
// it listens on 127.0.0.1 at the port given on its command line and refuses every request in the
// XML <Response> form SupportLib.WebServiceFunctions parses. A GET answers 200, so the client
// takes the server as available.
using System;
using System.IO;
using System.Net;
using System.Security;

namespace LicenceServer
{
    public static class Program
    {
        /// <summary>
        /// The refusal: the error the client maps to ErrCode.NoSuchProduct ("the product is not
        /// bought").
        /// </summary>
        public const string Refusal = "nosuchproduct";

        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", int.Parse(args[0])));
            listener.Start();
            Console.WriteLine("Licence server stand-in on " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string body = "<html><body>Licence service</body></html>";
            if (context.Request.HttpMethod == "POST")
            {
                using (var reader = new StreamReader(context.Request.InputStream))
                    reader.ReadToEnd();
                string method = context.Request.Url.Segments[context.Request.Url.Segments.Length - 1];
                body = "<Response>" + SecurityElement.Escape(RefusalFor(method)) + "</Response>";
                Console.WriteLine("Refused " + method);
            }
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Replies that carry signed data on success (sales, licence files, keys) answer with the
        /// error prefix the client checks first and the sale list's error element; the others
        /// answer "0:" and the error.
        /// </summary>
        private static string RefusalFor(string method)
        {
            switch (method)
            {
                case "GetSaleForUser":
                case "DownloadLiscenseFiles":
                case "GetProxifierLicenseKey":
                    return "Error<response error_code=\"" + Refusal + "\" />";
                default:
                    return "0:" + Refusal;
            }
        }
    }
}
