using System;

namespace Global.WcfHelpers
{
    /// <summary>
    /// What WcfHelper.CreateHost opens: the service object at its base addresses, with one
    /// endpoint of the contract per relative endpoint address.
    /// </summary>
    public class HostInfo
    {
        public Uri[] HostAdresses { get; set; }

        public Type HostType { get; set; }

        /// <summary>
        /// The singleton instance that answers every call.
        /// </summary>
        public object HostObj { get; set; }

        public string[] EndPointAdresses { get; set; }

        public Type EndPointType { get; set; }

        public TimeSpan CloseTimeout { get; set; }

        public TimeSpan ReceiveTimeout { get; set; }

        public TimeSpan SendTimeout { get; set; }
    }
}
