using System;
using System.Collections.Generic;

namespace CommonTypes
{
    /// <summary>
    /// Settings the checker sends to each worker process.
    /// </summary>
    [Serializable]
    public class CheckingProcessorSettings
    {
        /// <summary>
        /// A check script (an IP and header echo) reached over http and over https.
        /// </summary>
        [Serializable]
        public class ScriptAddress
        {
            public string HttpAddress { get; set; }

            public string HttpsAddress { get; set; }
        }

        public List<ScriptAddress> ScriptAddressList { get; set; } = new List<ScriptAddress>();

        /// <summary>Only the http script address must answer.</summary>
        public bool SimpleCheckMode { get; set; }

        /// <summary>Finds the IPv4 addresses in a check page; each match parses as an address.</summary>
        public string RegExpForIp { get; set; } =
            @"\b(?:(?:25[0-5]|2[0-4]\d|1?\d?\d)\.){3}(?:25[0-5]|2[0-4]\d|1?\d?\d)\b";

        /// <summary>Seconds without new tasks after which an idle worker ends itself; 0 never.</summary>
        public int RelaxTimeout { get; set; }

        /// <summary>Proxies a worker checks at once; 0 retires the worker.</summary>
        public int ThreadCount { get; set; }

        public int MaxCheckProcCount { get; set; }

        public string UserAgent { get; set; }

        /// <summary>The speed test file and the MD5 of it.</summary>
        public byte[] StaticFile { get; set; }

        public string StaticFileMd5Hash { get; set; }

        public CheckingProcessorSettings Clone()
        {
            var clone = (CheckingProcessorSettings) MemberwiseClone();
            clone.ScriptAddressList = ScriptAddressList.ConvertAll(a => new ScriptAddress
                {HttpAddress = a.HttpAddress, HttpsAddress = a.HttpsAddress});
            return clone;
        }
    }
}
