namespace CyneRex.InterfacesLibrary.Enums.Http
{
    /// <summary>
    /// Request methods; GET is the default value.
    /// </summary>
    public enum HttpMethod
    {
        GET,
        POST,
        PUT,
        PATCH,
        DELETE,
        HEAD,
        TRACE,
        OPTIONS
    }
}
