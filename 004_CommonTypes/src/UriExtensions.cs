using System;

namespace CommonTypes
{
    public static class UriExtensions
    {
        /// <summary>
        /// The address with its macros, the %NAME% environment variables (such as %APPDATA%),
        /// replaced by their values; the same Uri when it has none.
        /// </summary>
        public static Uri ExecuteMacroses(this Uri uri)
        {
            if (uri == null)
                return null;
            var text = uri.IsFile ? uri.LocalPath : uri.OriginalString;
            var expanded = Environment.ExpandEnvironmentVariables(Uri.UnescapeDataString(text));
            return expanded == Uri.UnescapeDataString(text) ? uri : new Uri(expanded);
        }
    }
}
