namespace CyneRex.InterfacesLibrary.Enums.Http
{
    /// <summary>
    /// Which engine executes a request: AsInReqEditor is the Chilkat engine, ZenvalorLib the
    /// System.Net.Http one, and CustomClient leaves the choice to the ZenviRex/Http/ZenvalorClient
    /// setting.
    /// </summary>
    public enum HttpClientSettings
    {
        AsInReqEditor,
        ZenvalorLib,
        CustomClient
    }
}
