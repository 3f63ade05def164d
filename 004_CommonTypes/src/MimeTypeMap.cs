using System;
using System.Collections.Generic;

namespace CommonTypes
{
    /// <summary>
    /// MIME types by file extension; the first extension listed for a type is its usual one.
    /// </summary>
    public static class MimeTypeMap
    {
        internal static readonly List<KeyValuePair<string, string>> Types = new List<KeyValuePair<string, string>>
        {
            Pair(".html", "text/html"), Pair(".htm", "text/html"), Pair(".txt", "text/plain"),
            Pair(".css", "text/css"), Pair(".csv", "text/csv"), Pair(".xml", "text/xml"),
            Pair(".js", "application/javascript"), Pair(".json", "application/json"),
            Pair(".xml", "application/xml"), Pair(".xhtml", "application/xhtml+xml"),
            Pair(".rss", "application/rss+xml"), Pair(".pdf", "application/pdf"),
            Pair(".zip", "application/zip"), Pair(".gz", "application/gzip"), Pair(".rar", "application/x-rar-compressed"),
            Pair(".7z", "application/x-7z-compressed"), Pair(".exe", "application/x-msdownload"),
            Pair(".doc", "application/msword"), Pair(".xls", "application/vnd.ms-excel"),
            Pair(".bin", "application/octet-stream"), Pair(".png", "image/png"), Pair(".jpg", "image/jpeg"),
            Pair(".jpeg", "image/jpeg"), Pair(".gif", "image/gif"), Pair(".bmp", "image/bmp"),
            Pair(".ico", "image/x-icon"), Pair(".svg", "image/svg+xml"), Pair(".webp", "image/webp"),
            Pair(".mp3", "audio/mpeg"), Pair(".wav", "audio/wav"), Pair(".mp4", "video/mp4"),
            Pair(".avi", "video/x-msvideo"), Pair(".webm", "video/webm")
        };

        /// <summary>
        /// The type of an extension given with or without its dot; application/octet-stream when
        /// it is unknown.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            if (!string.IsNullOrEmpty(extension) && !extension.StartsWith("."))
                extension = "." + extension;
            var found = Types.Find(p => string.Equals(p.Key, extension, StringComparison.OrdinalIgnoreCase));
            return found.Value ?? "application/octet-stream";
        }

        private static KeyValuePair<string, string> Pair(string extension, string type)
        {
            return new KeyValuePair<string, string>(extension, type);
        }
    }
}
