using System.Collections.Generic;
using System.ServiceModel;
using CyneRex.InterfacesLibrary;

namespace CommonTypes
{
    /// <summary>
    /// A checking worker process. The checker hands it proxies (SetTasks) and takes their verdicts
    /// (GetSolutions); the members without an operation are for the worker's own checking thread.
    /// </summary>
    [ServiceContract]
    public interface ICheckingProcessor : IWcfService
    {
        [OperationContract]
        void SetTasks(List<ProxyData> newTasks);

        [OperationContract]
        List<ProxyData> GetSolutions();

        [OperationContract]
        int GetTaskSize();

        [OperationContract]
        void CanWork(bool isCanWork);

        [OperationContract]
        void ClearTasks();

        [OperationContract]
        void SetSettings(CheckingProcessorSettings settings);

        [OperationContract]
        void SetState(CheckingProcessorState state);

        [OperationContract]
        void SetCheckRules(List<CheckRuleData> rules);

        Queue<ProxyData> Tasks();

        Queue<ProxyData> Solutions();

        List<CheckRuleData> Rules();

        CheckingProcessorState CpState();

        CheckingProcessorSettings CpSettings();
    }
}
