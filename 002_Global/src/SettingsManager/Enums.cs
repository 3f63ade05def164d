namespace Global.SettingsManager.Enums
{
    /// <summary>
    /// Products whose settings live under the manufacturer's AppData folder.
    /// </summary>
    public enum Products
    {
        Common,
        ProxyChecker
    }

    public enum Components
    {
        Settings
    }

    /// <summary>
    /// None is the product's version folder itself; Common is its Settings sub-folder.
    /// </summary>
    public enum SettingsType
    {
        None,
        Common
    }
}
