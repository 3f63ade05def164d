using System.Collections.Generic;

namespace CommonTypes.CheckingProcessor
{
    /// <summary>
    /// A log message named by its key. As a string it is the message's format, with a placeholder
    /// for each argument the callers pass; a key with no format of its own is its own text.
    /// </summary>
    public class NLogFormat
    {
        private static readonly Dictionary<string, string> Formats = new Dictionary<string, string>
        {
            {"CheckingProcessor: static.Directory.GetFiles.Exception", "CheckingProcessor: could not delete {0}"},
            {"CheckingProcessor.Init.FatalCreateHost", "CheckingProcessor.Init: could not create the host: {0}\n{1}"}
        };

        private readonly string _key;

        public NLogFormat(string key)
        {
            _key = key;
        }

        public override string ToString()
        {
            string format;
            return Formats.TryGetValue(_key, out format) ? format : _key;
        }

        public static implicit operator string(NLogFormat format)
        {
            return format.ToString();
        }
    }
}
