using System;
using System.Collections.Generic;
using CommonTypes;

namespace ProxyChecker2.Configuration
{
    /// <summary>
    /// The proxy checker's settings as Configuration.xml stores them; ProxyCheckerSettings checks
    /// the values and sets the defaults.
    /// </summary>
    [Serializable]
    public class ProxyCheckerSettingsData
    {
        /// <summary>
        /// Check script addresses, host/path, comma-separated.
        /// </summary>
        public string CheckServerAddress { get; set; }

        public int CheckServerInterval { get; set; }

        public bool SimpleCheckMode { get; set; }

        public string UserAgent { get; set; }

        public int MaxCheckProcValue { get; set; }

        public int MaxProxyCheckValue { get; set; }

        public int RelaxTimeout { get; set; }

        public bool UseDotNet { get; set; }

        public bool IsCheckChannelBeforeStart { get; set; }

        /// <summary>
        /// Seconds an alive proxy is kept.
        /// </summary>
        public int ProxyLiveTime { get; set; }

        public int ProxiesLimitForPause { get; set; }

        public uint MinRecheckTime { get; set; }

        public int DomainLockTime { get; set; }

        public int OutputTaskLocalhostPort { get; set; }

        public bool IsDeleteProxiesAfterExit { get; set; }

        public bool IsDeleteNonAnonimousProxy { get; set; }

        public bool IsMinimazeToTray { get; set; }

        /// <summary>
        /// Thread counts as the user set them, and their copies kept while a run changes them
        /// (the ...1 values).
        /// </summary>
        public int LoadProxiesValueByUser { get; set; }

        public int LoadProxiesValueByUser1 { get; set; }

        public int CheckProxiesValueByUser { get; set; }

        public int CheckProxiesValueByUser1 { get; set; }

        public int CountResourcesAutoStop { get; set; }

        public int CountProxiesAutoStop { get; set; }

        public int CountProxiesToCheckAutoStop { get; set; }

        public bool AutoAddingResources { get; set; }

        public bool AutoLoadChecked { get; set; }

        public bool AutoCheckChecked { get; set; }

        public bool ClearProxiesChecked { get; set; }

        public bool IsShowStatusBarInResourcesControl { get; set; }

        public bool IsLogAutoSearch { get; set; }

        /// <summary>
        /// Settings given to automatically added sources.
        /// </summary>
        public ResourceSettings ResourceSettingsAuto { get; set; }

        public ProxySettings ProxySettingsAuto { get; set; }

        public List<CheckRuleData> CheckRules { get; set; }

        public string RegexRss { get; set; }

        public string RegexUrl { get; set; }

        public string RegexGoogle { get; set; }

        public string RegexBing { get; set; }

        public List<string> LinkExtensionsIgnore { get; set; }
    }
}
