// Stand-in for the maker's product licensing library (CyneRex.ProductAuth), a licence service that
// is not rebuilt: only the types the main program names. It grants no licence: the full version is
// never available, so the program stays the Demo.
namespace CyneRex.ProductAuth.Interfaces
{
    /// <summary>The authorization of a product licence.</summary>
    public interface IProductAuthorization
    {
    }
}

namespace CyneRex.ProductAuth
{
    /// <summary>Base of a product's licence authorization; the program holds one and calls nothing on it.</summary>
    public abstract class AProductAuthorization : Interfaces.IProductAuthorization
    {
    }
}

namespace CyneRex.ProductAuth.Availability
{
    /// <summary>Whether the full proxy checker is licensed on this machine.</summary>
    public class ProxyCheckerAvailability
    {
        public static ProxyCheckerAvailability Instance { get; } = new ProxyCheckerAvailability();

        private ProxyCheckerAvailability()
        {
        }

        /// <summary>Always false: the stand-in has no licence to find.</summary>
        public bool CheckProxyCheckerAvailability()
        {
            return false;
        }
    }
}
