// Stand-in for the browser-based page downloader ServiceProcesses\ResourceDownloaderPC.exe, a
// renderer that is not rebuilt. It serves IResourceDownloadController as the main program calls it
// (ResourceDownloadInstance), and fetches each page as it is served, without running its scripts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Global.Browser;
using Global.WcfHelpers;

namespace ResourceDownloaderPC
{
    /// <summary>
    /// Started as ResourceDownloaderPC.exe "{instance} {parent pid} \"{trash folder}\" -sp
    /// \"{settings folder}\"", it hosts the downloader at PC_RD{instance}/PC_ResDownloader{instance}
    /// and ends when no program that it serves (the parent and each SetParent) runs any more.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int instance = int.Parse(args[0]);
            // Mono's HttpWebRequest waits on a pool thread for work queued on the pool, which the
            // host's calls may hold: with a pool of one thread per core, a fetch then stalls.
            ThreadPool.SetMinThreads(32, 32);
            var service = new Downloader();
            service.SetParent(int.Parse(args[1]));
            ServiceHost host;
            WcfHelper.CreateHost(out host, out _, new HostInfo
            {
                HostAdresses = new[] {new Uri("net.pipe://localhost/PC_RD" + instance)},
                HostObj = service,
                EndPointAdresses = new[] {"PC_ResDownloader" + instance},
                EndPointType = typeof(IResourceDownloadController)
            });

            while (service.IsParentRunning())
                Thread.Sleep(1000);
            // The host's threads would keep the process alive.
            Environment.Exit(0);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class Downloader : IResourceDownloadController
    {
        private readonly HashSet<int> _parents = new HashSet<int>();
        private readonly Dictionary<int, Page> _records = new Dictionary<int, Page>();
        private int _lastRecord;

        public void SetParent(int pid)
        {
            lock (_parents)
                _parents.Add(pid);
        }

        public void SetFolder(string folder)
        {
        }

        /// <summary>
        /// Queues the page; it is fetched on a thread of its own.
        /// </summary>
        public int DownloadViaBrowser(ParseData data)
        {
            var page = new Page();
            int record;
            lock (_records)
            {
                record = ++_lastRecord;
                _records.Add(record, page);
            }

            new Thread(() => page.Fetch(data)) {IsBackground = true}.Start();
            return record;
        }

        /// <summary>
        /// True once the page is fetched (its record is then forgotten): the text as the page
        /// came, or null when it could not be had, and its bytes.
        /// </summary>
        public bool GetResult(int recordNumber, ref string result, ref byte[] bytes, ref int size, ref bool isEncoded)
        {
            Page page;
            lock (_records)
            {
                if (!_records.TryGetValue(recordNumber, out page) || !page.Done)
                    return false;
                _records.Remove(recordNumber);
            }

            result = page.Text;
            bytes = page.Bytes ?? new byte[0];
            size = bytes.Length;
            isEncoded = false;
            return true;
        }

        public bool IsParentRunning()
        {
            lock (_parents)
                return _parents.Any(pid =>
                {
                    try
                    {
                        return !Process.GetProcessById(pid).HasExited;
                    }
                    catch (ArgumentException)
                    {
                        return false;
                    }
                });
        }

        private class Page
        {
            public volatile bool Done;
            public string Text;
            public byte[] Bytes;

            /// <summary>
            /// A page that answers with an error status is still a page; no answer gives none.
            /// </summary>
            public void Fetch(ParseData data)
            {
                try
                {
                    var request = (HttpWebRequest) WebRequest.Create(data.TargetAddress);
                    request.Timeout = request.ReadWriteTimeout = data.Timeout > 0 ? data.Timeout : 30000;
                    request.UserAgent = data.UserAgent;
                    request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    HttpWebResponse response;
                    try
                    {
                        response = (HttpWebResponse) request.GetResponse();
                    }
                    catch (WebException e) when (e.Response != null)
                    {
                        response = (HttpWebResponse) e.Response;
                    }

                    using (response)
                    using (var body = new MemoryStream())
                    {
                        response.GetResponseStream().CopyTo(body);
                        Bytes = body.ToArray();
                        Encoding encoding;
                        try
                        {
                            encoding = string.IsNullOrEmpty(response.CharacterSet) ? Encoding.UTF8 : Encoding.GetEncoding(response.CharacterSet);
                        }
                        catch (ArgumentException)
                        {
                            encoding = Encoding.UTF8;
                        }

                        Text = encoding.GetString(Bytes);
                    }
                }
                catch (Exception)
                {
                    Text = null;
                }

                Done = true;
            }
        }
    }
}
