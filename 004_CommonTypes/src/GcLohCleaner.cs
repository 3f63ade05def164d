using System;
using System.Runtime;
using System.Threading;

namespace CommonTypes
{
    /// <summary>
    /// Compacts the large object heap every few minutes, so that the big page and list buffers of
    /// a long run don't leave it fragmented.
    /// </summary>
    public class GcLohCleaner
    {
        private static readonly Lazy<GcLohCleaner> _instance = new Lazy<GcLohCleaner>(() => new GcLohCleaner());

        private static readonly TimeSpan Interval = TimeSpan.FromMinutes(5);

        private Timer _timer;

        public static GcLohCleaner Instance => _instance.Value;

        public void Start()
        {
            lock (this)
            {
                if (_timer == null)
                    _timer = new Timer(state => Clean(), null, Interval, Interval);
            }
        }

        private static void Clean()
        {
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
        }
    }
}
