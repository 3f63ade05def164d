using System;
using System.IO;
using Global.SettingsManager;
using NLog;

namespace CommonTypes.Helpers.AutoSearchLog
{
    /// <summary>
    /// The log of the automatic source search: while IsActive, each Write adds a dated line to
    /// Logs/AutoSearch.log in the settings folder. Trace lines (whole pages) go to the program's
    /// trace log.
    /// </summary>
    public class AutoSearchLogger
    {
        private static readonly Logger _log = LogManager.GetCurrentClassLogger();

        private readonly object _sync = new object();

        public bool IsActive { get; set; }

        public void Write(string message)
        {
            if (!IsActive)
                return;
            try
            {
                var path = Path.Combine(SettingsLocationManager.Instance.BaseLocation, "Logs", "AutoSearch.log");
                lock (_sync)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                _log.Debug(ex, "AutoSearchLogger.Write");
            }
        }

        public void Trace(string message)
        {
            if (IsActive)
                _log.Trace(message);
        }
    }
}
