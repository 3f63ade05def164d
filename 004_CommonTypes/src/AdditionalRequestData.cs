using System.Collections.Generic;

namespace CommonTypes
{
    /// <summary>
    /// What the ZenvalorLib handler saw of a request beyond the final response: the redirect
    /// responses it followed and the cookies the final response set.
    /// </summary>
    public class AdditionalRequestData
    {
        private readonly List<string> _redirectLines = new List<string>();
        private readonly List<string> _newCookies = new List<string>();

        internal void AddRedirect(string statusLine, IEnumerable<string> headerLines)
        {
            _redirectLines.Add(statusLine);
            _redirectLines.AddRange(headerLines);
        }

        internal void AddNewCookie(string setCookieValue)
        {
            _newCookies.Add(setCookieValue);
        }

        /// <summary>
        /// The status line and header lines of each redirect response followed, in order; their
        /// Location headers hold absolute addresses.
        /// </summary>
        public List<string> GetHumanReadableData()
        {
            return new List<string>(_redirectLines);
        }

        /// <summary>
        /// The values of the final response's Set-Cookie headers.
        /// </summary>
        public IEnumerable<string> GetNewCookies()
        {
            return _newCookies;
        }
    }
}
