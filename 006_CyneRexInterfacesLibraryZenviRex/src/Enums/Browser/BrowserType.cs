namespace CyneRex.InterfacesLibrary.Enums.Browser
{
    /// <summary>
    /// Browser engines an instance can be run with.
    /// </summary>
    public enum BrowserType
    {
        Chrome,
        Firefox
    }
}
