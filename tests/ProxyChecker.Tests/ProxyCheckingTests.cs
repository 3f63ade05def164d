using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonTypes;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Global.Network;
using ProxyChecker2.Design.Controls;
using ProxyChecker2.Managers;
using ProxyChecker2.Proxies;
using ProxyChecker2.ProxyResources;
using Xunit;

namespace ProxyChecker.Tests
{
    /// <summary>
    /// The checker of the managers the "Screens" collection started as the program starts them,
    /// given: the check script stand-in on port 80 of 127.0.0.1 (the checker learns this machine's
    /// address there; binding the port needs root, as CI has), one source with the proxies of
    /// .ci/proxy-servers and a closed port, and a check rule that only tinyproxy's outgoing address
    /// passes. The workers are out/CheckingProcessor.exe, started as ProxyCheckingManager starts
    /// them: only their folder is given, because here Application.StartupPath is the test host's.
    /// </summary>
    public class CheckerFixture : IDisposable
    {
        public const int HttpProxyPort = 13128;
        public const int SocksProxyPort = 11085;

        private readonly Process _script;

        public CheckerFixture()
        {
            if (!Answers(80))
            {
                _script = Process.Start(new ProcessStartInfo(Path.Combine(CheckScriptFixture.Out, "stubs", "CheckScript.exe"), "80")
                    {UseShellExecute = false});
                for (var i = 0; i < 100 && !Answers(80); i++)
                    Thread.Sleep(100);
            }

            var settings = GlobalManager.PCSettings;
            settings.CheckServerAddressList = "127.0.0.1/proxy.php";
            settings.CheckProxiesValueByUser = 3;
            settings.MaxCheckProcCount = 30;
            settings.MinRecheckTime = 3;
            Rule = new CheckRuleData
                {Label = "tinyproxy", Url = "http://127.0.0.1/rule", Type = CheckRuleType.FirstRequestExists, Value = "127.0.0.2"};
            settings.CheckRules.Add(Rule);
            typeof(ProxyCheckingManager).GetField("_startingProcessName", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(GlobalManager.PCManager, Path.Combine(CheckScriptFixture.Out, "CheckingProcessor"));

            Resource = new Resource
            {
                ResourceSettings = ResourceSettings.CreatePredefined(new Uri("http://127.0.0.1:9/list.txt"), ProvidedProxyTypeEnum.PublicProxy),
                ProxySettings = ProxySettings.CreatePredefined(ProvidedProxyTypeEnum.PublicProxy)
            };
            Resource.ProxySettings.CheckPost = CheckState.Checked;
            Resource.ProxySettings.CheckRulesString = Rule.Id + ":0;";
            Resource.ProxySettings.RecheckTimeout = null;
            GlobalManager.RQManager.AddResources(new List<Resource> {Resource});

            DeadPort = WorkerProgramsTests.FreePort();
            Proxies = new[] {NewProxy(HttpProxyPort), NewProxy(SocksProxyPort, "proxyuser", "proxypass"), NewProxy(DeadPort)};
            GlobalManager.PPManager.AddNewProxies(Proxies.ToList());
            WaitUntil(() => GlobalManager.NewDataManager.SelectCountOfProxies(new List<int> {Resource.RID}) == 3, 30);
        }

        public CheckRuleData Rule { get; }

        public Resource Resource { get; }

        public Proxy[] Proxies { get; }

        public int DeadPort { get; }

        public void Dispose()
        {
            GlobalManager.RQManager.DeleteResources(new List<Resource> {Resource});
            GlobalManager.PCManager.ClearAliveList();
            GlobalManager.PCSettings.CheckRules.Remove(Rule);
            _script?.Kill();
        }

        /// <summary>A proxy of the source, as the source's download makes it.</summary>
        public Proxy NewProxy(int port, string login = "", string password = "")
        {
            var proxy = new Proxy
                {Ip = IPAddress.Loopback, RealIp = IPAddress.Loopback, Port = port, Login = login, Password = password};
            proxy.DefineId();
            proxy.ParentResourceId = Resource.RID;
            return proxy;
        }

        /// <summary>The verdict of a proxy in the alive list, or null.</summary>
        public ProxyData Alive(Proxy proxy)
        {
            return GlobalManager.PCManager.CopyOfAliveListData.FirstOrDefault(p => p.Id == proxy.Id);
        }

        /// <summary>The worker processes this process started.</summary>
        public static List<int> Workers()
        {
            var marker = $" {Process.GetCurrentProcess().Id} -sp ";
            var pids = new List<int>();
            foreach (var dir in Directory.GetDirectories("/proc"))
            {
                try
                {
                    var commandLine = File.ReadAllText(Path.Combine(dir, "cmdline")).Replace('\0', ' ');
                    if (commandLine.Contains("CheckingProcessor.exe") && commandLine.Contains(marker))
                        pids.Add(int.Parse(Path.GetFileName(dir)));
                }
                catch (Exception)
                {
                    // Not a process, or it ended meanwhile.
                }
            }

            return pids;
        }

        public static void WaitUntil(Func<bool> condition, int seconds)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "timed out");
                Thread.Sleep(250);
            }
        }

        private static bool Answers(int port)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Checking, through GlobalManager.PCManager as the program joins it: proxies of a source go
    /// to CheckingProcessor.exe workers and their verdicts to the alive list, the rules and
    /// DataManager.
    /// </summary>
    [Collection("Screens")]
    public class ProxyCheckingTests : IClassFixture<CheckerFixture>
    {
        private readonly CheckerFixture _checker;

        public ProxyCheckingTests(CheckerFixture checker)
        {
            _checker = checker;
        }

        [Fact]
        public void CheckNowPutsTheLiveProxiesWithProtocolAnonymityAndRulesInTheAliveList()
        {
            GlobalManager.PCManager.ClearAliveList();

            CheckNow();

            var http = _checker.Alive(_checker.Proxies[0]);
            Assert.Equal(ProxyProtocolV4.Http, http.ProxyType);
            Assert.Equal(FeatureStatusEnum.Yes, http.Anonymous);
            Assert.Equal(IPAddress.Parse("127.0.0.2"), http.RealIp);
            Assert.Contains(_checker.Rule.Id + ":0;", http.CheckedRules);
            var socks = _checker.Alive(_checker.Proxies[1]);
            Assert.Equal(ProxyProtocolV4.Socks5, socks.ProxyType);
            Assert.Equal(FeatureStatusEnum.Yes, socks.Elite);
            Assert.Contains(_checker.Rule.Id + ":2;", socks.CheckedRules);
            Assert.Null(_checker.Alive(_checker.Proxies[2]));
            Assert.Equal(2, GlobalManager.PCManager.AliveListCountByRid(_checker.Resource.RID));
            // The default rules keep what the verdicts support: Anonymous (with POST) the HTTP
            // proxy, Socks the SOCKS5 one.
            GlobalManager.RestoreDefaultRules();
            Assert.Equal(new[] {_checker.Proxies[0].Id}, KeptBy("Anonymous"));
            Assert.Equal(new[] {_checker.Proxies[1].Id}, KeptBy("Socks"));
        }

        [Fact]
        public void TheProxiesPageShowsAColumnPerCheckRuleThatFollowsTheVerdicts()
        {
            var passed = _checker.NewProxy(CheckerFixture.HttpProxyPort).Data;
            passed.CheckedRules = _checker.Rule.Id + ":0;";
            var failed = _checker.NewProxy(CheckerFixture.SocksProxyPort, "proxyuser", "proxypass").Data;
            failed.CheckedRules = _checker.Rule.Id + ":2;";
            GlobalManager.PCManager.PutToAliveListBeforeStart(passed);
            GlobalManager.PCManager.PutToAliveListBeforeStart(failed);
            using (var page = new ProxyControl())
            {
                page.RefreshData();

                var view = (GridView) FindGrid(page).MainView;
                var column = view.Columns[_checker.Rule.Id.ToString()];
                Assert.Equal(_checker.Rule.Label, column.Caption);
                var shown = page.CurrentBindedList.Select(p => p.Id).ToList();
                // 2: the rule passed, 1: it failed.
                Assert.Equal(2, view.GetRowCellValue(view.GetRowHandle(shown.IndexOf(_checker.Proxies[0].Id)), column));
                Assert.Equal(1, view.GetRowCellValue(view.GetRowHandle(shown.IndexOf(_checker.Proxies[1].Id)), column));
            }
        }

        [Fact]
        public void CheckingGoesOnAfterTheWorkerProcessDies()
        {
            CheckerFixture.WaitUntil(() => CheckerFixture.Workers().Count == 1, 60);
            var worker = CheckerFixture.Workers().Single();
            Process.GetProcessById(worker).Kill();
            var killed = DateTimeUtil.ConvertToUint64(DateTime.Now);

            CheckNow();

            Assert.True(_checker.Alive(_checker.Proxies[0]).UsingData.LastCheckTime >= killed);
        }

        [Fact]
        public void AManualCheckFinishesOnANewWorkerWhenItsWorkerDiesDuringIt()
        {
            CheckerFixture.WaitUntil(() => CheckerFixture.Workers().Count == 1, 60);
            var killed = 0UL;
            // The worker is ended as soon as the proxies are sent to it, before any verdict is back.
            EventHandler<ProxyCheckingManager.ManualCheckingProgressInfoEventArgs> onSent = (s, e) =>
            {
                if (killed != 0 || e.IsStarting || e.Progress == 0)
                    return;
                killed = DateTimeUtil.ConvertToUint64(DateTime.Now);
                Process.GetProcessById(CheckerFixture.Workers().Single()).Kill();
            };
            GlobalManager.PCManager.ManualCheckingProgressInfo += onSent;
            try
            {
                CheckNow();
            }
            finally
            {
                GlobalManager.PCManager.ManualCheckingProgressInfo -= onSent;
            }

            Assert.NotEqual(0UL, killed);
            Assert.True(_checker.Alive(_checker.Proxies[0]).UsingData.LastCheckTime >= killed);
        }

        [Theory]
        [InlineData(ProxySettings.ProxyForecast.Yield, false)]
        [InlineData(ProxySettings.ProxyForecast.Nothing, true)]
        public void ADeadVerdictTakesAProxyOutOfTheAliveListOnlyWhenItsSourceDeletesFailedProxies(
            ProxySettings.ProxyForecast forecast, bool stays)
        {
            var settings = _checker.Resource.ProxySettings;
            // In the list as the program's start puts the alive proxies of its last run.
            GlobalManager.PCManager.PutToAliveListBeforeStart(_checker.NewProxy(CheckerFixture.SocksProxyPort, "proxyuser", "proxypass").Data);
            try
            {
                // The source's settings as they are when a proxy is sent: SOCKS5 asked as HTTP fails.
                settings.ForecastOfProxy = forecast;
                settings.TypeOfProxy = ProxySettings.ProxyType.Http;

                CheckNow();

                Assert.Equal(stays, _checker.Alive(_checker.Proxies[1]) != null);
                Assert.NotNull(_checker.Alive(_checker.Proxies[0]));
            }
            finally
            {
                settings.TypeOfProxy = ProxySettings.ProxyType.Auto;
                settings.ForecastOfProxy = ProxySettings.ProxyForecast.Nothing;
            }
        }

        [Fact]
        public void AutomaticCheckingRatesTheProxiesInDataManager()
        {
            var start = DateTimeUtil.ConvertToUint64(DateTime.Now);
            GlobalManager.PCSettings.AutoCheckChecked = true;
            try
            {
                CheckerFixture.WaitUntil(() => CheckedSince(start), 60);
            }
            finally
            {
                GlobalManager.PCSettings.AutoCheckChecked = false;
            }

            var stored = GlobalManager.NewDataManager.AllProxies.ToDictionary(p => p.IpPort);
            Assert.True(stored[_checker.Proxies[0].Id].Rating > 0);
            Assert.True(stored[_checker.Proxies[2].Id].Rating < 0);
        }

        private static long[] KeptBy(string rule)
        {
            return GlobalManager.PostFilterManager.Filters.First(f => f.Name == rule).ApplyTo(GlobalManager.PCManager.CopyOfAliveList)
                .Select(p => p.Id).ToArray();
        }

        private static GridControl FindGrid(Control control)
        {
            return control as GridControl ?? control.Controls.Cast<Control>().Select(FindGrid).FirstOrDefault(g => g != null);
        }

        /// <summary>
        /// "Check now" on the source, as its page starts it; returns when the check has finished.
        /// </summary>
        private void CheckNow()
        {
            var finished = false;
            EventHandler<ProxyCheckingManager.ManualCheckingProgressInfoEventArgs> onProgress = (s, e) => finished |= e.IsFinish;
            GlobalManager.PCManager.ManualCheckingProgressInfo += onProgress;
            try
            {
                GlobalManager.PCManager.StartManualChecking(new List<Resource> {_checker.Resource});
                CheckerFixture.WaitUntil(() => finished, 120);
            }
            finally
            {
                GlobalManager.PCManager.ManualCheckingProgressInfo -= onProgress;
            }
        }

        /// <summary>
        /// Whether DataManager holds a check of every proxy of the source made after the time given.
        /// </summary>
        private bool CheckedSince(ulong time)
        {
            return GlobalManager.NewDataManager.AllProxies.Count(p => p.Rid == _checker.Resource.RID && p.LastCheckTime > time) == 3;
        }
    }
}
