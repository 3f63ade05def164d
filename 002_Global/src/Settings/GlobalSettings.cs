using System;
using System.IO;
using Global.SettingsManager;
using Global.SettingsManager.Enums;

namespace Global
{
    /// <summary>
    /// The settings shared by the program and its helper processes, kept in
    /// globalsettings.settings in the Settings folder of SettingsLocationManager.
    /// </summary>
    public static class GlobalSettings
    {
        public const string FileName = "globalsettings.settings";

        private static SettingsStorage _settings;

        /// <summary>
        /// Opened from the file on first use when Init was not called.
        /// </summary>
        public static SettingsStorage Settings
        {
            get
            {
                if (_settings == null)
                {
                    Init(false);
                }

                return _settings;
            }
        }

        /// <summary>
        /// Folder for temporary files (cookies, downloads), under the settings folder.
        /// </summary>
        public static string TrashFolder { get; private set; }

        /// <summary>
        /// (Re)reads the settings from the file of the current settings folder. A read-only store
        /// never writes the file.
        /// </summary>
        public static void Init(bool readOnly)
        {
            var manager = SettingsLocationManager.Instance;
            TrashFolder = Path.Combine(manager.BaseLocation, "Trash");
            try
            {
                Directory.CreateDirectory(TrashFolder);
            }
            catch (Exception)
            {
                // The folder is made again by whoever writes into it.
            }

            _settings = new SettingsStorage(manager.GetFilePath(SettingsType.Common, FileName), readOnly);
        }
    }
}
