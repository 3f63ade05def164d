using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommonTypes;
using DllCheckingProcessor.Checking;
using Global.Network;
using Global.WcfHelpers;
using Xunit;

namespace ProxyChecker.Tests
{
    /// <summary>
    /// The checking worker as its host process uses it: Init hosts it, the checker connects over
    /// WCF, and the test plays the host, answering the requests the worker hands out as three
    /// proxies would: an anonymous HTTP proxy, a dead address and a SOCKS5-only proxy that shows
    /// the machine's own address.
    /// </summary>
    [Collection("ProxyStateContainer")]
    public class CheckingProcessorTests
    {
        private static readonly IPAddress HostIp = IPAddress.Parse("198.51.100.1");

        private static ProxyData Proxy(string ip)
        {
            return new ProxyData
            {
                Ip = IPAddress.Parse(ip),
                Port = 3128,
                Settings = new ProxySettings
                {
                    CheckLive = CheckState.Checked,
                    CheckAnonimouse = CheckState.Checked,
                    CheckReferer = CheckState.Checked,
                    CheckCookie = CheckState.Checked,
                    TypeOfProxy = ProxySettings.ProxyType.Auto
                }
            };
        }

        // What the check page returns through each proxy; no answer at all from 192.0.2.20.
        private static void Answer(CurlWrapper curl)
        {
            string page = null;
            if (curl.ProxyAddress == "192.0.2.10" && curl.ProxyType == 0)
                page = "REMOTE_ADDR=192.0.2.10\nHTTP_REFERER=google\nSet-Cookie: check_cookie";
            if (curl.ProxyAddress == "192.0.2.30" && curl.ProxyType == 5)
                page = "REMOTE_ADDR=192.0.2.30\nHTTP_X_FORWARDED_FOR=" + HostIp;
            curl.Connected = curl.ProxyAddress != "192.0.2.20";
            curl.IsError = page == null;
            curl.ReturnCode = page == null ? 0 : 200;
            if (page != null)
                curl.ResultBytes.AddRange(Encoding.UTF8.GetBytes(page));
        }

        [Fact]
        public void ProxiesSentToTheWorkerComeBackWithVerdicts()
        {
            var index = new Random().Next(1000000, int.MaxValue);
            var host = CheckingProcessor.Init(Process.GetCurrentProcess().Id, index);
            Assert.True(WcfHelper.CreateChannel(out WcfKeeper<ICheckingProcessor> keeper,
                new ChannelInfo {EndPointAdress = $"net.pipe://localhost/PC{index}/PC_Worker{index}", ConnectTriesCount = 3},
                null));
            var service = keeper.Service;
            service.SetInitInfo(Process.GetCurrentProcess().Id, "ProxyChecker.exe");
            service.SetSettings(new CheckingProcessorSettings {ThreadCount = 10});
            service.SetState(new CheckingProcessorState
            {
                WorkState = CheckingProcessorState.WorkStateEnum.Ready,
                HostIPs = new List<IPAddress> {HostIp},
                CurrentScriptAddressHttp = "http://judge.test/proxy.php",
                CurrentScriptAddressHttps = "https://judge.test/proxy.php"
            });
            service.SetCheckRules(new List<CheckRuleData>());
            service.SetTasks(new List<ProxyData> {Proxy("192.0.2.10"), Proxy("192.0.2.20"), Proxy("192.0.2.30")});

            var solutions = new List<ProxyData>();
            var deadline = DateTime.Now.AddSeconds(60);
            while (solutions.Count < 3 && DateTime.Now < deadline)
            {
                var requests = host.GetTasks();
                if (requests.Count > 0)
                {
                    Assert.All(requests, r => Assert.Equal("http://judge.test/proxy.php", r.TargetAddress));
                    requests.ForEach(Answer);
                    host.UpdateResults(true);
                }

                solutions.AddRange(service.GetSolutions());
                Thread.Sleep(200);
            }

            var http = solutions.Single(p => p.Ip.ToString() == "192.0.2.10");
            Assert.True(http.Alive);
            Assert.Equal(ProxyProtocolV4.Http, http.ProxyType);
            Assert.Equal(FeatureStatusEnum.Yes, http.Anonymous);
            Assert.Equal(FeatureStatusEnum.Yes, http.RefererSupport);
            Assert.Equal(FeatureStatusEnum.Yes, http.CookieSupport);
            Assert.NotEqual(0UL, http.UsingData.LastCheckTime);

            Assert.False(solutions.Single(p => p.Ip.ToString() == "192.0.2.20").Alive);

            var socks = solutions.Single(p => p.Ip.ToString() == "192.0.2.30");
            Assert.True(socks.Alive);
            Assert.Equal(ProxyProtocolV4.Socks5, socks.ProxyType);
            Assert.Equal(FeatureStatusEnum.No, socks.Anonymous);
            Assert.Equal(0, service.GetTaskSize());
        }
    }
}
