using ProxyChecker2.Events;
using System;
using Global.Queues;
using System.Collections.Generic;

namespace ProxyChecker2.Queues
{
    /// <summary>
    /// Описание очереди. Тип - агрумент события.
    /// </summary>
    public class ResourceGridControlEventQueue : EventQueue<ResourceGridControlEventArgs>
    {
        /// <summary>
        /// Статический экземпляр
        /// </summary>
        static readonly Lazy<ResourceGridControlEventQueue> _instance = new Lazy<ResourceGridControlEventQueue>(()=> new ResourceGridControlEventQueue());

        /// <summary>
        /// Задает начальное состояние очереди
        /// </summary>
        protected ResourceGridControlEventQueue()
        {
            // The protected constructor plus the Lazy instance makes this a single shared queue,
            // created on first access in a thread-safe way.
            _queue = new List<ResourceGridControlEventArgs>();
        }

        /// <summary>
        /// Точка доступа к экземпляру класса
        /// </summary>
        public static ResourceGridControlEventQueue Instance
        {
            get
            {
                return _instance.Value;
            }
        }
    }
}
