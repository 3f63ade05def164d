/*
 * Creates IProxyProvider instances, optionally with a given save path.
 */
namespace ProxyChecker2.Interfaces
{
	public interface IProxyProviderFactory
	{
		IProxyProvider CreateProvider();

		IProxyProvider CreateProvider(string savePath);
	}
}
