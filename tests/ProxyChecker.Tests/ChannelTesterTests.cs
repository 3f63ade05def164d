using System;
using System.Diagnostics;
using System.Threading;
using CommonTypes;
using DllChannelTester;
using Global.WcfHelpers;
using Xunit;

namespace ProxyChecker.Tests
{
    public class ChannelTesterTests
    {
        /// <summary>
        /// The connection test as ConnectionChecker runs it: Init hosts the tester, the checker
        /// asks it over WCF for an address's channel state and waits while the host (the test)
        /// takes the address, counts and reports.
        /// </summary>
        [Fact]
        public void ChannelStateAskedOverWcfWaitsForTheHostsCount()
        {
            var hash = new Random().Next(1000000, int.MaxValue);
            var host = ChannelTester.Init(Process.GetCurrentProcess().Id, hash);
            Assert.True(WcfHelper.CreateChannel(out WcfKeeper<IChannelTester> keeper,
                new ChannelInfo {EndPointAdress = $"net.pipe://localhost/CT{hash}/PC_Worker{hash}", ConnectTriesCount = 3},
                null));
            keeper.Service.SetInitInfo(Process.GetCurrentProcess().Id, "ProxyChecker.exe");
            Assert.True(host.IsReady());

            ChannelState returned = null;
            var asking = new Thread(() => returned = keeper.Service.GetChannelState("http://judge.test/proxy.php"));
            asking.Start();
            var deadline = DateTime.Now.AddSeconds(30);
            var channel = host.GetChannel();
            while (string.IsNullOrEmpty(channel.Address) && DateTime.Now < deadline)
            {
                Thread.Sleep(50);
                channel = host.GetChannel();
            }

            Assert.Equal("http://judge.test/proxy.php", channel.Address);
            Assert.True(asking.IsAlive);
            channel.FreeChannels = 120;
            host.UpdateResults(false);

            Assert.True(asking.Join(TimeSpan.FromSeconds(30)));
            Assert.Equal(120, returned.FreeChannels);
            Assert.Equal(string.Empty, host.GetChannel().Address);
        }
    }
}
