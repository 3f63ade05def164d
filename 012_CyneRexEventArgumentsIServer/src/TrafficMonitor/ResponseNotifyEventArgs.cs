using System;
using System.Runtime.Serialization;

namespace CyneRex.EventArguments.TrafficMonitor
{
    /// <summary>
    /// The response to the request with the same Index, for the traffic monitor. Body is null when
    /// the body went to a file.
    /// </summary>
    [DataContract]
    public class ResponseNotifyEventArgs : EventArgs
    {
        [DataMember] public int Index { get; private set; }
        [DataMember] public uint StatusCode { get; private set; }
        [DataMember] public string Headers { get; private set; }
        [DataMember] public byte[] Body { get; private set; }
        [DataMember] public string Cookies { get; private set; }

        public ResponseNotifyEventArgs(int index, uint statusCode, string headers, byte[] body, string cookies)
        {
            Index = index;
            StatusCode = statusCode;
            Headers = headers;
            Body = body;
            Cookies = cookies;
        }
    }
}
