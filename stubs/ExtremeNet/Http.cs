// Stand-in for the Extreme.Net HTTP library, which this NuGet source does not serve: only the
// header helper that CommonTypes.ResourceExecutorZenvalorLib calls.
using System.Collections.Generic;

namespace Extreme.Net
{
    public static class Http
    {
        /// <summary>
        /// The header's values as one line, comma-separated.
        /// </summary>
        public static string GetHeaderValue(KeyValuePair<string, IEnumerable<string>> header)
        {
            return header.Value == null ? string.Empty : string.Join(", ", header.Value);
        }
    }
}
