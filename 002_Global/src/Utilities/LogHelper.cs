using System.IO;
using NLog;
using NLog.Config;

namespace Global.Utilities
{
    public static class LogHelper
    {
        public const string ConfigFileName = "NLog.config";

        /// <summary>
        /// Loads NLog.config from the program's folder into NLog, re-read on change when
        /// <paramref name="autoReload"/> is set. Returns whether logging is configured: false when
        /// the file is missing or does not load.
        /// </summary>
        public static bool ReadAndUpdateNLogConfig(bool autoReload)
        {
            var path = Path.Combine(Variables.StartupPath, ConfigFileName);
            if (!File.Exists(path))
                return false;
            try
            {
                LogManager.Configuration = new XmlLoggingConfiguration(path) {AutoReload = autoReload};
                return true;
            }
            catch (NLogConfigurationException e)
            {
                LogManager.GetCurrentClassLogger().Debug(e, "Could not read {0}", path);
                return false;
            }
        }
    }
}
