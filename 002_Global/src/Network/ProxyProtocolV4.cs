namespace Global.Network
{
    /// <summary>
    /// Values 4 and 5 match the SOCKS version numbers; HTTP is 0.
    /// </summary>
    public enum ProxyProtocolV4
    {
        HTTP = 0,
        SOCKS4 = 4,
        SOCKS5 = 5
    }
}
