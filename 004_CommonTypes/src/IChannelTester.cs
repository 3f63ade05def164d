using System.ServiceModel;
using CyneRex.InterfacesLibrary;

namespace CommonTypes
{
    /// <summary>
    /// The connection test process: counts the free outgoing connections reaching an address.
    /// </summary>
    [ServiceContract]
    public interface IChannelTester : IWcfService
    {
        [OperationContract]
        ChannelState GetChannelState(string address);
    }
}
