using System.IO;
using System.Text;
using CyneRex.HttpServer.SupportClasses;

namespace CyneRex.HttpServer
{
    /// <summary>
    /// The answer to one request; it is sent whole, once.
    /// </summary>
    public class HttpResponse
    {
        private readonly Stream _stream;

        public HttpResponse(Stream stream)
        {
            _stream = stream;
        }

        public bool IsSent { get; private set; }

        /// <summary>
        /// Sends the text with status 200, as HTML or as plain text, in UTF-8.
        /// </summary>
        public void WriteText(string text, bool isHtml)
        {
            Send("200", isHtml ? "text/html" : "text/plain", text);
        }

        internal void WriteStatus(string code, string text)
        {
            Send(code, "text/plain", text);
        }

        private void Send(string code, string contentType, string text)
        {
            if (IsSent)
                throw new HttpRequestException("500", "The response was already sent");
            IsSent = true;
            var body = Encoding.UTF8.GetBytes(text ?? string.Empty);
            var head = Encoding.ASCII.GetBytes(
                "HTTP/1.1 " + code + " " + (StatusCodes.GetDescription(code) ?? "Status").Trim() + "\r\n" +
                "Content-Type: " + contentType + "; charset=utf-8\r\n" +
                "Content-Length: " + body.Length + "\r\n" +
                "Connection: close\r\n\r\n");
            _stream.Write(head, 0, head.Length);
            _stream.Write(body, 0, body.Length);
            _stream.Flush();
        }
    }
}
