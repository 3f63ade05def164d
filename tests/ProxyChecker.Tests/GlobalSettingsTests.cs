using System;
using System.Diagnostics;
using System.IO;
using Global;
using Global.Config;
using Global.SettingsManager;
using Xunit;

namespace ProxyChecker.Tests
{
    public class GlobalSettingsTests
    {
        [Fact]
        public void WrittenValueIsReadBackAfterRestartAndAbsentKeyGivesDefault()
        {
            var dir = Path.Combine(Path.GetTempPath(), "gs" + Guid.NewGuid().ToString("N"));
            SettingsLocationManager.Instance.Init(dir);
            GlobalSettings.Init(false);
            GlobalSettings.Settings.WriteSetting("ZenviRex", "Ftp", "Timeout", 42, true);

            GlobalSettings.Init(false);

            Assert.Equal(42, GlobalSettings.Settings.ReadSetting("ZenviRex", "Ftp", "Timeout", 300));
            Assert.Equal("Light", GlobalSettings.Settings.ReadSetting("ProxyChecker2", "Style", "ColorTheme", "Light", false));
            Assert.True(Directory.Exists(GlobalSettings.TrashFolder));
        }

        [Fact]
        public void CommonConfigTravelsThroughTheEnvironment()
        {
            var saved = CommonConfig.Instance;
            try
            {
                CommonConfig.Instance = new CommonConfig {ProductName = "ZenvalorProxyChecker", ProductVersion = "3.8.2", BuildDate = new DateTime(2026, 7, 15)};
                var psi = new ProcessStartInfo("child.exe") {UseShellExecute = false};
                CommonConfigHelper.WriteConfigIntoEnvironment(psi);
                CommonConfig.Instance = null;

                Environment.SetEnvironmentVariable("ZlCommonConfig", psi.EnvironmentVariables["ZlCommonConfig"]);
                CommonConfigHelper.ReadConfigFromEnvironment();

                Assert.Equal("3.8.2", CommonConfig.Instance.ProductVersion);
                Assert.Equal(new DateTime(2026, 7, 15), CommonConfig.Instance.BuildDate);
            }
            finally
            {
                CommonConfig.Instance = saved;
                Environment.SetEnvironmentVariable("ZlCommonConfig", null);
            }
        }
    }
}
