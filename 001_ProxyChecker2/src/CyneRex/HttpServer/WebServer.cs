/*
 * Routes each request from an HttpServer to a handler chosen by URL. Both constructors build the
 * server and subscribe ServerRequestReceived to its RequestReceived event. That method looks the
 * handler up in the shared Hashtable filled by AddUrlHandler: first the exact path, then the
 * PathOnly form, then each key as a regex that must match the whole path. Start and Stop forward
 * to the server, and static helpers split paths into decoded segments and test file names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime.CompilerServices;
using CyneRex.HttpServer.EventAgrs;
using CyneRex.HttpServer.SupportClasses;

namespace CyneRex.HttpServer
{
    public class WebServer
    {
        private readonly HttpServer _mServer;

        /// <summary>
        /// Maps URL strings to RequestHandler delegates; each key serves both as an exact path and
        /// as a regex pattern.
        /// </summary>
        private readonly Hashtable _mUrls;

        public static readonly char[] InvalidFileChars = Path.GetInvalidFileNameChars();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WebServer(int port)
        {
            _mServer = new HttpServer(port) { UriCacheMax = 1 };
            _mServer.RequestReceived += ServerRequestReceived;
            _mUrls = new Hashtable();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WebServer(string ip, int port)
        {
            _mServer = new HttpServer(IPAddress.Parse(ip), port) { UriCacheMax = 1 };
            _mServer.RequestReceived += ServerRequestReceived;
            _mUrls = new Hashtable();
        }

        public HttpServer Server
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _mServer; }
        }

        public delegate void RequestHandler(HttpRequest request, HttpResponse response);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddUrlHandler(string url, RequestHandler handler)
        {
            // Duplicate keys are rejected rather than replaced; to swap a handler, call
            // RemoveUrlHandler first.
            if (_mUrls.ContainsKey(url))
                throw new ArgumentException("Url '" + url + "' already has a handler");
            _mUrls.Add(url, handler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveUrlHandler(string url)
        {
            if (_mUrls.ContainsKey(url))
                _mUrls.Remove(url);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            _mServer.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop()
        {
            _mServer.Stop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidFilename(string filename)
        {
            if (filename.IndexOfAny(InvalidFileChars) >= 0)
            {
                return false;
            }
            // Also rejects any name containing two consecutive dots, so "a..b" returns false.
            return filename.IndexOf("..") < 0 && filename.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ServerRequestReceived(object sender, RequestEventArgs e)
        {
            RequestHandler handler = null;

            // Paths containing '*' or '?' abort the request with an exception before any handler
            // is looked up.
            if (e.Request.Uri.AbsolutePath.IndexOfAny(new[] {'*', '?'}) >= 0)
                throw new HttpRequestException("Wildcards are not allowed");

            // The fallback key drops a trailing file name, so "/img/logo.png" reaches a handler
            // registered at "/img/".
            string pathOnly = PathOnly(e.Request.Uri.AbsolutePath);
            if (_mUrls.ContainsKey(e.Request.Uri.AbsolutePath))
            {
                handler = (RequestHandler) _mUrls[e.Request.Uri.AbsolutePath];
            }
            else if (_mUrls.ContainsKey(pathOnly))
                handler = (RequestHandler) _mUrls[pathOnly];
            else
            {
                // A regex hit counts only if it covers the entire path: key "/api/.*" serves
                // "/api/run", but key "/api" does not. Hashtable enumeration order is unspecified,
                // so when several patterns match, which one wins is not defined.
                foreach (DictionaryEntry de in _mUrls)
                {
                    bool found = false;
                    foreach (Match m in Regex.Matches(e.Request.Uri.AbsolutePath, de.Key.ToString()))
                    {
                        if (m.Value != e.Request.Uri.AbsolutePath) continue;
                        handler = (RequestHandler) _mUrls[de.Key];
                        found = true;
                        break;
                    }
                    if (found) break;
                }
            }

            // With no matching handler, nothing is written to the response here.
            if (handler != null)
            {
                handler(e.Request, e.Request.Response);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string PathOnly(string uriPath)
        {
            int id = LastIndexOf(uriPath, '.');
            int iq = LastIndexOf(uriPath, '?');
            int islash = LastIndexOf(uriPath, '/');

            // A dot with no '?' after it marks a file name, so the path is cut after the last
            // slash. Otherwise the path is cut at the last '?' or kept whole, so "/api/run" is
            // returned unchanged.
            if (id != -1 && (id < iq || iq == -1))
                return islash != -1 ? uriPath.Substring(0, islash + 1) : uriPath;

            return iq != -1 ? uriPath.Substring(0, iq) : uriPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int LastIndexOf(object s, char c)
        {
            // Searches backward from the last character; an empty string starts at -1 and returns
            // -1 at once.
            return LastIndexOf(s, c, ((string) s).Length - 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int LastIndexOf(object s, char c, int startPos)
        {
            int iPos = startPos;
            while (true)
            {
                if (iPos < 0)
                {
                    return -1;
                }
                if (((string) s)[iPos] == c)
                {
                    break;
                }
                iPos--;
            }
            return iPos;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string[] GetUriPathNodes(string absolutePath)
        {
            List<string> uriNodes = new List<string>();

            absolutePath = absolutePath.Replace('\\', '/');

            // An empty path or a single character yields one decoded element, e.g. "/" gives
            // ["/"].
            if (absolutePath.Length <= 1)
                return new[] { UrlEncoding.Decode(absolutePath) };

            int startPos = 0;
            for (int i = 0; i < absolutePath.Length; i++)
            {
                // Each segment keeps its run of trailing slashes, so "/a//b" gives "/", "a//", "b"
                // before decoding.
                if (absolutePath[i] != '/') continue;
                while (i < absolutePath.Length && absolutePath[i] == '/')
                    i++;
                uriNodes.Add(UrlEncoding.Decode(absolutePath.Substring(startPos, i - startPos)));
                startPos = i;
            }

            // Adds the final segment only when the path does not end in a slash; "/a/" stops at
            // ["/", "a/"].
            if (startPos != absolutePath.Length)
                uriNodes.Add(UrlEncoding.Decode(absolutePath.Substring(startPos, absolutePath.Length - startPos)));

            return uriNodes.ToArray();
        }
    }
}
