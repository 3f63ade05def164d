using System.ServiceModel;

namespace CyneRex.InterfacesLibrary.ProxyChecker
{
    /// <summary>
    /// The test hook of the proxy checker (open in a -TestSystem run): a test adds sources, sets
    /// the thread counts and asks for alive proxies.
    /// </summary>
    [ServiceContract]
    public interface IProxyCheckerService
    {
        [OperationContract]
        void SetThreadCountForProcess(int count);

        [OperationContract]
        void AddResource(string url);

        [OperationContract]
        void SetDownloadThreadCount(int count);

        [OperationContract]
        void SetCheckThreadCount(int count);

        [OperationContract]
        string GetAliveProxies();

        [OperationContract]
        bool HasAliveProxies();
    }
}
