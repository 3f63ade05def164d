namespace CommonTypes.Helpers.HttpLog
{
    /// <summary>
    /// The HTTP traffic log of the ZenvalorLib engine. The engine creates it but writes nothing to
    /// it, so it has no members yet.
    /// </summary>
    public class HttpLogger
    {
    }
}
