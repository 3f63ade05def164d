using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommonTypes;
using Global;
using Global.Browser;
using Global.Network;
using Global.SettingsManager;
using Global.WcfHelpers;
using ProxyChecker2.BlackLists;
using ProxyChecker2.Filters;
using ProxyChecker2.Filters.Post;
using ProxyChecker2.Filters.Pre;
using ProxyChecker2.Managers;
using ProxyChecker2.Managers.Database;
using ProxyChecker2.Proxies;
using ProxyChecker2.ProxyResources;
using Xunit;

namespace ProxyChecker.Tests
{
    /// <summary>
    /// Collecting proxies from sources: the sources page's Load now on GlobalManager's managers as
    /// the main window starts them (the "Screens" collection's), then the parsing, the pre-filters
    /// and the dump that keeps sources and proxies over a restart.
    /// </summary>
    [Collection("Screens")]
    public class ResourceLoadingTests
    {
        public ResourceLoadingTests()
        {
            // The main window loads the stored sources right after GlobalManager.Start.
            GlobalManager.RQManager.Load();
        }

        [Fact]
        public void LoadNowTurnsAServedPageIntoStoredProxiesOfItsSourceThroughItsPreFilters()
        {
            var page = "<p>11.22.33.44:8080</p><pre>user1:secret@55.66.77.88:3128\n192.168.1.5:80 proxy.example.org:8000</pre>";
            var filter = new Filter {Name = "loading test", IsEnabled = true};
            filter.Items.Add(new LabelFilterItem {Labels = new List<string> {"loading-test"}});
            filter.Items.Add(new IpFilterItem {SubnetsStr = "55.66.77.0/255.255.255.0", RuleForSubnets = false});
            using (var server = new PageServer(page))
            {
                // The browser downloader lives beside the program, not beside the test host, so the
                // sources take the rule a first download leaves: the direct download.
                var source = Resource.CreatePredefined(new Uri(server.Url), ProvidedProxyTypeEnum.PublicProxy);
                source.ExecJSRule = ExecJS.Curl;
                source.Labels.Add("loading-test");
                var unreachable = Resource.CreatePredefined(new Uri("http://localhost:" + WorkerProgramsTests.FreePort() + "/list.html"), ProvidedProxyTypeEnum.PublicProxy);
                unreachable.ExecJSRule = ExecJS.Curl;
                var pasted = Resource.CreatePredefined("pasted", "21.22.23.24:3128\r\njoe:pw@41.42.43.44:1080", ProvidedProxyTypeEnum.PublicProxy);
                // The sources' pre-filters are this test's only.
                var otherFilters = GlobalManager.PreFilterManager.Filters.ToList();
                GlobalManager.PreFilterManager.Filters.Clear();
                GlobalManager.PreFilterManager.Filters.Add(filter);
                try
                {
                    GlobalManager.RQManager.AddResources(new List<Resource> {source, unreachable, pasted});
                    GlobalManager.RQManager.StartManualLoading(new List<Resource> {source, unreachable, pasted});
                    for (int i = 0; i < 300 && GlobalManager.RQManager.IsManualLoad; i++)
                        Thread.Sleep(100);
                    for (int i = 0; i < 50 && GlobalManager.NewDataManager.SelectCountOfProxies(new List<int> {source.RID, pasted.RID}) < 4; i++)
                        Thread.Sleep(100);
                    // Once loaded, the sources wait for automatic loading, which is off.
                    Thread.Sleep(2500);

                    Assert.Equal(new[] {"11.22.33.44:8080", "proxy.example.org:8000"},
                        GlobalManager.NewDataManager.GetProxies(new List<int> {source.RID}).Select(Address).OrderBy(a => a));
                    Assert.Equal(Resource.LastDownloadResultState.Success, source.LastState);
                    Assert.Equal(2, source.sCountOfProxies);
                    Assert.Equal(Resource.LastDownloadResultState.ConnectionFail, unreachable.LastState);
                    Assert.Equal(0, unreachable.sCountOfProxies);
                    Assert.Equal(Resource.LastDownloadResultState.Success, pasted.LastState);
                    Assert.Equal(new[] {"21.22.23.24:3128", "joe:pw@41.42.43.44:1080"},
                        GlobalManager.NewDataManager.GetProxies(new List<int> {pasted.RID}).Select(Address).OrderBy(a => a));
                }
                finally
                {
                    GlobalManager.PreFilterManager.Filters.Clear();
                    GlobalManager.PreFilterManager.Filters.AddRange(otherFilters);
                    GlobalManager.RQManager.DeleteResources(new List<Resource> {source, unreachable, pasted});
                }
            }
        }

        [Fact]
        public void ASourceThatRunsScriptsLoadsItsPageThroughThePageDownloaderProgram()
        {
            // ResourceDownloadInstance starts ServiceProcesses/ResourceDownloaderPC.exe beside the
            // program; here Application.StartupPath is the test host's, so the test starts the
            // program's one as ResourceDownloadInstance does and hands the connection to it.
            var startInfo = new ProcessStartInfo(Path.Combine(CheckScriptFixture.Out, "ServiceProcesses", "ResourceDownloaderPC.exe"),
                $"1 {Process.GetCurrentProcess().Id} \"{GlobalSettings.TrashFolder}\" -sp \"{SettingsLocationManager.Instance.BaseLocation}\"") {UseShellExecute = false};
            Assert.True(WcfHelper.RunAndConnectService(out Process downloader, new ProcessInfo {ProcessStartInfo = startInfo, StartProcessCount = 1},
                out WcfKeeper<IResourceDownloadController> keeper, new ChannelInfo {EndPointAdress = "net.pipe://localhost/PC_RD1/PC_ResDownloader1", ConnectTriesCount = 6}));
            PropertyInfo resDownloader = typeof(ResourceDownloadInstance).GetProperty("ResDownloader", BindingFlags.NonPublic | BindingFlags.Static);
            resDownloader.SetValue(null, keeper);
            using (var server = new PageServer("<p>12.34.56.78:8080</p><p>23.45.67.89:3128</p><p>page.example.org:8000</p>"))
            {
                var source = Resource.CreatePredefined(new Uri(server.Url), ProvidedProxyTypeEnum.PublicProxy);
                source.ExecJSRule = ExecJS.WebBrowser;
                // No pre-filter that another test left drops its proxies.
                var otherFilters = GlobalManager.PreFilterManager.Filters.ToList();
                GlobalManager.PreFilterManager.Filters.Clear();
                try
                {
                    GlobalManager.RQManager.AddResources(new List<Resource> {source});
                    GlobalManager.RQManager.StartManualLoading(new List<Resource> {source});
                    for (int i = 0; i < 300 && GlobalManager.RQManager.IsManualLoad; i++)
                        Thread.Sleep(100);
                    for (int i = 0; i < 50 && GlobalManager.NewDataManager.SelectCountOfProxies(new List<int> {source.RID}) < 3; i++)
                        Thread.Sleep(100);

                    Assert.Equal(new[] {"12.34.56.78:8080", "23.45.67.89:3128", "page.example.org:8000"},
                        GlobalManager.NewDataManager.GetProxies(new List<int> {source.RID}).Select(Address).OrderBy(a => a));
                    Assert.Equal(ExecJS.WebBrowser, source.ExecJSRule);
                }
                finally
                {
                    GlobalManager.PreFilterManager.Filters.AddRange(otherFilters);
                    GlobalManager.RQManager.DeleteResources(new List<Resource> {source});
                    resDownloader.SetValue(null, null);
                    downloader.Kill();
                }
            }
        }

        [Theory]
        [InlineData("<td>1.2.3.4:8080</td>", false, "1.2.3.4:8080")]
        [InlineData("a joe:pw@1.2.3.4:3128 b", false, "joe:pw@1.2.3.4:3128")]
        [InlineData("proxy.example.org:3128", false, "proxy.example.org:3128")]
        [InlineData("10.1.2.3:80 172.16.0.1:80 192.168.0.1:80 0.1.2.3:80", false, "")]
        [InlineData("10.1.2.3:80", true, "10.1.2.3:80")]
        public void TheDefaultStructureFindsAddressesHostsAndLoginsAndDropsLocalOnes(string text, bool useLocal, string found)
        {
            var source = Resource.CreatePredefined(new Uri("http://127.0.0.1/"), ProvidedProxyTypeEnum.PublicProxy);
            source.IsUseLocalAddresses = useLocal ? 1 : 0;

            var proxies = new ResourceDownloadInstance(null).GetProxies(text, source, GlobalManager.ParsingStructs.GetDefault()[0]);

            Assert.Equal(found, string.Join(" ", proxies.Select(Address)));
        }

        [Fact]
        public void AStructureWithPartPatternsTakesTheAddressAndPortFromEachMatch()
        {
            var table = new ProxyParsingStructData
            {
                ProxyParseRE = @"<td>\d{1,3}(\.\d{1,3}){3}</td>\s*<td>\d{2,5}</td>",
                IpParseRE = @"\d{1,3}(\.\d{1,3}){3}",
                PortParseRE = @"(?<=<td>)\d{2,5}(?=</td>)"
            };

            var proxies = new ResourceDownloadInstance(null).GetProxies(
                "<tr><td>1.2.3.4</td><td>8080</td></tr><tr><td>5.6.7.8</td> <td>3128</td></tr>", null, table);

            Assert.Equal(new[] {"1.2.3.4:8080", "5.6.7.8:3128"}, proxies.Select(Address).OrderBy(a => a));
        }

        [Fact]
        public void PreFiltersKeepByLabelSubnetPortAndTheBlackList()
        {
            string blackList = Path.GetTempFileName();
            File.WriteAllText(blackList, "9.9.9.0/24\n");
            GlobalManager.BlackIPList.Load(blackList);
            var manager = new FilterManager();
            var forWeb = new Filter {Name = "web", IsEnabled = true};
            forWeb.Items.Add(new LabelFilterItem {Labels = new List<string> {"web"}});
            forWeb.Items.Add(new IpFilterItem {SubnetsStr = "1.2.3.0/255.255.255.0", RuleForSubnets = true});
            var forAll = new Filter {Name = "all", IsEnabled = true};
            forAll.Items.Add(new PortFilterItem {PortDiapasonsStr = "1080-1080", Rule = false});
            forAll.Items.Add(new BlackListFilterItem());
            var off = new Filter {Name = "off", IsEnabled = false};
            off.Items.Add(new PortFilterItem {PortDiapasonsStr = "1-65535", Rule = false});
            manager.Filters.AddRange(new[] {forWeb, forAll, off});

            Assert.Equal(new[] {forWeb, forAll}, manager.GetFiltersForLabels(new List<string> {"web"}));
            Assert.Equal(new[] {forAll}, manager.GetFiltersForLabels(new List<string> {"other"}));
            Assert.True(forWeb.Items[1].IsPass(NewProxy("1.2.3.4", 80)));
            Assert.False(forWeb.Items[1].IsPass(NewProxy("5.6.7.8", 80)));
            Assert.True(forAll.IsPass(NewProxy("5.6.7.8", 8080)));
            Assert.False(forAll.IsPass(NewProxy("5.6.7.8", 1080)));
            Assert.False(forAll.IsPass(NewProxy("9.9.9.9", 8080)));
            File.Delete(blackList);
            GlobalManager.BlackIPList.Load(blackList);
        }

        [Fact]
        public void ALabelRuleWithNoLabelsComesBackWithNoLabels()
        {
            // With no labels chosen the rule passes every labelled source.
            var saved = new FilterManager {PathToFilters = Path.GetTempFileName()};
            var anyLabel = new Filter {Name = "any label", IsEnabled = true};
            anyLabel.Items.Add(new LabelFilterItem {Labels = new List<string>()});
            saved.Filters.Add(anyLabel);
            saved.SaveFilters();

            var loaded = new FilterManager {PathToFilters = saved.PathToFilters};
            loaded.LoadFilters();

            Assert.Empty(((LabelFilterItem) loaded.Filters.Single().Items.Single()).Labels);
            File.Delete(saved.PathToFilters);
        }

        [Fact]
        public void SourcesTheirProxiesAndTheBlackListOfSourcesComeBackAfterARestart()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pc2dump" + Guid.NewGuid().ToString("N"));
            var managers = new List<DataManager>();
            try
            {
                var web = Resource.CreatePredefined(new Uri("http://127.0.0.1:1/list.html"), ProvidedProxyTypeEnum.PublicProxy);
                web.Labels.AddRange(new[] {"web", "fast"});
                web.UseRes = false;
                web.IsDeleteOld = 1;
                web.ExecJSRule = ExecJS.Curl;
                web.ProxySettings.CheckPost = CheckState.Checked;
                web.ProxySettings.CheckHTTPS = CheckState.Indeterminate;
                web.ProxySettings.EmptyCheck = true;
                web.ProxySettings.RecheckTimeout = null;
                web.ProxySettings.DnsblBases = new List<string> {"zen.example", "bl.example"};
                var pasted = Resource.CreatePredefined("pasted", "1.2.3.4:80", ProvidedProxyTypeEnum.PublicProxy);
                var before = new DataManager {FilePath = folder};
                managers.Add(before);
                before.ReadFromFile();
                before.InsertResources(new List<Resource> {web, pasted});
                var byName = new Proxy {Url = "proxy.example.org", Port = 1080, ParentResourceId = pasted.RID, Login = "", Password = ""};
                byName.DefineId();
                before.InsertProxies(new List<Proxy> {NewProxy("1.2.3.4", 8080, pasted.RID), NewProxy("5.6.7.8", 3128, pasted.RID, "joe", "pw"), byName});
                before.WriteToFile();
                // Each data manager also dumps itself now and then while the process runs: one
                // done with has no folder to write to.
                before.FilePath = null;

                var after = new DataManager {FilePath = folder};
                managers.Add(after);
                after.ReadFromFile();

                Resource webAfter = after.GetResource(web.RID), pastedAfter = after.GetResource(pasted.RID);
                Assert.Equal("http://127.0.0.1:1/list.html", webAfter.URI.OriginalString);
                Assert.Equal(new[] {"web", "fast"}, webAfter.Labels);
                Assert.False(webAfter.UseRes);
                Assert.Equal(1, webAfter.IsDeleteOld);
                Assert.Equal(ExecJS.Curl, webAfter.ExecJSRule);
                Assert.Equal(CheckState.Checked, webAfter.ProxySettings.CheckPost);
                Assert.Equal(CheckState.Indeterminate, webAfter.ProxySettings.CheckHTTPS);
                Assert.Equal(CheckState.Checked, webAfter.ProxySettings.CheckLive);
                Assert.True(webAfter.ProxySettings.EmptyCheck);
                Assert.Null(webAfter.ProxyRecheckTimeout);
                Assert.Equal(web.ProxyWaitTimeout, webAfter.ProxyWaitTimeout);
                Assert.Equal(new[] {"zen.example", "bl.example"}, webAfter.ProxySettings.DnsblBases);
                Assert.True(pastedAfter.IsAnonymous);
                Assert.Equal("pasted", pastedAfter.sURI);
                Assert.Equal(new[] {"1.2.3.4:8080", "joe:pw@5.6.7.8:3128", "proxy.example.org:1080"},
                    after.GetProxies(new List<int> {pasted.RID}).Select(Address).OrderBy(a => a));
                Assert.Equal(before.AllProxies.Select(p => p.IpPort).OrderBy(i => i), after.AllProxies.Select(p => p.IpPort).OrderBy(i => i));

                // A dump cut short gives what was read before the cut, and no error.
                after.FilePath = null;
                string data = Path.Combine(folder, "Data.dat");
                File.WriteAllBytes(data, File.ReadAllBytes(data).Take(60).ToArray());
                var damaged = new DataManager {FilePath = folder};
                managers.Add(damaged);
                damaged.ReadFromFile();
                Assert.Empty(damaged.GetAllResources());

                var blackList = new ResourceBlackList();
                blackList.Add(@"bad\.example");
                blackList.Save(Path.Combine(folder, "ResourceBlackList.dat"));
                var blackListAfter = new ResourceBlackList();
                blackListAfter.Load(Path.Combine(folder, "ResourceBlackList.dat"));
                Assert.True(blackListAfter.IsEntry("http://bad.example/list"));
            }
            finally
            {
                managers.ForEach(m => m.FilePath = null);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        private static Proxy NewProxy(string ip, int port, int resourceId = 0, string login = "", string password = "")
        {
            var proxy = new Proxy {Ip = IPAddress.Parse(ip), RealIp = IPAddress.Parse(ip), Port = port, ParentResourceId = resourceId, Login = login, Password = password};
            proxy.DefineId();
            return proxy;
        }

        private static string Address(Proxy proxy)
        {
            return (string.IsNullOrEmpty(proxy.Login) ? "" : proxy.Login + ":" + proxy.Password + "@") +
                   (string.IsNullOrEmpty(proxy.Url) ? proxy.IpString : proxy.Url) + ":" + proxy.Port;
        }

        /// <summary>A page served on 127.0.0.1 at a free port while the test runs.</summary>
        private sealed class PageServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();

            public PageServer(string page)
            {
                Url = "http://127.0.0.1:" + WorkerProgramsTests.FreePort() + "/list.html";
                _listener.Prefixes.Add(Url.Replace("list.html", ""));
                _listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext context = _listener.GetContext();
                            byte[] body = Encoding.UTF8.GetBytes(page);
                            context.Response.ContentType = "text/html; charset=utf-8";
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // Stopped.
                    }
                }) {IsBackground = true}.Start();
            }

            public string Url { get; }

            public void Dispose()
            {
                _listener.Close();
            }
        }
    }
}
