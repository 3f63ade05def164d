using System;
using System.IO;
using System.Reflection;

namespace Global.Config
{
    /// <summary>
    /// Product details of this build: culture and locale, version and build date of the program
    /// that runs.
    /// </summary>
    public static class BuildInfo
    {
        private static readonly Assembly Program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

        public const string ProductCulture = "ru-RU";
        public const string ProductUICulture = "ru";
        public const string ProductLocale = "ru-RU";
        public const string ProductVariant = "Demo";
        public const string ProductSuffix = "";
        public const string Manufacturer = "CyneRex";

        public static readonly string ProductVersion = Program.GetName().Version.ToString();

        public static readonly DateTime BuildDate = File.GetLastWriteTime(Program.Location);

        public static readonly string BuildId = Program.ManifestModule.ModuleVersionId.ToString("N");
    }
}
