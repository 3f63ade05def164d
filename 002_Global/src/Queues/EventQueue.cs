using System.Collections.Generic;

namespace Global.Queues
{
    /// <summary>
    /// A first-in first-out queue of events handed from worker threads to the window thread.
    /// Dequeue gives the default value (null) when the queue is empty.
    /// </summary>
    public class EventQueue<T>
    {
        protected List<T> _queue = new List<T>();

        public void Enqueue(T item)
        {
            lock (_queue)
                _queue.Add(item);
        }

        public T Dequeue()
        {
            lock (_queue)
            {
                if (_queue.Count == 0)
                    return default(T);
                var item = _queue[0];
                _queue.RemoveAt(0);
                return item;
            }
        }
    }
}
