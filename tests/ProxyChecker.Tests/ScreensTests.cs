using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using CommonTypes;
using DevExpress.XtraEditors;
using Global;
using Global.Network;
using ProxyChecker2;
using ProxyChecker2.Design.Controls;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Factories;
using ProxyChecker2.Filters.Post;
using ProxyChecker2.Filters.Pre;
using ProxyChecker2.Managers;
using ProxyChecker2.ProxyResources;
using Xunit;

namespace ProxyChecker.Tests
{
    [CollectionDefinition("Screens", DisableParallelization = true)]
    public class ScreensCollection : ICollectionFixture<StartedManagers>
    {
    }

    /// <summary>
    /// The managers as the program starts them (Program.Main's settings, the main window's
    /// GlobalManager.Start), in a fresh settings folder; stopped as the window's closing stops them.
    /// </summary>
    public sealed class StartedManagers : IDisposable
    {
        private readonly string _home = Path.Combine(Path.GetTempPath(), "pc2screens" + Guid.NewGuid().ToString("N"));
        private readonly string _savedConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public StartedManagers()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_home, ".config"));
            ProxyProviderFactoryDecorator.Instance.Init(new ProxyProviderFactory());
            SettingsPathPC.InitSettingsPath();
            GlobalSettings.Init(false);
            SettingsPathPC.CreateDirectories();
            GlobalManager.Start();
        }

        public void Dispose()
        {
            GlobalManager.Stop();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _savedConfigHome);
            Directory.Delete(_home, true);
        }
    }

    /// <summary>
    /// The Filters, Rules, Proxies and settings screens, each bound to GlobalManager as the main
    /// window binds it and worked with the pointer and keys on the test's X display.
    /// </summary>
    [Collection("Screens")]
    public class ScreensTests
    {
        [Fact]
        public void RuleBuiltInTheRulesEditorNarrowsTheProxiesPage()
        {
            Seed(Proxy(1, 3128, ProxyProtocolV4.Http, 0), Proxy(2, 1080, ProxyProtocolV4.Socks5, 0));
            OnScreen(() => new RulesControl(), (rules, ui) =>
            {
                rules.BindToManager(GlobalManager.PostFilterManager);
                ui.Show();
                FlowLayoutPanel construct = Find<FlowLayoutPanel>(rules, "constructPanel");
                FilterItemIcon palette = Find<FilterItemIcon>(rules, i => i.ParentFilterItem is ProxyTypeFilterItem);

                ui.Gesture(x => x.Drag(Center(palette), Center(construct)));
                FilterItemIcon added = ui.WaitFor(() => Find<FilterItemIcon>(construct, i => true));
                ui.Gesture(x => x.Click(Center(added)));
                CheckEdit http = ui.WaitFor(() => Find<CheckEdit>(rules, "checkEditHttp"));
                ui.Gesture(x => x.Click(Center(http)));
                // "Save" asks for the rule's name; Enter keeps the offered one.
                ui.Gesture(x => x.Key(0xff0d), delay: 1500, during: rules.FilterSaveClick);

                var proxies = new ProxyControl();
                proxies.RefreshData();
                Find<CheckedListBoxControl>(proxies, c => true).Items.Single(i => i.Description == "Новое правило").CheckState = CheckState.Checked;
                proxies.RefreshData();

                Assert.Equal(new[] {1080}, GlobalManager.ProxiesProvider.ShownInGridProxies.Select(p => p.Port));
                Assert.Matches("Name=\"Новое правило\"[^>]*>\\s*<FilterItem Type=\"ProxyTypeFilterItem\" IsHttp=\"False\"", SavedRules());
            });
        }

        [Fact]
        public void FilterEnabledOnTheFiltersPageDropsTheAliveProxiesItRejects()
        {
            var source = Resource.CreatePredefined(new Uri("http://127.0.0.1:9/filters-test.txt"), ProvidedProxyTypeEnum.http);
            GlobalManager.RQManager.AddResources(new List<Resource> {source});
            Seed(Proxy(3, 3128, ProxyProtocolV4.Http, source.RID), Proxy(4, 8080, ProxyProtocolV4.Http, source.RID));
            OnScreen(() => new FiltersControl(), (filters, ui) =>
            {
                filters.BindToManager(GlobalManager.PreFilterManager);
                ui.Show();
                FlowLayoutPanel construct = Find<FlowLayoutPanel>(filters, "constructPanel");
                FilterItemIcon palette = Find<FilterItemIcon>(filters, i => i.ParentFilterItem is PortFilterItem);

                ui.Gesture(x => x.Drag(Center(palette), Center(construct)));
                FilterItemIcon added = ui.WaitFor(() => Find<FilterItemIcon>(construct, i => true));
                ui.Gesture(x => x.Click(Center(added)));
                TextEdit ports = ui.WaitFor(() => Find<TextEdit>(filters, "textEdit1"));
                ui.Gesture(x =>
                {
                    x.Click(Center(ports));
                    x.Type("8080");
                });
                ui.Gesture(x => x.Key(0xff0d), delay: 1500, during: filters.FilterSaveClick);
                // The new filter is the list's first row; its last cell switches it on.
                DataGridView grid = Find<DataGridView>(filters, g => g.Rows.Count == 1);
                Rectangle cell = grid.GetCellDisplayRectangle(grid.Columns.Cast<DataGridViewColumn>().Last(c => c.Visible).Index, 0, false);
                ui.Gesture(x => x.Click(grid.PointToScreen(new Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2))));
                ui.WaitFor(() => GlobalManager.PCManager.AliveListCount == 1 ? grid : null);

                Assert.Equal(new[] {8080}, GlobalManager.PCManager.CopyOfAliveList.Select(p => p.Port));
                Assert.Single(GlobalManager.PreFilterManager.GetFiltersForLabels(source.Labels));
            });
        }

        [Fact]
        public void SettingsTypedOnTheSettingsPageAreTheCheckersSettings()
        {
            OnScreen(() => new ProxyCheckerSettingsControl(), (settings, ui) =>
            {
                settings.Init();
                ui.Show();
                MemoEdit servers = Find<MemoEdit>(settings, m => true);
                CheckEdit logAutoSearch = Find<CheckEdit>(settings, c => c.Text == "Записывать журнал автопоиска");
                string before = GlobalManager.PCSettings.CheckServerAddressList;

                ui.Gesture(x =>
                {
                    x.Click(Center(servers));
                    x.Key(0xffe3, 0xff57); // Ctrl+End
                    x.Key(0xff0d);
                    x.Type("127.0.0.1/proxy.php");
                    // Leaving the list writes it.
                    x.Click(Center(logAutoSearch));
                });

                Assert.Equal(before + "\r\n127.0.0.1/proxy.php", GlobalManager.PCSettings.CheckServerAddressList);
                Assert.EndsWith(",127.0.0.1/proxy.php", GlobalManager.PCSettings.Data.CheckServerAddress);
                Assert.True(GlobalManager.PCSettings.IsLogAutoSearch);
            });
        }

        [Fact]
        public void TheAddSourceDialogRefusesAnEmptyAddressAndStaysOpen()
        {
            OnScreen(() => new Panel(), (panel, ui) =>
            {
                ui.Show();
                var dialog = new ResSettingsDialog();
                var resource = new Resource
                {
                    ResourceSettings = ResourceSettings.CreatePredefined(ProvidedProxyTypeEnum.PublicProxy),
                    ProxySettings = ProxySettings.CreatePredefined(ProvidedProxyTypeEnum.PublicProxy)
                };
                var result = DialogResult.None;
                bool openAfterOk = false;
                ui.Gesture(x =>
                {
                    Point At(string button) => (Point)dialog.Invoke(new Func<Point>(() => Center(Find<SimpleButton>(dialog, button))));
                    x.Click(At("sbOK"));
                    Thread.Sleep(800);
                    openAfterOk = (bool)dialog.Invoke(new Func<bool>(() => dialog.Visible));
                    x.Click(At("sbCancel"));
                }, delay: 1500, during: () => result = dialog.ShowForEditOne(resource));

                Assert.True(openAfterOk);
                Assert.Equal(DialogResult.Cancel, result);
            });
        }

        [Fact]
        public void TheBlackListOfSourcesRemovesTheAutoFoundSourcesItMatches()
        {
            Resource Source(string name) => new Resource
            {
                ResourceSettings = ResourceSettings.CreatePredefined(new Uri("http://127.0.0.1:9/" + name), ProvidedProxyTypeEnum.PublicProxy),
                ProxySettings = ProxySettings.CreatePredefined(ProvidedProxyTypeEnum.PublicProxy)
            };
            // Labelled as auto-search labels the sources it adds.
            Resource found = Source("found-list.txt");
            found.ResourceSettings.Labels.Add("автодобавлен");
            found.AutoAdded = true;
            Resource own = Source("own-list.txt");
            GlobalManager.RQManager.AddResources(new List<Resource> {found, own});
            List<string> before = GlobalManager.ResourceBlackList.Storage;
            GlobalManager.ResourceBlackList.SetList(new List<string> {"127\\.0\\.0\\.1:9/"});
            try
            {
                OnScreen(() => new ResourceGridControl(), (sources, ui) =>
                {
                    ui.Show();
                    // "Delete the sources?" is answered with Enter (Yes).
                    ui.Gesture(x => x.Key(0xff0d), delay: 1500, during: sources.ApplyBlackListFilter);
                });

                Assert.DoesNotContain(found, GlobalManager.RQManager.Resources);
                Assert.Contains(own, GlobalManager.RQManager.Resources);
            }
            finally
            {
                GlobalManager.ResourceBlackList.SetList(before);
                GlobalManager.RQManager.DeleteResources(new List<Resource> {own});
            }
        }

        private static ProxyData Proxy(int id, int port, ProxyProtocolV4 type, int resourceId)
        {
            return new ProxyData {Id = id, Ip = IPAddress.Parse("127.0.0." + (10 + id)), Port = port, ProxyType = type, Alive = true, ParentResourceId = resourceId};
        }

        private static void Seed(params ProxyData[] alive)
        {
            GlobalManager.PCManager.ClearAliveList();
            foreach (ProxyData proxy in alive)
                GlobalManager.PCManager.PutToAliveListBeforeStart(proxy);
        }

        private static string SavedRules()
        {
            GlobalManager.PostFilterManager.SaveFilters();
            return File.ReadAllText(GlobalManager.PostFilterManager.PathToFilters);
        }

        private static Point Center(Control control) => control.PointToScreen(new Point(control.Width / 2, control.Height / 2));

        private static T Find<T>(Control parent, string name) where T : Control => Find<T>(parent, c => c.Name == name);

        private static T Find<T>(Control parent, Func<T, bool> isIt) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T found && isIt(found))
                    return found;
                T inner = Find(child, isIt);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        /// <summary>
        /// Shows the screen filling a window at the top left of the display, on a thread of its
        /// own, and runs the steps there.
        /// </summary>
        private static void OnScreen<T>(Func<T> create, Action<T, Screen> steps) where T : Control
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var form = new Form {StartPosition = FormStartPosition.Manual, Location = Point.Empty, Size = new Size(640, 480)})
                    {
                        T screen = create();
                        screen.Dock = DockStyle.Fill;
                        form.Controls.Add(screen);
                        steps(screen, new Screen(form));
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
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the screen did not finish");
            if (error != null)
                throw new InvalidOperationException("The screen run failed", error);
        }

        /// <summary>The window of a screen, its message loop, and the user's hand on it.</summary>
        private sealed class Screen
        {
            private readonly Form _form;

            public Screen(Form form)
            {
                _form = form;
            }

            public void Show()
            {
                _form.Show();
                Pump(500);
            }

            /// <summary>
            /// Does the gesture on another thread (after the delay) while this thread runs
            /// <paramref name="during"/> (a call that opens a dialog) or just its message loop.
            /// </summary>
            public void Gesture(Action<XInput> gesture, int delay = 0, Action during = null)
            {
                Exception error = null;
                var hand = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(delay);
                        using (var x = new XInput())
                            gesture(x);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                });
                hand.Start();
                during?.Invoke();
                DateTime until = DateTime.Now.AddSeconds(30);
                while (hand.IsAlive)
                {
                    Assert.True(DateTime.Now < until, "the gesture did not end");
                    Pump(20);
                }
                if (error != null)
                    throw new InvalidOperationException("The gesture failed", error);
                Pump(300);
            }

            public TResult WaitFor<TResult>(Func<TResult> found) where TResult : class
            {
                DateTime until = DateTime.Now.AddSeconds(20);
                TResult result;
                while ((result = found()) == null)
                {
                    Assert.True(DateTime.Now < until, "the screen did not get there");
                    Pump(20);
                }
                return result;
            }

            private static void Pump(int milliseconds)
            {
                DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
                do
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                } while (DateTime.Now < until);
            }
        }

        /// <summary>Pointer and keys through the X test extension, as a user would use them.</summary>
        private sealed class XInput : IDisposable
        {
            private readonly IntPtr _display = XOpenDisplay(null);

            public void Dispose() => XCloseDisplay(_display);

            /// <summary>A click, and a pause so that the next one is not taken for a double click.</summary>
            public void Click(Point at)
            {
                Move(at);
                Button(true);
                Button(false);
                Thread.Sleep(600);
            }

            public void Drag(Point from, Point to)
            {
                Move(from);
                Button(true);
                Thread.Sleep(400);
                for (int i = 1; i <= 10; i++)
                    Move(new Point(from.X + (to.X - from.X) * i / 10, from.Y + (to.Y - from.Y) * i / 10));
                Thread.Sleep(400);
                Button(false);
            }

            /// <summary>Presses the keys (X keysyms, modifiers first) together and lets them go.</summary>
            public void Key(params uint[] keysyms)
            {
                foreach (uint keysym in keysyms)
                    XTestFakeKeyEvent(_display, XKeysymToKeycode(_display, (IntPtr)keysym), true, IntPtr.Zero);
                foreach (uint keysym in Enumerable.Reverse(keysyms))
                    XTestFakeKeyEvent(_display, XKeysymToKeycode(_display, (IntPtr)keysym), false, IntPtr.Zero);
                XFlush(_display);
                Thread.Sleep(60);
            }

            /// <summary>Types digits, small letters, '.' and '/' (keys without shift).</summary>
            public void Type(string text)
            {
                foreach (char c in text)
                    Key(c == '.' ? 0x2eu : c == '/' ? 0x2fu : c);
            }

            private void Move(Point to)
            {
                XTestFakeMotionEvent(_display, -1, to.X, to.Y, IntPtr.Zero);
                XFlush(_display);
                Thread.Sleep(60);
            }

            private void Button(bool press)
            {
                XTestFakeButtonEvent(_display, 1, press, IntPtr.Zero);
                XFlush(_display);
                Thread.Sleep(150);
            }

            [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
            [DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);
            [DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
            [DllImport("libX11.so.6")] private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
            [DllImport("libXtst.so.6")] private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, IntPtr delay);
            [DllImport("libXtst.so.6")] private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool isPress, IntPtr delay);
            [DllImport("libXtst.so.6")] private static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool isPress, IntPtr delay);
        }
    }
}
