using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ProxyChecker.Tests
{
    [CollectionDefinition("Main window", DisableParallelization = true)]
    public class MainWindowCollection
    {
    }

    /// <summary>
    /// The main program as the README starts it (out/ProxyChecker.exe, a fresh settings folder),
    /// seen and driven through its windows on the test's X display.
    /// </summary>
    [Collection("Main window")]
    public class MainWindowTests
    {
        private const string TitlePrefix = "ProxyChecker Demo v";

        [Fact]
        public void StartShowsTheDemoWindowAndClosingSavesWhatTheManagersStartedAndEnds()
        {
            using (var program = new RunningProgram())
            using (var x = new X11Windows())
            {
                IntPtr window = program.WaitFor(x, name => name.StartsWith(TitlePrefix)).Single();
                // The main page's figures are read from the started managers.
                program.WaitFor(x, name => name == "0/0");

                x.Close(window);

                Assert.True(program.Process.WaitForExit(60000), "the program did not end after its window was closed");
                string settings = program.SettingsFolder;
                // The default rules are made when the managers start and saved when they stop.
                Assert.Contains("Anonymous", File.ReadAllText(Path.Combine(settings, "PostFilters.xml")));
                Assert.True(File.Exists(Path.Combine(settings, "Configuration.xml")));
            }
        }

        [Fact]
        public void ClickOnTheAliveProxiesFigureShowsTheProxiesPage()
        {
            using (var program = new RunningProgram())
            using (var x = new X11Windows())
            {
                // The three figures show "0" until the first refresh fills them in (sources "0/0").
                program.WaitFor(x, name => name == "0/0");
                IntPtr aliveFigure = program.WaitFor(x, name => name == "0").Single();
                Assert.Empty(x.FindViewable(name => name == "Число в списке:"));

                x.Click(aliveFigure);

                program.WaitFor(x, name => name == "Число в списке:", 20);
                Assert.Empty(x.FindViewable(name => name == "Живой список"));
            }
        }

        private sealed class RunningProgram : IDisposable
        {
            private readonly string _home = Path.Combine(Path.GetTempPath(), "pc2home" + Guid.NewGuid().ToString("N"));

            public RunningProgram()
            {
                Directory.CreateDirectory(_home);
                var startInfo = new ProcessStartInfo(Path.Combine(CheckScriptFixture.Out, "ProxyChecker.exe"))
                {
                    UseShellExecute = false,
                    WorkingDirectory = CheckScriptFixture.Out
                };
                startInfo.EnvironmentVariables["HOME"] = _home;
                startInfo.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(_home, ".config");
                startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
                Process = Process.Start(startInfo);
            }

            public Process Process { get; }

            public string SettingsFolder =>
                Path.Combine(Directory.GetDirectories(Path.Combine(_home, ".config", "CyneRex", "ProxyChecker")).Single(), "Settings");

            /// <summary>
            /// Waits (the start takes some 20 s) until a window so named is on screen.
            /// </summary>
            public System.Collections.Generic.List<IntPtr> WaitFor(X11Windows x, Func<string, bool> isName, int seconds = 120)
            {
                for (int i = 0; i < seconds * 2; i++)
                {
                    var found = x.FindViewable(isName);
                    if (found.Count > 0)
                        return found;
                    Assert.False(Process.HasExited, "the program ended");
                    Thread.Sleep(500);
                }
                throw new TimeoutException("no such window");
            }

            public void Dispose()
            {
                if (!Process.HasExited)
                    Process.Kill();
                Process.WaitForExit(10000);
                Directory.Delete(_home, true);
            }
        }
    }
}
