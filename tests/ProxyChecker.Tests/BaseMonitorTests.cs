using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace ProxyChecker.Tests
{
    public class BaseMonitorTests
    {
        private static Process StartCopy(string program, string name, string args, string dir)
        {
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, name);
            File.Copy(program, path, true);
            return Process.Start(new ProcessStartInfo(path, args) {UseShellExecute = false});
        }

        [Fact]
        public void KillsBusyWatchedProcessAndEndsWithoutHost()
        {
            var root = Path.Combine(Path.GetTempPath(), "bm" + Guid.NewGuid().ToString("N"));
            var settings = Path.Combine(root, "cfg", "CyneRex", "ZenviRex", "Settings");
            Directory.CreateDirectory(settings);
            File.WriteAllText(Path.Combine(settings, "globalsettings.settings"),
                "<Settings><Setting Section=\"ZenviRex\" Group=\"Instance\" Key=\"high_priority_timeout\">100</Setting></Settings>");

            var host = StartCopy("/usr/bin/sleep", "ProxyChecker", "300", Path.Combine(root, "h"));
            // A shell loop keeps a core busy on its own; a writer such as yes only runs as fast as
            // this host reads its pipe.
            var busy = StartCopy("/bin/sh", "CheckingProcessor", "-c \"while :; do :; done\"", Path.Combine(root, "b"));
            var idle = StartCopy("/usr/bin/sleep", "CheckingProcessor", "300", Path.Combine(root, "i"));
            var psi = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BaseMonitor.exe"))
                {UseShellExecute = false};
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(root, "cfg");
            var monitor = Process.Start(psi);
            try
            {
                Assert.True(busy.WaitForExit(120000), "the busy process was not killed");
                Assert.False(idle.HasExited);
                Assert.False(monitor.HasExited);

                host.Kill();
                Assert.True(monitor.WaitForExit(15000), "the monitor did not end with its host");
            }
            finally
            {
                foreach (var p in new[] {host, busy, idle, monitor})
                {
                    if (!p.HasExited) p.Kill();
                }
            }
        }
    }
}
