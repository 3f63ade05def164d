using System;
using System.Net;

namespace CyneRex.HttpServer
{
    /// <summary>
    /// A request the HttpServer received, with the response that answers it.
    /// </summary>
    public class HttpRequest
    {
        public HttpRequest(string method, Uri uri, WebHeaderCollection headers, HttpResponse response)
        {
            Method = method;
            Uri = uri;
            Headers = headers;
            Response = response;
        }

        public string Method { get; }

        public Uri Uri { get; }

        public WebHeaderCollection Headers { get; }

        public HttpResponse Response { get; }
    }
}
