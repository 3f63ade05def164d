using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CommonTypes;
using CyneRex.FTP;
using CyneRex.InterfacesLibrary.Enums.Ftp;
using Global.Ftp;
using Global.Network;
using ProxyChecker2.Filters;
using ProxyChecker2.Filters.Post;
using ProxyChecker2.Managers;
using ProxyChecker2.OutputTasks;
using Xunit;

namespace ProxyChecker.Tests
{
    /// <summary>
    /// Output tasks as the main window runs them: read from OutputTasks.xml at start, run by the
    /// 5 s timer's ExecuteTasks (the FTP ones against the servers of .ci/ftp-servers), the local
    /// one answering on the output web server; and the provider's choice of alive proxies.
    /// </summary>
    [Collection("Screens")]
    public class OutputTasksTests
    {
        [Fact]
        public void TasksOfOutputTasksXmlPublishTheAliveProxiesToAFileFtpAndTheLocalAddress()
        {
            Seed(Proxy(21, 3128, ProxyProtocolV4.Http, 50), Proxy(22, 1080, ProxyProtocolV4.Socks5, 10, "joe", "pw"));
            string file = Path.Combine(Path.GetTempPath(), "pc2out" + Guid.NewGuid().ToString("N") + ".txt");
            string folder = "t" + Guid.NewGuid().ToString("N");
            string ftp = "Login=\"ftptest\" Server=\"127.0.0.1\" Port=\"2121\" Protocol=\"FTP\" IsRemoveAfterGet=\"False\" " +
                         "CountOfProxies=\"0\" ProxyFormat=\"[ip]:[port]\" IsRandom=\"False\" Interval=\"00:10:00\" RuleName=\"Socks\"";
            File.WriteAllText(GlobalManager.ProxiesProvider.SavePath,
                "<Tasks>" +
                $"<Task Type=\"OutputTaskHDD\" Interval=\"00:10:00\" Name=\"file\" RuleName=\"\" IsRemoveAfterGet=\"False\" CountOfProxies=\"0\" ProxyFormat=\"[auth][ip]:[port]\" Path=\"{file}\" IsAppend=\"False\" IsRandom=\"False\" />" +
                $"<Task Type=\"OutputTaskFtp\" Name=\"ftp\" Pass=\"ftptest-pw\" Path=\"/{folder}/proxies.txt\" {ftp} />" +
                $"<Task Type=\"OutputTaskFtp\" Name=\"bad login\" Pass=\"not-the-password\" Path=\"/{folder}/other.txt\" {ftp} />" +
                "<Task Type=\"OutputTaskLocalhost\" Name=\"web\" RuleName=\"Socks\" IsRemoveAfterGet=\"False\" CountOfProxies=\"0\" ProxyFormat=\"[type] [ip]:[port]\" IsRandom=\"False\" />" +
                "</Tasks>");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            GlobalManager.PCSettings.OutputTaskLocalhostPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            try
            {
                GlobalManager.StartOutputTasks();
                GlobalManager.ProxiesProvider.ExecuteTasks();

                var tasks = GlobalManager.ProxiesProvider.Tasks;
                Assert.Equal(new[] {"file", "ftp", "bad login", "web"}, tasks.Select(t => t.Name));
                Assert.Equal(new[] {"127.0.0.21:3128", "joe:pw@127.0.0.22:1080"}, File.ReadAllLines(file).OrderBy(l => l));
                Assert.True(tasks[0].IsLastExecuteSuccess);

                Assert.True(tasks[1].IsLastExecuteSuccess);
                Assert.False(tasks[2].IsLastExecuteSuccess);
                string back = Path.Combine(Path.GetTempPath(), "pc2back" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(back);
                var user = new FtpAuthorization("ftptest", "ftptest-pw");
                FtpExecutor.DownloadFile(out _, "127.0.0.1", 2121, FileTransferProtocolTypeV4.FTP, user, new FtpProxies(), $"{folder}/proxies.txt", back, false, false);
                Assert.Equal("127.0.0.22:1080\r\n", File.ReadAllText(Path.Combine(back, "proxies.txt")));
                FtpExecutor.RemoveDirectory(out _, "127.0.0.1", 2121, FileTransferProtocolTypeV4.FTP, user, new FtpProxies(), folder, false);
                Directory.Delete(back, true);

                var web = (OutputTaskLocalhost)tasks[3];
                using (var client = new WebClient {Proxy = null})
                    Assert.Equal("socks5 127.0.0.22:1080\r\n", client.DownloadString(web.Address));
                Assert.True(web.IsLastExecuteSuccess);

                // The next tick finds no task due before its interval has passed.
                File.Delete(file);
                GlobalManager.ProxiesProvider.ExecuteTasks();
                Assert.False(File.Exists(file));
            }
            finally
            {
                foreach (OutputTaskLocalhost web in GlobalManager.ProxiesProvider.Tasks.OfType<OutputTaskLocalhost>())
                    web.Unbind(web.RuleName);
                GlobalManager.ProxiesProvider.Tasks.Clear();
                File.Delete(file);
            }
        }

        [Fact]
        public void ProxiesAreChosenByTheRuleInItsSortOrderUpToTheCountAndTakenOutWhenAsked()
        {
            Seed(Proxy(31, 80, ProxyProtocolV4.Http, 5), Proxy(32, 1081, ProxyProtocolV4.Socks5, 300),
                Proxy(33, 1082, ProxyProtocolV4.Socks4, 100), Proxy(34, 1083, ProxyProtocolV4.Socks5, 200));
            var rule = new Filter {Name = "Socks by latency"};
            rule.Items.Add(new ProxyTypeFilterItem {IsHttp = false});
            rule.Items.Add(new SortByLatencyFilterItem());
            GlobalManager.PostFilterManager.Filters.Add(rule);
            var provider = GlobalManager.ProxiesProvider;
            try
            {
                Assert.Equal(new[] {100, 200, 300}, provider.GetProxy(rule.Name, 0, false, false).Select(p => p.Latency));
                Assert.Equal(new[] {100, 200}, provider.GetProxy(rule.Name, 2, false, false).Select(p => p.Latency));
                // No rule takes every alive proxy; a rule nobody has takes none.
                Assert.Equal(4, provider.GetProxy("", 0, false, false).Count);
                Assert.Empty(provider.GetProxy("No such rule", 0, false, false));
                var random = provider.GetProxy(rule.Name, 2, false, true);
                Assert.Equal(2, random.Count);
                Assert.DoesNotContain(random, p => p.Latency == 5);
                Assert.Equal(4, GlobalManager.PCManager.AliveListCount);

                Assert.Equal(new[] {100}, provider.GetProxy(rule.Name, 1, true, false).Select(p => p.Latency));
                Assert.Equal(200, provider.GetProxy(rule.Name).Latency);
                Assert.Equal(new[] {80, 1081}, GlobalManager.PCManager.CopyOfAliveList.Select(p => p.Port).OrderBy(p => p));
                Assert.Equal(300, provider.GetRandomProxyWithoutDel(rule.Name).Latency);
                Assert.Equal(2, GlobalManager.PCManager.AliveListCount);
            }
            finally
            {
                GlobalManager.PostFilterManager.Filters.Remove(rule);
            }
        }

        private static ProxyData Proxy(int id, int port, ProxyProtocolV4 type, int latency, string login = null, string password = null)
        {
            return new ProxyData {Id = id, Ip = IPAddress.Parse("127.0.0." + id), Port = port, ProxyType = type, Alive = true, Latency = latency, Login = login, Password = password};
        }

        private static void Seed(params ProxyData[] alive)
        {
            GlobalManager.PCManager.ClearAliveList();
            foreach (ProxyData proxy in alive)
                GlobalManager.PCManager.PutToAliveListBeforeStart(proxy);
        }
    }
}
