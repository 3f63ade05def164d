namespace CommonTypes
{
    /// <summary>
    /// How a source's page is fetched: None until it is decided (both ways are tried and the one
    /// that finds more proxies is kept), Curl for a plain download, WebBrowser for a page whose
    /// scripts must run. Indeterminate: several sources edited at once disagree.
    /// </summary>
    public enum ExecJS
    {
        None,
        Curl,
        WebBrowser,
        Indeterminate
    }
}
