using System;
using System.Net;
using System.Windows.Forms;
using Global.Network;

namespace CommonTypes
{
    /// <summary>
    /// One proxy with its check settings and its last verdicts, as the checker sends it to a
    /// worker process and gets it back.
    /// </summary>
    [Serializable]
    public class ProxyData
    {
        public long Id { get; set; }

        public int ParentResourceId { get; set; }

        public IPAddress Ip { get; set; }

        /// <summary>Host name, for a proxy known by name rather than by address.</summary>
        public string Url { get; set; }

        public int Port { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public ProxySettings Settings { get; set; } = new ProxySettings();

        public ProxyUsingData UsingData { get; set; } = new ProxyUsingData();

        /// <summary>Queued for one more check before the old proxies of its source are deleted.</summary>
        public bool CheckBeforeDeleteOld { get; set; }

        public bool Alive { get; set; }

        public ProxyProtocolV4 ProxyType { get; set; }

        /// <summary>Outgoing address the check page saw.</summary>
        public IPAddress RealIp { get; set; }

        public FeatureStatusEnum Anonymous { get; set; }

        public FeatureStatusEnum Elite { get; set; }

        /// <summary>Yes when the check page saw another address than the proxy's.</summary>
        public FeatureStatusEnum IsSuspect { get; set; }

        public FeatureStatusEnum RefererSupport { get; set; }

        public FeatureStatusEnum CookieSupport { get; set; }

        public FeatureStatusEnum PostSupport { get; set; }

        public FeatureStatusEnum HttpsSupport { get; set; }

        /// <summary>Yes when no spam base lists the proxy.</summary>
        public FeatureStatusEnum WhiteList { get; set; }

        public FeatureStatusEnum Ban { get; set; }

        public bool IsGoogleSentCaptcha { get; set; }

        /// <summary>Milliseconds.</summary>
        public int Latency { get; set; }

        public int Speed { get; set; }

        /// <summary>"guid:0;" for each check rule passed, "guid:2;" for each failed.</summary>
        public string CheckedRules { get; set; } = string.Empty;

        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public int CountryIconNumber { get; set; }

        /// <summary>The source's settings turn the alive check off.</summary>
        public bool DoNotAliveCheck
        {
            get { return Settings.CheckLive == CheckState.Unchecked; }
        }

        /// <summary>The source's proxies are taken without any check.</summary>
        public bool EmptyCheck
        {
            get { return Settings.EmptyCheck; }
        }

        /// <summary>
        /// Verdict of a proxy taken as alive without a check: alive, every feature unchecked.
        /// </summary>
        public void AliveDefaultResult()
        {
            EmptyDefaultResult();
            Alive = true;
        }

        /// <summary>
        /// Verdict of a proxy that is not checked: every feature unchecked.
        /// </summary>
        public void EmptyDefaultResult()
        {
            Anonymous = Elite = IsSuspect = RefererSupport = CookieSupport = PostSupport = HttpsSupport =
                WhiteList = Ban = FeatureStatusEnum.None;
            Latency = 0;
            Speed = 0;
        }
    }
}
