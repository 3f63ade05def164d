using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyneRex.InterfacesLibrary.ProxyService
{
    /// <summary>
    /// A proxy provider plug-in (a *Proxy*.dll beside the program): it hands out its current list
    /// of proxies, one "host:port" (or "login:password@host:port") entry each.
    /// </summary>
    public interface ICommonProxyServiceInterface
    {
        Task<List<string>> GetProxyList();
    }
}
