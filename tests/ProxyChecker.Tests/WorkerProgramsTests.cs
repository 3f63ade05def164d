using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CheckingProcessorHost;
using CommonTypes;
using CommonTypes.JobObjects;
using CyneRex.ProtectedToken;
using DllCheckingProcessor.Checking;
using Global.Config;
using Global.Network;
using Global.SettingsManager;
using Global.WcfHelpers;
using Xunit;

namespace ProxyChecker.Tests
{
    /// <summary>
    /// Starts the check script stand-in (out/stubs/CheckScript.exe) on a free port, banning
    /// 127.0.0.3, the address the SOCKS5 proxy of .ci/proxy-servers connects from.
    /// </summary>
    public class CheckScriptFixture : IDisposable
    {
        public static readonly string Out = FindOut();

        private readonly Process _process;

        public CheckScriptFixture()
        {
            Port = WorkerProgramsTests.FreePort();
            _process = Process.Start(new ProcessStartInfo(Path.Combine(Out, "stubs", "CheckScript.exe"), Port + " 127.0.0.3")
                {UseShellExecute = false});
            for (var i = 0; i < 100 && !Answers(); i++)
                Thread.Sleep(100);
        }

        public int Port { get; }

        public string Address => $"http://127.0.0.1:{Port}/proxy.php";

        public void Dispose()
        {
            _process.Kill();
        }

        private bool Answers()
        {
            try
            {
                new TcpClient("127.0.0.1", Port).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static string FindOut()
        {
            // Where the test assembly was built (CodeBase: xunit may run a shadow copy of it).
            var dir = new DirectoryInfo(Path.GetDirectoryName(new Uri(typeof(CheckScriptFixture).Assembly.CodeBase).LocalPath));
            while (!File.Exists(Path.Combine(dir.FullName, "ProxyChecker2.sln")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "out");
        }
    }

    /// <summary>
    /// The worker programs as the checker starts them, against the check script stand-in and the
    /// proxies .ci/proxy-servers runs: tinyproxy (HTTP, 13128) and microsocks (SOCKS5 with a
    /// login, 11085).
    /// </summary>
    public class WorkerProgramsTests : IClassFixture<CheckScriptFixture>
    {
        private const int HttpProxyPort = 13128;
        private const int SocksProxyPort = 11085;

        private readonly CheckScriptFixture _script;

        public WorkerProgramsTests(CheckScriptFixture script)
        {
            _script = script;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static ProcessInfo ProcessInfo(ProcessStartInfo startInfo)
        {
            return new ProcessInfo
            {
                ProcessStartInfo = startInfo,
                StartProcessCount = 3,
                RestartProcessCount = 3,
                Priority = ProcessPriorityClass.BelowNormal
            };
        }

        private ProxyData Proxy(int port, string login = null, string password = null)
        {
            return new ProxyData
            {
                Ip = IPAddress.Parse("127.0.0.1"),
                Port = port,
                Login = login,
                Password = password,
                Settings = new ProxySettings
                {
                    CheckLive = CheckState.Checked,
                    CheckAnonimouse = CheckState.Checked,
                    CheckElite = CheckState.Checked,
                    CheckReferer = CheckState.Checked,
                    CheckCookie = CheckState.Checked,
                    CheckBan = CheckState.Checked,
                    AddressBan = $"http://127.0.0.1:{_script.Port}/ban",
                    TypeOfProxy = ProxySettings.ProxyType.Auto,
                    ProxyCheckTimeout = TimeSpan.FromSeconds(5)
                }
            };
        }

        [Fact]
        public void CheckingProcessorStartedAsTheCheckerDoesTellsLiveProxiesFromDead()
        {
            var pid = Process.GetCurrentProcess().Id;
            // As ProxyCheckingManager.ProcessStart starts it.
            var id = new Random().Next(1000000, int.MaxValue - 1);
            var startInfo = new ProcessStartInfo(Path.Combine(CheckScriptFixture.Out, "CheckingProcessor.exe"),
                $"{id} {pid} -sp \"{SettingsLocationManager.Instance.BaseLocation}\"") {UseShellExecute = false};
            ProtectedTokenHelper.AddProtectToken(pid, startInfo, "CYNEREX_ENV_PROT", "ZL");
            CommonConfigHelper.WriteConfigIntoEnvironment(startInfo);
            var channelInfo = new ChannelInfo
            {
                EndPointAdress = $"net.pipe://localhost/PC{id}/PC_Worker{id}",
                TimeoutProcessStart = TimeSpan.FromSeconds(3),
                ConnectTriesCount = 6,
                CloseTimeout = TimeSpan.FromMinutes(20),
                ReceiveTimeout = TimeSpan.FromMinutes(20),
                SendTimeout = TimeSpan.FromMinutes(20)
            };
            Assert.True(WcfHelper.RunAndConnectService(out var process, ProcessInfo(startInfo), out WcfKeeper<ICheckingProcessor> keeper,
                channelInfo));
            try
            {
                ChildProcessJob.Instance.Assign(process);
                var service = keeper.Service;
                service.SetInitInfo(pid, Process.GetCurrentProcess().MainModule.FileName);
                service.SetCheckRules(new List<CheckRuleData>());
                service.SetSettings(new CheckingProcessorSettings {ThreadCount = 10, MaxCheckProcCount = 300});
                // This machine's own address, as the check script shows it.
                var own = new WebClient().DownloadString(_script.Address).Split('\n')[0].Split('=')[1];
                service.SetState(new CheckingProcessorState
                {
                    WorkState = CheckingProcessorState.WorkStateEnum.Ready,
                    HostIPs = new List<IPAddress> {IPAddress.Parse(own)},
                    CurrentScriptAddressHttp = _script.Address,
                    CurrentScriptAddressHttps = _script.Address
                });
                var deadPort = FreePort();
                service.SetTasks(new List<ProxyData>
                    {Proxy(HttpProxyPort), Proxy(SocksProxyPort, "proxyuser", "proxypass"), Proxy(deadPort)});

                var solutions = new List<ProxyData>();
                var deadline = DateTime.Now.AddMinutes(2);
                while (solutions.Count < 3 && DateTime.Now < deadline)
                {
                    Thread.Sleep(500);
                    solutions.AddRange(service.GetSolutions());
                }

                var http = solutions.Single(p => p.Port == HttpProxyPort);
                Assert.True(http.Alive);
                Assert.Equal(ProxyProtocolV4.Http, http.ProxyType);
                Assert.Equal(FeatureStatusEnum.Yes, http.Anonymous);
                Assert.Equal(FeatureStatusEnum.No, http.Elite); // tinyproxy adds Via
                Assert.Equal(FeatureStatusEnum.Yes, http.RefererSupport);
                Assert.Equal(FeatureStatusEnum.Yes, http.CookieSupport);
                Assert.Equal(FeatureStatusEnum.No, http.Ban);

                var socks = solutions.Single(p => p.Port == SocksProxyPort);
                Assert.True(socks.Alive);
                Assert.Equal(ProxyProtocolV4.Socks5, socks.ProxyType);
                Assert.Equal(FeatureStatusEnum.Yes, socks.Elite);
                Assert.Equal(FeatureStatusEnum.Yes, socks.Ban);

                Assert.False(solutions.Single(p => p.Port == deadPort).Alive);
            }
            finally
            {
                try
                {
                    keeper.Service.Destroy();
                }
                catch (Exception)
                {
                    // The process ends before it answers.
                }
            }

            Assert.True(process.WaitForExit(10000));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CheckingProcessorWithoutATokenOfItsParentEndsAtOnce(bool tokenOfThisProcess)
        {
            // The command line names process 1 as the parent.
            var startInfo = new ProcessStartInfo(Path.Combine(CheckScriptFixture.Out, "CheckingProcessor.exe"),
                $"{new Random().Next(1000000, int.MaxValue - 1)} 1 -sp \"{SettingsLocationManager.Instance.BaseLocation}\"") {UseShellExecute = false};
            startInfo.EnvironmentVariables.Remove("CYNEREX_ENV_PROT");
            if (tokenOfThisProcess)
                ProtectedTokenHelper.AddProtectToken(Process.GetCurrentProcess().Id, startInfo, "CYNEREX_ENV_PROT", "ZL");
            CommonConfigHelper.WriteConfigIntoEnvironment(startInfo);

            var process = Process.Start(startInfo);

            Assert.True(process.WaitForExit(60000));
            Assert.Equal(1, process.ExitCode);
        }

        [Fact]
        public void ChannelTesterStartedAsTheConnectionCheckerDoesCountsChannelsToTheScript()
        {
            // As ConnectionChecker.ChannelTest starts it.
            var hash = DateTime.Now.GetHashCode();
            var startInfo = new ProcessStartInfo(Path.Combine(CheckScriptFixture.Out, "ServiceProcesses", "ChannelTester.exe"),
                $"{hash} {Process.GetCurrentProcess().Id} -sp \"{SettingsLocationManager.Instance.BaseLocation}\"") {UseShellExecute = false};
            // Its tries are waited out longer than ConnectionChecker's second each: Mono starts slowly on a busy machine.
            var channelInfo = new ChannelInfo
                {EndPointAdress = $"net.pipe://localhost/CT{hash}/PC_Worker{hash}", ConnectTriesCount = 3, TimeoutProcessStart = TimeSpan.FromSeconds(3)};
            Assert.True(WcfHelper.RunAndConnectService(out var process, ProcessInfo(startInfo), out WcfKeeper<IChannelTester> keeper,
                channelInfo));
            try
            {
                keeper.Service.SetInitInfo(Process.GetCurrentProcess().Id, Process.GetCurrentProcess().MainModule.FileName);
                var state = keeper.Service.GetChannelState(_script.Address);

                Assert.Equal(ChannelTesterHost.Program.MaxChannels, state.FreeChannels);
                Assert.True(state.AllChannels >= state.FreeChannels);
            }
            finally
            {
                process.Kill();
            }
        }

        /// <summary>
        /// A one-connection HTTP proxy on 127.0.0.1 that reads the request head and then sends
        /// <paramref name="answer"/>, or nothing while the test runs when it is null.
        /// </summary>
        private static TcpListener ScriptedProxy(string answer)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var head = new StringBuilder();
                    while (!head.ToString().EndsWith("\r\n\r\n"))
                        head.Append((char) stream.ReadByte());
                    if (answer == null)
                        Thread.Sleep(10000);
                    else
                        stream.Write(Encoding.ASCII.GetBytes(answer), 0, answer.Length);
                }
            }) {IsBackground = true}.Start();
            return listener;
        }

        private static CurlWrapper Curl(int proxyPort, int proxyType = 0)
        {
            return new CurlWrapper
            {
                TargetAddress = "http://127.0.0.1:9/proxy.php",
                ProxyAddress = "127.0.0.1",
                Port = proxyPort,
                ProxyType = proxyType,
                Timeout = 2000,
                MaxResultSize = 500
            };
        }

        [Theory]
        [InlineData("closed port", false)]
        [InlineData("SOCKS5 login refused", true)]
        public void ProxyThatRefusesIsAnErrorThatTellsWhetherItWasReached(string refusal, bool reached)
        {
            var curl = reached ? Curl(SocksProxyPort, 5) : Curl(FreePort());
            curl.Login = "proxyuser";
            curl.Pass = "wrong";

            CurlExecutor.Perform(curl);

            Assert.True(curl.IsError, refusal);
            Assert.Equal(reached, curl.Connected);
            Assert.Equal(0, curl.ReturnCode);
        }

        [Fact]
        public void ProxyThatDoesNotAnswerTimesOut()
        {
            var proxy = ScriptedProxy(null);
            var curl = Curl(((IPEndPoint) proxy.LocalEndpoint).Port);

            CurlExecutor.Perform(curl);

            Assert.True(curl.IsError);
            Assert.True(curl.Connected);
            Assert.InRange(curl.Latency, 1900, 10000);
            Assert.Empty(curl.ResultBytes);
        }

        [Fact]
        public void AnswerOverTheSizeCapIsAnErrorWithoutBody()
        {
            var page = "REMOTE_ADDR=192.0.2.1\n" + new string('x', 600);
            var proxy = ScriptedProxy($"HTTP/1.1 200 OK\r\nContent-Length: {page.Length}\r\n\r\n{page}");
            var curl = Curl(((IPEndPoint) proxy.LocalEndpoint).Port);

            CurlExecutor.Perform(curl);

            Assert.True(curl.IsError);
            Assert.True(curl.Connected);
            Assert.Empty(curl.ResultBytes);
        }
    }
}
