using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace ProxyChecker.Tests
{
    public class BaseMonitorTests
    {
        // Runs a command as the user nobody, who may not raise a process's priority.
        private const string AsNobody = "--reuid=nobody --regid=nogroup --clear-groups ";

        private static Process StartCopy(string program, string name, string args, string dir, string user = null, bool niced = false)
        {
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, name);
            File.Copy(program, path, true);
            var command = (user == null ? "" : "setpriv " + user) + (niced ? "nice -n 19 " : "") + path + " " + args;
            var file = command.Split(' ')[0];
            return Process.Start(new ProcessStartInfo(file, command.Substring(file.Length + 1)) {UseShellExecute = false});
        }

        [Theory]
        [InlineData(null)]
        [InlineData(AsNobody)]
        public void KillsBusyWatchedProcessAndEndsWithoutHost(string user)
        {
            var root = Path.Combine(Path.GetTempPath(), "bm" + Guid.NewGuid().ToString("N"));
            var settings = Path.Combine(root, "cfg", "CyneRex", "ZenviRex", "Settings");
            Directory.CreateDirectory(settings);
            File.WriteAllText(Path.Combine(settings, "globalsettings.settings"),
                "<Settings><Setting Section=\"ZenviRex\" Group=\"Instance\" Key=\"high_priority_timeout\">100</Setting></Settings>");

            Process.Start("chmod", $"-R a+rwX {root}").WaitForExit();

            var host = StartCopy("/usr/bin/sleep", "ProxyChecker", "300", Path.Combine(root, "h"), user);
            // A niced process, checked before the busy one, whose priority nobody may not raise.
            var niced = StartCopy("/usr/bin/sleep", "CheckingProcessor", "300", Path.Combine(root, "n"), user, true);
            // A shell loop keeps a core busy on its own; a writer such as yes only runs as fast as
            // this host reads its pipe.
            var busy = StartCopy("/bin/sh", "CheckingProcessor", "-c \"while :; do :; done\"", Path.Combine(root, "b"), user);
            var idle = StartCopy("/usr/bin/sleep", "CheckingProcessor", "300", Path.Combine(root, "i"), user);
            var psi = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BaseMonitor.exe"))
                {UseShellExecute = false};
            if (user != null)
                psi = new ProcessStartInfo("setpriv", $"{user} mono {psi.FileName}") {UseShellExecute = false};
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(root, "cfg");
            psi.EnvironmentVariables["HOME"] = root;
            var monitor = Process.Start(psi);
            try
            {
                Assert.True(busy.WaitForExit(120000), "the busy process was not killed");
                Assert.False(idle.HasExited);
                Assert.False(niced.HasExited);
                Assert.False(monitor.HasExited);

                host.Kill();
                Assert.True(monitor.WaitForExit(15000), "the monitor did not end with its host");
            }
            finally
            {
                foreach (var p in new[] {host, niced, busy, idle, monitor})
                {
                    if (!p.HasExited) p.Kill();
                }
            }
        }
    }
}
