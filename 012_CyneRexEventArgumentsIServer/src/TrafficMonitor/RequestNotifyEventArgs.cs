using System;
using System.Runtime.Serialization;

namespace CyneRex.EventArguments.TrafficMonitor
{
    /// <summary>
    /// A request as sent, for the traffic monitor. Index pairs it with its
    /// ResponseNotifyEventArgs; Time is in seconds since the Unix epoch.
    /// </summary>
    [DataContract]
    public class RequestNotifyEventArgs : EventArgs
    {
        [DataMember] public int Index { get; private set; }
        [DataMember] public double Time { get; private set; }
        [DataMember] public string Method { get; private set; }
        [DataMember] public string Url { get; private set; }
        [DataMember] public string Domain { get; private set; }
        [DataMember] public string Query { get; private set; }
        [DataMember] public string Headers { get; private set; }
        [DataMember] public string Body { get; private set; }
        [DataMember] public string Cookies { get; private set; }
        [DataMember] public string ProxyProtocol { get; private set; }
        [DataMember] public string ProxyLogin { get; private set; }
        [DataMember] public string ProxyPassword { get; private set; }
        [DataMember] public string ProxyAddress { get; private set; }
        [DataMember] public string ProxyPort { get; private set; }

        public RequestNotifyEventArgs(int index, double time, string method, string url, string domain, string query,
            string headers, string body, string cookies, string proxyProtocol, string proxyLogin, string proxyPassword,
            string proxyAddress, string proxyPort)
        {
            Index = index;
            Time = time;
            Method = method;
            Url = url;
            Domain = domain;
            Query = query;
            Headers = headers;
            Body = body;
            Cookies = cookies;
            ProxyProtocol = proxyProtocol;
            ProxyLogin = proxyLogin;
            ProxyPassword = proxyPassword;
            ProxyAddress = proxyAddress;
            ProxyPort = proxyPort;
        }
    }
}
