// Stand-in for the commercial Chilkat .NET library: the response of a Chilkat.Http request, with
// the members CommonTypes.ResourceExecutorChilkat reads.
using System;

namespace Chilkat
{
    public class HttpResponse
    {
        public int StatusCode { get; internal set; }

        /// <summary>
        /// "HTTP/1.1 200 OK".
        /// </summary>
        public string StatusLine { get; internal set; }

        /// <summary>
        /// The header fields, one "Name: value" a line, CRLF-separated.
        /// </summary>
        public string Header { get; internal set; }

        /// <summary>
        /// Empty when the body went to Http.StreamResponseBodyPath.
        /// </summary>
        public byte[] Body { get; internal set; }

        /// <summary>
        /// The first value of the header field, or null.
        /// </summary>
        public string GetHeaderField(string fieldName)
        {
            foreach (var line in Header.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var colon = line.IndexOf(':');
                if (colon > 0 && string.Equals(line.Substring(0, colon).Trim(), fieldName, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(colon + 1).Trim();
            }

            return null;
        }
    }
}
