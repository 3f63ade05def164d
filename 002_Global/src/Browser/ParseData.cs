using CyneRex.InterfacesLibrary.Enums.Http;
using CyneRex.InterfacesLibrary.ProjectModel;
using Global.Network;

namespace Global.Browser
{
    /// <summary>
    /// One HTTP request as the request engines (CommonTypes.ResourceExecutor) execute it, and the
    /// state they leave on it (IsAborted).
    /// </summary>
    public class ParseData
    {
        public string TargetAddress { get; set; }

        public HttpMethod HttpMethod { get; set; }

        /// <summary>
        /// What comes back, one of the DownloadType values (1 to 5); the body by default.
        /// </summary>
        public int Responce { get; set; } = DownloadType.Text;

        /// <summary>
        /// Milliseconds.
        /// </summary>
        public int Timeout { get; set; } = 30000;

        /// <summary>
        /// Keeps this request out of the traffic monitor's request/response events.
        /// </summary>
        public bool IgnoreObserverEvents { get; set; }

        /// <summary>
        /// No proxy when empty.
        /// </summary>
        public string ProxyAddress { get; set; }

        public int ProxyPort { get; set; }

        public ProxyProtocolV4 ProxyProtocol { get; set; }

        public bool ProxyRequiresAuthorization { get; set; }

        public string ProxyLogin { get; set; }

        public string ProxyPassword { get; set; }

        /// <summary>
        /// The engine; CustomClient leaves it to the ZenviRex/Http/ZenvalorClient setting.
        /// </summary>
        public HttpClientSettings HttpClientSetting { get; set; } = HttpClientSettings.CustomClient;

        /// <summary>
        /// May hold further header lines after the first line.
        /// </summary>
        public string UserAgent { get; set; }

        /// <summary>
        /// "Name: value" lines, sent in this order.
        /// </summary>
        public string[] AdditionalHeaders { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Sent instead of Content when set.
        /// </summary>
        public byte[] BytesContent { get; set; }

        public string ContentPostingType { get; set; } = "application/x-www-form-urlencoded";

        /// <summary>
        /// Cookies sent with the request; the response's cookies are added to it.
        /// </summary>
        public ICookieContainer CookieContainer { get; set; }

        /// <summary>
        /// "name=value; name2=value2" sent to every domain when no CookieContainer is given.
        /// </summary>
        public string Cookies { get; set; }

        public string CookieFile { get; set; }

        /// <summary>
        /// Charset of the request body; UTF-8 when empty.
        /// </summary>
        public string Encoding { get; set; }

        /// <summary>
        /// Most redirects followed; none when zero or less.
        /// </summary>
        public int RedirectCount { get; set; } = 10;

        public bool UseRedirect { get; set; } = true;

        /// <summary>
        /// Sends the path and query as written instead of in the form Uri normalises them to.
        /// </summary>
        public bool UseOriginalUrl { get; set; }

        /// <summary>
        /// Folder of the files saved by the modes 4 and 5; the temporary folder when empty.
        /// </summary>
        public string DownloadsPath { get; set; }

        /// <summary>
        /// Sends no Accept, Accept-Encoding and Accept-Language headers of its own.
        /// </summary>
        public bool RemoveDefaultHeaders { get; set; }

        public bool NeedReturnResultBytes { get; set; }

        public bool NeedReturnResultCookie { get; set; }

        /// <summary>
        /// Largest response body in bytes; no limit when zero or less.
        /// </summary>
        public int MaxContentLength { get; set; }

        /// <summary>
        /// Set by the engine when the request timed out.
        /// </summary>
        public bool IsAborted { get; set; }
    }
}
