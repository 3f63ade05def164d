using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraWizard;
using InstHost;
using InstInterface;
using SupportLib.Services;
using Xunit;

namespace ProxyChecker.Tests
{
    /// <summary>
    /// The installer program's wizard (InstHost) driven in-process through its own navigation: the
    /// install run of the 008 product into a temporary folder, and the uninstall run.
    /// </summary>
    [Collection("Installed product")]
    public class InstallerWizardTests : IDisposable
    {
        private const string PackName = "ZenvalorProxyCheckerDemo-EN-v3.8.2.0.pack";
        private readonly string dir = Path.Combine(Path.GetTempPath(), "wiz" + Guid.NewGuid().ToString("N"));

        public InstallerWizardTests()
        {
            Directory.CreateDirectory(dir);
            // The instruction opens its product pack by a path relative to the working folder.
            File.WriteAllBytes(PackName, InstallerTests.Zip("Progs/ProxyChecker.exe", "Progs/Data/proxies.txt"));
            InstallerTests.UsePayload(dir, InstallerTests.Zip("Settings/"), InstallerTests.Zip("uninstall.dll"));
        }

        public void Dispose()
        {
            AppSettings.Instance.Uninstall = false;
            File.Delete(PackName);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void InstallRunGoesFromTheWelcomePageToTheFinalReport()
        {
            try
            {
                List<string> report = InstallThroughWizard();

                Assert.Equal(new List<string> {"Product: ZenvalorProxyChecker Demo(EN) v.3.8.2.0 - installed"}, report);
                Assert.True(File.Exists(dir + "\\EN\\ZenvalorProxyChecker Demo\\3.8.2.0\\Progs\\ProxyChecker.exe"));
                Assert.True(File.Exists(dir + "\\EN ZenvalorProxyChecker Demo 3.8.2.0\\uninstall.exe"));
                ProductDescription registered;
                Assert.True(InstallerTests.IsRegistered(out registered));
                Assert.Equal(dir + "\\EN\\ZenvalorProxyChecker Demo\\3.8.2.0\\", registered.InstallDir);
            }
            finally
            {
                UninstallThroughWizard();
            }
        }

        [Fact]
        public void UninstallRunRemovesTheInstalledProduct()
        {
            InstallThroughWizard();

            List<string> report = UninstallThroughWizard();

            Assert.Equal(new List<string> {"Product: ZenvalorProxyChecker Demo(EN) v.3.8.2.0 - removed"}, report);
            Assert.False(File.Exists(dir + "\\EN\\ZenvalorProxyChecker Demo\\3.8.2.0\\Progs\\ProxyChecker.exe"));
            Assert.False(Directory.Exists(dir + "\\EN\\ZenvalorProxyChecker Demo\\3.8.2.0"));
            Assert.False(File.Exists(dir + "\\EN ZenvalorProxyChecker Demo 3.8.2.0\\uninstall.exe"));
            ProductDescription registered;
            Assert.False(InstallerTests.IsRegistered(out registered));
        }

        /// <summary>
        /// Welcome, products, terms (accepted), requirements, folder, files, shortcuts (none
        /// chosen), final report. The requirements page keeps Next off under Mono (the WMI check
        /// fails), so the run goes on there by the test system's command, as on Windows.
        /// </summary>
        private List<string> InstallThroughWizard()
        {
            return RunWizard(false, wizard =>
            {
                Next(wizard, typeof(ProductListControl));
                Next(wizard, typeof(TermsOfServicesControl));
                Assert.False(wizard.SelectedPage.AllowNext);
                Find<CheckEdit>(wizard.SelectedPage).Checked = true;
                Next(wizard, typeof(RequirementsControl));
                WaitFor(() => wizard.SelectedPage.AllowBack);
                if (Find<RequirementsControl>(wizard.SelectedPage) != null)
                    InstallerService.Instance.ExecuteCommand("Next");
                WaitFor(() => Find<ChoosePathControl>(wizard.SelectedPage) != null);
                Find<ButtonEdit>(wizard.SelectedPage).Text = dir;
                Next(wizard, typeof(FilesOperationsControl));
                WaitFor(() => Find<ShortcutsControl>(wizard.SelectedPage) != null);
                foreach (CheckedListBoxItem item in Find<CheckedListBoxControl>(wizard.SelectedPage).Items)
                    item.CheckState = CheckState.Unchecked;
                Next(wizard, typeof(FinalReportControl));
            });
        }

        /// <summary>Welcome, products, removal options (as offered), files, final report.</summary>
        private List<string> UninstallThroughWizard()
        {
            return RunWizard(true, wizard =>
            {
                Next(wizard, typeof(ProductListControl));
                Next(wizard, typeof(UninstalDetailsControl));
                Next(wizard, typeof(FilesOperationsControl));
                WaitFor(() => Find<FinalReportControl>(wizard.SelectedPage) != null);
            });
        }

        /// <summary>
        /// Shows the wizard in install or uninstall mode on a thread of its own, runs the steps and
        /// returns the lines of the final report.
        /// </summary>
        private static List<string> RunWizard(bool uninstall, Action<WizardControl> steps)
        {
            List<string> report = null;
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    AppSettings.Instance.Uninstall = uninstall;
                    using (var form = new InstallerWizardForm())
                    {
                        form.Show();
                        WizardControl wizard = form.Controls.OfType<WizardControl>().Single();
                        steps(wizard);
                        report = Find<ImageListBoxControl>(wizard.SelectedPage).Items.Cast<object>().Select(i => i.ToString()).ToList();
                        form.Close();
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(3)), "the wizard did not finish");
            if (error != null)
                throw new InvalidOperationException("The wizard run failed", error);
            return report;
        }

        /// <summary>Presses Next and waits for the page that holds a control of the type.</summary>
        private static void Next(WizardControl wizard, Type page)
        {
            wizard.SelectNextPage();
            WaitFor(() => FindAll<Control>(wizard.SelectedPage).Any(page.IsInstanceOfType));
        }

        private static void WaitFor(Func<bool> condition)
        {
            DateTime until = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, "the wizard did not get there");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private static T Find<T>(Control parent) where T : Control
        {
            return FindAll<T>(parent).FirstOrDefault();
        }

        private static IEnumerable<T> FindAll<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (T inner in FindAll<T>(child))
                    yield return inner;
            }
        }
    }
}
