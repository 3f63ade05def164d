/*
 * Proxy protocol kinds; Socks4 and Socks5 carry their version numbers as values.
 */
namespace Global.Network
{
    public enum ProxyProtocolV4
    {
        Http = 0,
        Socks4 = 4,
        Socks5 = 5
    }
}
