using System;
using System.IO;
using Global.SettingsManager.Enums;

namespace Global.SettingsManager
{
    /// <summary>
    /// The settings folder of this process. The program sets it from its product and version;
    /// a helper process is handed the same folder on its command line.
    /// </summary>
    public class SettingsLocationManager
    {
        private static readonly Lazy<SettingsLocationManager> _instance =
            new Lazy<SettingsLocationManager>(() => new SettingsLocationManager());

        public static SettingsLocationManager Instance => _instance.Value;

        private SettingsLocationManager()
        {
            BaseLocation = WithSeparator(SettingsLocation.GetSettingsLocation(Products.Common));
        }

        /// <summary>
        /// The folder with a trailing separator, so a file name can be appended to it.
        /// </summary>
        public string BaseLocation { get; private set; }

        public void Init(Products product, int version)
        {
            Init(SettingsLocation.GetSettingsLocation(product, version));
        }

        public void Init(string baseLocation)
        {
            BaseLocation = WithSeparator(baseLocation.Trim().Trim('"'));
            Directory.CreateDirectory(GetLocation(SettingsType.Common));
        }

        public string GetLocation(SettingsType type)
        {
            return type == SettingsType.Common
                ? WithSeparator(Path.Combine(BaseLocation, Components.Settings.ToString()))
                : BaseLocation;
        }

        public string GetFilePath(SettingsType type, string fileName)
        {
            return Path.Combine(GetLocation(type), fileName);
        }

        private static string WithSeparator(string path)
        {
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }
    }
}
