using System;
using System.IO;
using Global.SettingsManager.Enums;

namespace Global.SettingsManager
{
    /// <summary>
    /// Folder layout of the settings: AppData\CyneRex\{product}\{major version}\{component}\{sub-component}.
    /// </summary>
    public static class SettingsLocation
    {
        public static string AppDataFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyneRex");

        public static string GetSettingsLocation(Products product)
        {
            return Path.Combine(AppDataFolder, product == Products.Common ? "ZenviRex" : product.ToString());
        }

        public static string GetSettingsLocation(Products product, int version)
        {
            return Path.Combine(GetSettingsLocation(product), version.ToString());
        }

        public static string GetSettingsLocation(Products product, int version, Components component)
        {
            return Path.Combine(GetSettingsLocation(product, version), component.ToString());
        }

        public static string GetSettingsLocation(Products product, int version, Components component, string subComponent)
        {
            return Path.Combine(GetSettingsLocation(product, version, component), subComponent);
        }
    }
}
