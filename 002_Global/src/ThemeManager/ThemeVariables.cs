namespace ThemeManager
{
    /// <summary>
    /// The colour theme chosen at start (setting ProxyChecker2/Style/ColorTheme); windows pick
    /// their text colours by it.
    /// </summary>
    public static class ThemeVariables
    {
        public static bool IsDarkMode { get; set; }
    }
}
