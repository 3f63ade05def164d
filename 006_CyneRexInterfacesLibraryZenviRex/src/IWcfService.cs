using System.ServiceModel;

namespace CyneRex.InterfacesLibrary
{
    /// <summary>
    /// The calls every worker process service answers: the parent tells it who started it, starts
    /// and ends it, and pings it (IsAlive) to learn whether the connection still stands.
    /// </summary>
    [ServiceContract]
    public interface IWcfService
    {
        [OperationContract]
        void SetInitInfo(int pid, string path);

        [OperationContract]
        int GetParentId();

        [OperationContract]
        string GetParentPath();

        [OperationContract]
        bool Run();

        [OperationContract]
        bool Destroy();

        [OperationContract]
        void IsAlive();
    }
}
