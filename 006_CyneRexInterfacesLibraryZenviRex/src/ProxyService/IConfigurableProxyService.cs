namespace CyneRex.InterfacesLibrary.ProxyService
{
    /// <summary>
    /// A provider plug-in the program adds as a source of its own, shown under its service name.
    /// </summary>
    public interface IConfigurableProxyService : ICommonProxyServiceInterface
    {
        string ServiceName { get; }
    }

    /// <summary>
    /// A provider that is used only once its secret key is filled in.
    /// </summary>
    public interface IConfigurableProxyServiceSecretKey : IConfigurableProxyService
    {
        string SecretKey { get; }
    }

    /// <summary>
    /// A provider that is used only once its login and password are filled in.
    /// </summary>
    public interface IConfigurableProxyServiceLoginPassword : IConfigurableProxyService
    {
        string Login { get; }

        string Password { get; }
    }
}
