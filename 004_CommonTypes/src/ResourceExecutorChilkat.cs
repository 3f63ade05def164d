using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommonTypes.Helpers;
using CyneRex.InterfacesLibrary.ProjectModel;
using Global.Browser;
using Global.FileSystem;
using Global.Network;
using NLog;

namespace CommonTypes
{
    /// <summary>
    /// The request engine on Chilkat.Http, whose clients come from HttpConnectionPoolChilkat. It
    /// fills the outputs as ResourceExecutorZenvalorLib does.
    /// </summary>
    public class ResourceExecutorChilkat : IResourceExecutor
    {
        public static readonly ResourceExecutorChilkat Instance = new ResourceExecutorChilkat();

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private static readonly FileHelper FileHelper = new FileHelper();

        private ResourceExecutorChilkat()
        {
        }

        /// <summary>
        /// With needThread the request runs on its own thread while this one waits, pumping
        /// window messages when needDoEvents is set; checkFunc returning true stops the wait and
        /// leaves the outputs empty.
        /// </summary>
        public void DownloadDirectly(ParseData data, out string result, out byte[] bytes, out int respCode, out bool timeoutExpired,
            out string cookie, out string error, bool needThread = false, bool needDoEvents = false, Func<bool> checkFunc = null,
            bool useLegacyMultipartHandler = true)
        {
            Outcome outcome = null;
            try
            {
                if (needThread)
                {
                    var thread = new Thread(() => outcome = Execute(data)) { IsBackground = true };
                    thread.Start();
                    while (thread.IsAlive)
                    {
                        Thread.Sleep(needDoEvents ? 50 : 15);
                        if (needDoEvents)
                            Application.DoEvents();
                        if (checkFunc != null && checkFunc())
                            break;
                    }
                }
                else
                {
                    outcome = Execute(data);
                }
            }
            catch (Exception e)
            {
                outcome = new Outcome { Error = e.Message };
            }

            outcome = outcome ?? new Outcome { Error = "The request was stopped." };
            result = outcome.Result ?? string.Empty;
            bytes = outcome.Bytes;
            respCode = outcome.Code;
            timeoutExpired = data.IsAborted;
            cookie = outcome.Result == null ? string.Empty : data.NeedReturnResultCookie ? outcome.Cookie : null;
            error = outcome.Error ?? string.Empty;
        }

        private Outcome Execute(ParseData data)
        {
            data.IsAborted = false;
            var http = HttpConnectionPoolChilkat.Instance.GetHttp(data);
            string tmpPath = null;
            try
            {
                var url = data.TargetAddress;
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !uri.Scheme.StartsWith("http"))
                    uri = new Uri("http://" + url);

                Configure(http, data, uri);
                if (data.Responce == 4 || data.Responce == 5)
                    http.StreamResponseBodyPath = tmpPath = FileHelper.CreatePath(Path.Combine(DownloadsFolder(data), Path.GetRandomFileName() + ".download"), DownloadsFolder(data), "RDSync");

                var method = data.HttpMethod.ToString();
                var hasBody = data.HttpMethod == CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.POST ||
                              data.HttpMethod == CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.PUT ||
                              data.HttpMethod == CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.PATCH ||
                              data.HttpMethod == CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.DELETE &&
                              (!string.IsNullOrEmpty(data.Content) || data.BytesContent?.Length > 0);
                var response = hasBody
                    ? http.HttpBinary(method, uri.AbsoluteUri, data.BytesContent ?? BodyEncoding(data).GetBytes(data.Content ?? string.Empty), data.ContentPostingType)
                    : http.HttpNoBody(method, uri.AbsoluteUri);
                if (response == null)
                {
                    data.IsAborted = http.LastRequestTimedOut;
                    Log.Trace($"ResourceExecutorChilkat: {uri} failed: {http.LastErrorText}");
                    return new Outcome { Error = http.LastErrorText };
                }

                var header = response.StatusLine + "\r\n" + response.Header;
                var headerLines = response.Header.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                var newCookies = new CookieContainerBase().ParseHeaders(headerLines, uri.AbsoluteUri).ToList();
                data.CookieContainer?.Add(newCookies);

                var content = new ByteArrayContent(response.Body);
                if (MediaTypeHeaderValue.TryParse(response.GetHeaderField("Content-Type"), out var contentType))
                    content.Headers.ContentType = contentType;
                var text = EncodingHelper.ReadAsString(content);
                var path = tmpPath == null ? null : FileHelper.CreatePath(Path.Combine(DownloadsFolder(data), FileName(uri)), DownloadsFolder(data), "RDSync");
                if (path != null)
                    File.Move(tmpPath, path);

                var outcome = new Outcome
                {
                    Code = response.StatusCode,
                    Cookie = string.Join("; ", newCookies.Select(c => c.Name + "=" + c.Value)),
                    Bytes = response.Body
                };
                var headerBytes = Encoding.UTF8.GetBytes(header);
                switch (data.Responce)
                {
                    case 2:
                        outcome.Result = header;
                        outcome.Bytes = headerBytes;
                        break;
                    case 3:
                        outcome.Result = header + "\r\n" + text;
                        outcome.Bytes = headerBytes.Concat(Encoding.ASCII.GetBytes("\r\n")).Concat(response.Body).ToArray();
                        break;
                    case 4:
                        outcome.Result = path;
                        break;
                    case 5:
                        outcome.Result = header + "\r\n" + path;
                        outcome.Bytes = headerBytes;
                        break;
                    default:
                        outcome.Result = text;
                        break;
                }

                if (!data.NeedReturnResultBytes)
                    outcome.Bytes = null;
                return outcome;
            }
            catch (Exception e)
            {
                Log.Warn(e.ToString());
                return new Outcome { Error = e.Message };
            }
            finally
            {
                HttpConnectionPoolChilkat.Instance.ReturnHttp(http, data);
                if (tmpPath != null && File.Exists(tmpPath))
                    File.Delete(tmpPath);
            }
        }

        /// <summary>
        /// Sets the pooled client up for this request: proxy, timeouts, redirects, size cap, and
        /// headers (a multi-line user agent carries extra header lines, as in the ZenvalorLib
        /// engine; the caller's headers win over them and over the default Accept headers).
        /// </summary>
        private static void Configure(Chilkat.Http http, ParseData data, Uri uri)
        {
            var hasProxy = !string.IsNullOrEmpty(data.ProxyAddress);
            var isSocks = hasProxy && data.ProxyProtocol != ProxyProtocolV4.Http;
            var login = data.ProxyRequiresAuthorization ? data.ProxyLogin : null;
            var password = data.ProxyRequiresAuthorization ? data.ProxyPassword : null;
            http.ProxyDomain = hasProxy && !isSocks ? data.ProxyAddress : null;
            http.ProxyPort = data.ProxyPort;
            http.ProxyLogin = isSocks ? null : login;
            http.ProxyPassword = isSocks ? null : password;
            http.SocksHostname = isSocks ? data.ProxyAddress : null;
            http.SocksPort = data.ProxyPort;
            http.SocksVersion = (int)data.ProxyProtocol;
            http.SocksUsername = isSocks ? login : null;
            http.SocksPassword = isSocks ? password : null;

            var seconds = Math.Max(1, (data.Timeout + 999) / 1000);
            http.ConnectTimeout = http.ReadTimeout = seconds;
            http.FollowRedirects = data.UseRedirect && data.RedirectCount > 0;
            http.MaxRedirects = Math.Max(1, data.RedirectCount);
            http.MaxResponseSize = data.MaxContentLength > 0 ? (uint)data.MaxContentLength : 0;

            var headers = new List<string>();
            var userAgent = data.UserAgent?.Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
            if (userAgent.Length > 0)
                headers.Add("User-Agent: " + (userAgent[0].StartsWith("user-agent:", StringComparison.OrdinalIgnoreCase)
                    ? userAgent[0].Substring(11).TrimStart()
                    : userAgent[0]));
            headers.AddRange(userAgent.Skip(1));
            if (!data.RemoveDefaultHeaders)
            {
                headers.Add("Accept: text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
                headers.Add("Accept-Language: en-US,en;q=0.5");
            }

            headers.AddRange(data.AdditionalHeaders ?? new string[0]);
            http.ClearHeaders();
            foreach (var header in headers)
            {
                var colon = header.IndexOf(':');
                if (colon > 0)
                    http.SetRequestHeader(header.Substring(0, colon).Trim(), header.Substring(colon + 1).Trim());
            }

            var cookies = RequestCookies(data, uri);
            if (cookies.Length > 0)
                http.SetRequestHeader("Cookie", cookies);
        }

        /// <summary>
        /// The container's cookies for the address, or else the ParseData.Cookies list.
        /// </summary>
        private static string RequestCookies(ParseData data, Uri uri)
        {
            if (data.CookieContainer == null)
                return data.Cookies ?? string.Empty;
            data.CookieContainer.Refresh();
            var items = new List<ICookieItem>();
            foreach (var domain in data.CookieContainer.Domains)
            {
                var host = domain.TrimStart('.');
                if (domain.Length == 0 || uri.Host.Equals(host, StringComparison.OrdinalIgnoreCase) ||
                    domain.StartsWith(".") && uri.Host.EndsWith(domain, StringComparison.OrdinalIgnoreCase))
                    items.AddRange(data.CookieContainer.Get(domain).Where(c =>
                        uri.AbsolutePath.StartsWith(c.Path ?? "/") && (!c.IsSecure || uri.Scheme == Uri.UriSchemeHttps)));
            }

            return string.Join("; ", items.Select(c => c.Name + "=" + c.Value));
        }

        private static Encoding BodyEncoding(ParseData data)
        {
            var name = string.IsNullOrEmpty(data.Encoding) || data.Encoding.Equals("utf8", StringComparison.OrdinalIgnoreCase)
                ? "utf-8"
                : data.Encoding;
            return Encoding.GetEncoding(name);
        }

        private static string DownloadsFolder(ParseData data)
        {
            return string.IsNullOrEmpty(data.DownloadsPath) ? Path.GetTempPath() : data.DownloadsPath;
        }

        /// <summary>
        /// The last segment of the address, or "download" when it has none.
        /// </summary>
        private static string FileName(Uri uri)
        {
            var name = Uri.UnescapeDataString(uri.Segments.Last()).Trim('/');
            name = new string(name.Where(c => Path.GetInvalidFileNameChars().All(i => i != c)).ToArray());
            return name.Length == 0 ? "download" : name;
        }

        private class Outcome
        {
            public string Result;
            public byte[] Bytes;
            public int Code;
            public string Cookie;
            public string Error;
        }
    }
}
