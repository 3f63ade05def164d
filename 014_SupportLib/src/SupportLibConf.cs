using System.Configuration;

namespace SupportLib
{
    /// <summary>
    /// The licence client's settings, read from the program's configuration (section
    /// userSettings/SupportLib.SupportLibConf) or set in code.
    /// </summary>
    public sealed class SupportLibConf : ApplicationSettingsBase
    {
        private static readonly SupportLibConf defaultInstance = (SupportLibConf)Synchronized(new SupportLibConf());

        public static SupportLibConf Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The servers of the licence service that WebServiceFunctions tries after the one of the
        /// user's locale, separated by ';'.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://proxychecker1.example/service.asmx;http://proxychecker2.example/service.asmx")]
        public string ReservedServers
        {
            get { return (string)this["ReservedServers"]; }
            set { this["ReservedServers"] = value; }
        }

        /// <summary>
        /// The help page of an error: {0} is the locale, {1} the number of the error code.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://www.product-site.example/{0}/help/{1}/")]
        public string HelpUrl
        {
            get { return (string)this["HelpUrl"]; }
            set { this["HelpUrl"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("en")]
        public string Locale
        {
            get { return (string)this["Locale"]; }
            set { this["Locale"] = value; }
        }
    }
}
