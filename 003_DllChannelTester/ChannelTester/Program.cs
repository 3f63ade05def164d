using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using CommonTypes;
using Global.SettingsManager;
using NLog;
using Tester = DllChannelTester.ChannelTester;

namespace ChannelTesterHost
{
    /// <summary>
    /// The connection test process. ConnectionChecker starts it as
    /// ServiceProcesses\ChannelTester.exe "{hash} {parent pid} -sp \"{settings folder}\"", and it
    /// hosts the tester service at CT{hash}. For each address the service is asked about it opens
    /// connections to that address until one fails or MaxChannels are open, reports how many it
    /// opened (free) and how many this machine then holds to the address (all), and closes them.
    /// It ends with its parent or the service's Destroy.
    /// </summary>
    public static class Program
    {
        public const int MaxChannels = 1000;

        private const int Batch = 100;
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(5);
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static void Main(string[] args)
        {
            int hash = int.Parse(args[0]);
            int parentPid = int.Parse(args[1]);
            int sp = Array.IndexOf(args, "-sp");
            if (sp >= 0 && sp + 1 < args.Length)
                SettingsLocationManager.Instance.Init(args[sp + 1]);

            var interaction = Tester.Init(parentPid, hash);
            while (IsRunning(parentPid))
            {
                var channel = interaction.GetChannel();
                if (!string.IsNullOrEmpty(channel.Address))
                {
                    Measure(channel);
                    interaction.UpdateResults(false);
                }

                Thread.Sleep(200);
            }

            // The service's threads would keep the process alive.
            Environment.Exit(0);
        }

        public static void Measure(ChannelState channel)
        {
            var open = new List<Socket>();
            try
            {
                var uri = new Uri(channel.Address.Contains("://") ? channel.Address : "http://" + channel.Address);
                var ip = Dns.GetHostAddresses(uri.DnsSafeHost).First(a => a.AddressFamily == AddressFamily.InterNetwork);
                var failed = false;
                while (!failed && open.Count < MaxChannels)
                {
                    // Connects without blocking and waits on the sockets themselves: Mono's thread
                    // pool, which async connects complete on, does not grow while the machine is busy.
                    var pending = new List<Socket>();
                    for (var i = 0; i < Batch && open.Count + pending.Count < MaxChannels; i++)
                    {
                        var socket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp) {Blocking = false};
                        try
                        {
                            socket.Connect(ip, uri.Port);
                            open.Add(socket);
                        }
                        catch (SocketException e) when (e.SocketErrorCode == SocketError.WouldBlock ||
                                                        e.SocketErrorCode == SocketError.InProgress)
                        {
                            pending.Add(socket);
                        }
                        catch (SocketException)
                        {
                            socket.Close();
                            failed = true;
                        }
                    }

                    var watch = Stopwatch.StartNew();
                    while (pending.Count > 0 && watch.Elapsed < ConnectTimeout)
                    {
                        var writable = pending.ToList();
                        var errors = pending.ToList();
                        Socket.Select(null, writable, errors, (int) (ConnectTimeout - watch.Elapsed).TotalMilliseconds * 1000);
                        foreach (var socket in writable.Union(errors).ToList())
                        {
                            pending.Remove(socket);
                            if (!errors.Contains(socket) && (int) socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error) == 0)
                            {
                                open.Add(socket);
                                continue;
                            }

                            socket.Close();
                            failed = true;
                        }
                    }

                    failed |= pending.Count > 0;
                    pending.ForEach(c => c.Close());
                }

                var endPoint = new IPEndPoint(ip, uri.Port);
                channel.FreeChannels = open.Count;
                channel.AllChannels = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                    .Count(c => c.State == TcpState.Established && c.RemoteEndPoint.Equals(endPoint));
            }
            catch (Exception e)
            {
                Log.Debug(e, "ChannelTester: could not test {0}", channel.Address);
                channel.FreeChannels = 0;
            }
            finally
            {
                open.ForEach(c => c.Close());
            }
        }

        private static bool IsRunning(int pid)
        {
            try
            {
                return !Process.GetProcessById(pid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
