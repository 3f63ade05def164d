using System.Collections.Concurrent;
using System.IO;

namespace Global.FileSystem
{
    public class FileHelper
    {
        private static readonly ConcurrentDictionary<string, object> Locks = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Returns path when no file has it yet, else the first free "name (n).ext" beside it, and
        /// makes sure dir exists. Callers passing the same syncName take turns.
        /// </summary>
        public string CreatePath(string path, string dir, string syncName)
        {
            lock (Locks.GetOrAdd(syncName ?? string.Empty, _ => new object()))
            {
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                var folder = Path.GetDirectoryName(path) ?? string.Empty;
                var name = Path.GetFileNameWithoutExtension(path);
                var extension = Path.GetExtension(path);
                var result = path;
                for (var i = 1; File.Exists(result) || Directory.Exists(result); i++)
                    result = Path.Combine(folder, $"{name} ({i}){extension}");
                return result;
            }
        }
    }
}
