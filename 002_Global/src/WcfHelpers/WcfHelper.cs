using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using NLog;

namespace Global.WcfHelpers
{
    /// <summary>
    /// Hosts a worker's service, and starts worker processes and connects to their services.
    /// Mono has no named-pipe channels, so every net.pipe://localhost/&lt;path&gt; address is carried
    /// over net.tcp on 127.0.0.1 at a port derived from the first segment of &lt;path&gt;: the host at
    /// net.pipe://localhost/PC5 and the client of net.pipe://localhost/PC5/PC_Worker5 meet there.
    /// </summary>
    public static class WcfHelper
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        // Ports below Linux's ephemeral range, so a derived port does not clash with outgoing
        // connections.
        private const int FirstPort = 10000;
        private const int PortCount = 20000;

        public static Uri ToTcpAddress(Uri address)
        {
            if (address.Scheme != "net.pipe")
                return address;

            var path = address.AbsolutePath.Trim('/');
            // FNV-1a, the same in every process (string.GetHashCode need not be).
            uint hash = 2166136261;
            foreach (var c in path.Split('/')[0])
                hash = (hash ^ c) * 16777619;

            return new Uri(string.Format("net.tcp://127.0.0.1:{0}/{1}", FirstPort + hash % PortCount, path));
        }

        public static NetTcpBinding CreateBinding(TimeSpan closeTimeout, TimeSpan receiveTimeout, TimeSpan sendTimeout,
            int maxConnections)
        {
            var binding = new NetTcpBinding(SecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max
            };
            if (closeTimeout > TimeSpan.Zero)
                binding.CloseTimeout = closeTimeout;
            if (receiveTimeout > TimeSpan.Zero)
                binding.ReceiveTimeout = receiveTimeout;
            if (sendTimeout > TimeSpan.Zero)
                binding.SendTimeout = sendTimeout;
            if (maxConnections > 0)
                binding.MaxConnections = maxConnections;
            return binding;
        }

        /// <summary>
        /// Opens the host. No named-pipe binding is made (see the class summary), so
        /// <paramref name="binding"/> is always null. Errors are thrown to the caller.
        /// </summary>
        public static bool CreateHost(out ServiceHost host, out NetNamedPipeBinding binding, HostInfo info)
        {
            binding = null;
            var baseAddresses = info.HostAdresses.Select(ToTcpAddress).ToArray();
            host = info.HostObj != null
                ? new ServiceHost(info.HostObj, baseAddresses)
                : new ServiceHost(info.HostType, baseAddresses);

            var tcpBinding = CreateBinding(info.CloseTimeout, info.ReceiveTimeout, info.SendTimeout, 0);
            foreach (var endPoint in info.EndPointAdresses)
                host.AddServiceEndpoint(info.EndPointType, tcpBinding,
                    new Uri(baseAddresses[0].ToString().TrimEnd('/') + "/" + endPoint));

            host.Open();
            return host.State == CommunicationState.Opened;
        }

        /// <summary>
        /// Starts the process and connects to its service, trying StartProcessCount starts; a
        /// started process that does not answer is killed before the next try.
        /// </summary>
        public static bool RunAndConnectService<T>(out Process process, ProcessInfo processInfo,
            out WcfKeeper<T> keeper, ChannelInfo channelInfo) where T : class
        {
            keeper = new WcfKeeper<T>(processInfo, channelInfo);
            for (var i = 0; i < Math.Max(1, processInfo.StartProcessCount); i++)
            {
                process = keeper.StartProcess();
                if (process != null && keeper.Connect(null))
                    return true;
                keeper.KillProcess();
            }

            Log.Debug("Could not start and connect {0}", processInfo.ProcessStartInfo.FileName);
            process = null;
            return false;
        }

        /// <summary>
        /// Connects to a service that already runs; <paramref name="connectTriesCount"/>, when
        /// given, replaces ChannelInfo.ConnectTriesCount.
        /// </summary>
        public static bool CreateChannel<T>(out WcfKeeper<T> keeper, ChannelInfo channelInfo, int? connectTriesCount)
            where T : class
        {
            keeper = new WcfKeeper<T>(null, channelInfo);
            return keeper.Connect(connectTriesCount);
        }
    }
}
