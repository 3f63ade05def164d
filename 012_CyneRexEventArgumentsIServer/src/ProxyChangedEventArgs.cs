/*
 * Wraps a proxy string as event data for DataContract serialization; the constructor sets it once.
 */
using System;
using System.Runtime.Serialization;

namespace CyneRex.EventArguments.IServer
{
    [DataContract]
    public class ProxyChangedEventArgs : EventArgs
    {
        [DataMember]
        public string ProxyString { get; private set; }

        public ProxyChangedEventArgs(string proxyString)
        {
            // Stored as given, without any check for null or empty strings.
            ProxyString = proxyString;
        }
    }
}
