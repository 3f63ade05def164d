using System;

namespace CyneRex.GeoIp
{
    /// <summary>
    /// The program's geo-location service. The proxies' countries come from the checking
    /// workers; this main-process side is only stopped when the program ends, after which it
    /// reports IsStopped.
    /// </summary>
    public class GeoInfo
    {
        private static readonly Lazy<GeoInfo> _instance = new Lazy<GeoInfo>(() => new GeoInfo());

        public static GeoInfo Instance => _instance.Value;

        public bool IsStopped { get; private set; }

        public void Stop()
        {
            IsStopped = true;
        }
    }
}
