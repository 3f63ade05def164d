namespace Global
{
    /// <summary>
    /// One-time flags kept in the global settings (section "Flags").
    /// </summary>
    public static class FlagChecker
    {
        /// <summary>
        /// True the first time: when the flag does not hold <paramref name="value"/> yet. The flag
        /// is then set to it, and the settings file written when <paramref name="save"/>.
        /// </summary>
        public static bool CheckFlag(string group, string key, bool value, bool save)
        {
            var settings = GlobalSettings.Settings;
            if (settings.ReadSetting("Flags", group, key, !value, false) == value)
                return false;
            settings.WriteSetting("Flags", group, key, value, save);
            return true;
        }
    }
}
