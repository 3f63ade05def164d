using System;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;

namespace CommonTypes.Helpers
{
    public static class EncodingHelper
    {
        private static readonly Regex MetaCharset = new Regex(
            @"<meta[^>]+charset\s*=\s*[""']?\s*([\w\-:.]+)", RegexOptions.IgnoreCase);

        /// <summary>
        /// The body as text, in the charset named by the Content-Type header, else by a byte order
        /// mark, else by the page's meta tag; UTF-8 when none names a known one.
        /// </summary>
        public static string ReadAsString(HttpContent content)
        {
            if (content == null)
                return string.Empty;
            var bytes = content.ReadAsByteArrayAsync().Result;
            var encoding = Find(content.Headers.ContentType?.CharSet) ?? FromBom(bytes);
            if (encoding != null)
            {
                var skip = StartsWith(bytes, encoding.GetPreamble()) ? encoding.GetPreamble().Length : 0;
                return encoding.GetString(bytes, skip, bytes.Length - skip);
            }

            var head = Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 4096));
            var match = MetaCharset.Match(head);
            encoding = (match.Success ? Find(match.Groups[1].Value) : null) ?? Encoding.UTF8;
            return encoding.GetString(bytes);
        }

        private static Encoding Find(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;
            name = name.Trim().Trim('"', '\'');
            if (name.Equals("utf8", StringComparison.OrdinalIgnoreCase))
                name = "utf-8";
            try
            {
                return Encoding.GetEncoding(name);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private static Encoding FromBom(byte[] bytes)
        {
            foreach (var encoding in new[] { Encoding.UTF8, Encoding.BigEndianUnicode, Encoding.Unicode })
                if (StartsWith(bytes, encoding.GetPreamble()))
                    return encoding;
            return null;
        }

        private static bool StartsWith(byte[] bytes, byte[] prefix)
        {
            if (prefix.Length == 0 || bytes.Length < prefix.Length)
                return false;
            for (var i = 0; i < prefix.Length; i++)
                if (bytes[i] != prefix[i])
                    return false;
            return true;
        }
    }
}
