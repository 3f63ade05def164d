using System;

namespace Global.WcfHelpers
{
    /// <summary>
    /// The endpoint a WcfKeeper connects to, and how long and how often it tries.
    /// </summary>
    public class ChannelInfo
    {
        public string EndPointAdress { get; set; }

        /// <summary>
        /// Wait between two connection tries while a started process opens its host; one second
        /// when not set.
        /// </summary>
        public TimeSpan TimeoutProcessStart { get; set; }

        /// <summary>
        /// Connection tries for one started process; one when not set.
        /// </summary>
        public int ConnectTriesCount { get; set; }

        public TimeSpan CloseTimeout { get; set; }

        public TimeSpan ReceiveTimeout { get; set; }

        public TimeSpan SendTimeout { get; set; }

        /// <summary>
        /// Connections the channel may keep open at once; the binding's default when not set.
        /// </summary>
        public int MaxConnections { get; set; }
    }
}
