using System.Net.Http;
using System.Text;

namespace CommonTypes.Helpers
{
    /// <summary>
    /// A text part in UTF-8 without the "Content-Type: text/plain; charset=utf-8" header that
    /// StringContent adds, so a form field goes out as a browser sends it.
    /// </summary>
    public class CleanUtf8HttpContent : ByteArrayContent
    {
        public CleanUtf8HttpContent(string content)
            : base(new UTF8Encoding(false).GetBytes(content ?? string.Empty))
        {
        }
    }
}
