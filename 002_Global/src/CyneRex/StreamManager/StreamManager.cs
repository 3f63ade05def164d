using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CyneRex.StreamManager
{
    /// <summary>
    /// Starts streams on threads of their own and keeps them by id until they end.
    /// </summary>
    public class StreamManager
    {
        private readonly Dictionary<long, BaseStream> _streams = new Dictionary<long, BaseStream>();
        private long _lastId;

        public long[] IDS
        {
            get
            {
                lock (_streams)
                    return _streams.Keys.ToArray();
            }
        }

        public int CountOfStreams
        {
            get
            {
                lock (_streams)
                    return _streams.Count;
            }
        }

        /// <summary>
        /// Starts the stream's loop on a new thread; <paramref name="task"/>, when given, is queued
        /// for it first. Returns the stream's id.
        /// </summary>
        public long StartStream(BaseStream stream, string name, object task, bool isBackground,
            ApartmentState apartmentState, int maxStackSize)
        {
            if (task != null)
                stream.Enqueue(task);

            var thread = new Thread(stream.Start, maxStackSize) {Name = name, IsBackground = isBackground};
            thread.SetApartmentState(apartmentState);
            long id;
            lock (_streams)
            {
                id = ++_lastId;
                _streams.Add(id, stream);
            }

            thread.Start();
            return id;
        }

        /// <summary>
        /// Stops the stream after its current Main, or at once when <paramref name="abort"/> is set.
        /// </summary>
        public void StopStream(long id, bool abort)
        {
            BaseStream stream;
            lock (_streams)
            {
                if (!_streams.TryGetValue(id, out stream))
                    return;
                _streams.Remove(id);
            }

            if (abort)
                stream.Abort();
            else
                stream.Stop();
        }

        internal void Remove(BaseStream stream)
        {
            lock (_streams)
                foreach (var pair in _streams.Where(p => p.Value == stream).ToList())
                    _streams.Remove(pair.Key);
        }
    }
}
