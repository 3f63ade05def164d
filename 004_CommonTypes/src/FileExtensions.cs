using System;
using System.Collections.Generic;

namespace CommonTypes
{
    /// <summary>
    /// File extensions by MIME type, for naming a downloaded file: the key is the type ("text"),
    /// each entry pairs a subtype ("html") with its extension (".html").
    /// </summary>
    public static class FileExtensions
    {
        public static readonly Dictionary<string, List<Tuple<string, string>>> Extensions = Build();

        private static Dictionary<string, List<Tuple<string, string>>> Build()
        {
            var extensions = new Dictionary<string, List<Tuple<string, string>>>();
            foreach (var pair in MimeTypeMap.Types)
            {
                var parts = pair.Value.Split('/');
                if (!extensions.TryGetValue(parts[0], out var list))
                    extensions[parts[0]] = list = new List<Tuple<string, string>>();
                if (!list.Exists(t => t.Item1 == parts[1]))
                    list.Add(Tuple.Create(parts[1], pair.Key));
            }

            return extensions;
        }
    }
}
