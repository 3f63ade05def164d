using System;
using System.Collections.Generic;
using System.Net;

namespace CommonTypes
{
    /// <summary>
    /// The check script pair in use and the machine's own outgoing addresses as it reported them.
    /// </summary>
    [Serializable]
    public class CheckingProcessorState
    {
        public enum WorkStateEnum
        {
            /// <summary>No check script answered (also the state before the first probe).</summary>
            NetError,
            Ready
        }

        public WorkStateEnum WorkState { get; set; }

        public List<IPAddress> HostIPs { get; set; } = new List<IPAddress>();

        public string CurrentScriptAddressHttp { get; set; }

        public string CurrentScriptAddressHttps { get; set; }

        public CheckingProcessorState Clone()
        {
            var clone = (CheckingProcessorState) MemberwiseClone();
            clone.HostIPs = new List<IPAddress>(HostIPs);
            return clone;
        }
    }
}
