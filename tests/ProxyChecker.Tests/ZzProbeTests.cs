using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonTypes;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.ProxyResources;
using Xunit;
namespace ProxyChecker.Tests
{
    public class ZzProbeTests
    {
        [Fact]
        public void Probe()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", "/tmp/pc9/probehome");
            ProxyChecker2.SettingsPathPC.InitSettingsPath();
            Global.GlobalSettings.Init(false);
            ProxyChecker2.Factories.ProxyProviderFactoryDecorator.Instance.Init(new ProxyChecker2.Factories.ProxyProviderFactory());
            ProxyChecker2.Managers.GlobalManager.Start();
            ProxyChecker2.Managers.GlobalManager.RQManager.Load();
            var orig = new List<Resource> { Resource.CreatePredefined(new Uri("http://a.example/x"), ProvidedProxyTypeEnum.PublicProxy), Resource.CreatePredefined(new Uri("http://b.example/y"), ProvidedProxyTypeEnum.PublicProxy) };
            ProxyChecker2.Managers.GlobalManager.RQManager.AddResources(orig);
            var list = CommonTypes.CollectionExtensions.Clones(orig);
            var dlg = new ResSettingsDialog();
            Exception error = null;
            var t = new Timer { Interval = 1500 };
            t.Tick += delegate {
                t.Stop();
                try {
                    var ctl = dlg.GetType().GetField("resourceSettingsControl1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg);
                    var ce = (CheckBox)ctl.GetType().GetField("ceUseLocalAddresses", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ctl);
                    ce.Checked = true;
                    dlg.GetType().GetMethod("SbOkClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dlg, new object[] { null, EventArgs.Empty });
                } catch (Exception e) { error = e; }
                dlg.Close();
            };
            t.Start();
            dlg.ShowForEditMulti(list);
            Assert.True(error == null, error?.ToString());
            Assert.Equal(1, list[0].IsUseLocalAddresses);
            Assert.Equal(1, orig[0].IsUseLocalAddresses);
        }
    }
}
