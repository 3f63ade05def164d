using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace CommonTypes
{
    /// <summary>
    /// What is checked for the proxies of a source, and how. When several sources are edited at
    /// once (Delta) a setting they don't share is undetermined: CheckState.Indeterminate, null,
    /// ProxyType.Undefined, ProxyForecast.Unknown, or code 1 of a rule in CheckRulesString.
    /// </summary>
    [Serializable]
    public class ProxySettings
    {
        public enum ProxyType
        {
            /// <summary>Not chosen; the checker detects the protocol, as for Auto.</summary>
            Undefined,
            Auto,
            Http,
            Socks4,
            Socks5
        }

        public enum ProxyForecast
        {
            Nothing,
            Yield,
            Unknown
        }

        public CheckState CheckLive { get; set; }

        public CheckState CheckPost { get; set; }

        public CheckState CheckHTTPS { get; set; }

        public CheckState CheckSpeed { get; set; }

        public CheckState CheckSpam { get; set; }

        /// <summary>Request AddressBan through the proxy and look for a ban page.</summary>
        public CheckState CheckBan { get; set; }

        public CheckState CheckReferer { get; set; }

        public CheckState CheckCookie { get; set; }

        public CheckState CheckLatency { get; set; }

        public CheckState CheckAnonimouse { get; set; }

        public CheckState CheckElite { get; set; }

        public CheckState OneCheck { get; set; }

        /// <summary>An alive proxy is checked once more SecondRequestTime later.</summary>
        public CheckState UseSecondRequest { get; set; }

        [XmlIgnore]
        public TimeSpan? SecondRequestTime { get; set; }

        [XmlIgnore]
        public TimeSpan? ProxyCheckTimeout { get; set; }

        [XmlIgnore]
        public TimeSpan? WaitTimeout { get; set; }

        [XmlIgnore]
        public TimeSpan? RecheckTimeout { get; set; }

        [XmlIgnore]
        public TimeSpan? TimeOutOfTry { get; set; }

        /// <summary>
        /// The timeouts in the XML settings files (XmlSerializer can't write a TimeSpan itself).
        /// </summary>
        [XmlElement("SecondRequestTime")]
        public string SecondRequestTimeText { get { return ToText(SecondRequestTime); } set { SecondRequestTime = FromText(value); } }

        [XmlElement("ProxyCheckTimeout")]
        public string ProxyCheckTimeoutText { get { return ToText(ProxyCheckTimeout); } set { ProxyCheckTimeout = FromText(value); } }

        [XmlElement("WaitTimeout")]
        public string WaitTimeoutText { get { return ToText(WaitTimeout); } set { WaitTimeout = FromText(value); } }

        [XmlElement("RecheckTimeout")]
        public string RecheckTimeoutText { get { return ToText(RecheckTimeout); } set { RecheckTimeout = FromText(value); } }

        [XmlElement("TimeOutOfTry")]
        public string TimeOutOfTryText { get { return ToText(TimeOutOfTry); } set { TimeOutOfTry = FromText(value); } }

        public int CountOfTry { get; set; }

        public ProxyType TypeOfProxy { get; set; }

        public ProxyForecast ForecastOfProxy { get; set; }

        public List<string> DnsblBases { get; set; } = new List<string>();

        /// <summary>Seconds.</summary>
        public int DnsblTimeout { get; set; }

        public string AddressBan { get; set; }

        /// <summary>
        /// "guid:code;" for each check rule: code 0 checks the rule, 2 does not, 1 is undetermined.
        /// </summary>
        public string CheckRulesString { get; set; } = string.Empty;

        public bool EmptyCheck { get; set; }

        public int CheckStates { get; set; }

        public ProxySettings Clone()
        {
            var clone = (ProxySettings) MemberwiseClone();
            clone.DnsblBases = new List<string>(DnsblBases);
            return clone;
        }

        public static ProxySettings CreatePredefined(ProvidedProxyTypeEnum type)
        {
            return new ProxySettings
            {
                CheckLive = CheckState.Checked,
                CheckReferer = CheckState.Checked,
                CheckCookie = CheckState.Checked,
                CheckLatency = CheckState.Checked,
                CheckAnonimouse = CheckState.Checked,
                CheckElite = CheckState.Checked,
                TypeOfProxy = type == ProvidedProxyTypeEnum.http ? ProxyType.Http : ProxyType.Auto,
                SecondRequestTime = TimeSpan.FromSeconds(5),
                ProxyCheckTimeout = TimeSpan.FromSeconds(10),
                WaitTimeout = TimeSpan.FromMinutes(15),
                RecheckTimeout = TimeSpan.FromMinutes(5),
                TimeOutOfTry = TimeSpan.FromSeconds(30),
                CountOfTry = 1,
                DnsblTimeout = 5,
                AddressBan = "http://www.google.com/search?q=proxy"
            };
        }

        /// <summary>
        /// The settings of several sources as one: each setting they share, the others
        /// undetermined.
        /// </summary>
        public static ProxySettings Delta(List<ProxySettings> list)
        {
            var result = list[0].Clone();
            foreach (var property in Properties())
            {
                var values = list.Select(s => property.GetValue(s)).ToList();
                if (HasUndetermined(property.PropertyType) && values.Skip(1).Any(v => !Equals(values[0], v)))
                    property.SetValue(result, Undetermined(property.PropertyType));
            }

            var rules = list.Select(s => ParseRules(s.CheckRulesString)).ToList();
            result.CheckRulesString = JoinRules(rules.SelectMany(r => r.Keys).Distinct().Select(id =>
            {
                var codes = rules.Select(r => r.ContainsKey(id) ? r[id] : "2").Distinct().ToList();
                return new KeyValuePair<string, string>(id, codes.Count == 1 ? codes[0] : "1");
            }));
            return result;
        }

        /// <summary>
        /// A copy of <paramref name="target"/> with every determined setting of
        /// <paramref name="source"/> put over it.
        /// </summary>
        public static ProxySettings Apply(ProxySettings target, ProxySettings source)
        {
            var result = target.Clone();
            foreach (var property in Properties())
            {
                var value = property.GetValue(source);
                if (!HasUndetermined(property.PropertyType) || !Equals(value, Undetermined(property.PropertyType)))
                    property.SetValue(result, value is List<string> list ? new List<string>(list) : value);
            }

            var rules = ParseRules(target.CheckRulesString);
            foreach (var rule in ParseRules(source.CheckRulesString).Where(r => r.Value != "1"))
                rules[rule.Key] = rule.Value;
            result.CheckRulesString = JoinRules(rules);
            return result;
        }

        /// <summary>
        /// The settings with each undetermined one set to its predefined value.
        /// </summary>
        public static ProxySettings Normalize(ProxySettings settings)
        {
            return Apply(CreatePredefined(ProvidedProxyTypeEnum.None), settings);
        }

        private static IEnumerable<PropertyInfo> Properties()
        {
            return typeof(ProxySettings).GetProperties().Where(p => p.CanWrite && p.Name != nameof(CheckRulesString) && !p.Name.EndsWith("Text"));
        }

        private static string ToText(TimeSpan? value)
        {
            return value == null ? null : XmlConvert.ToString(value.Value);
        }

        private static TimeSpan? FromText(string value)
        {
            return string.IsNullOrEmpty(value) ? (TimeSpan?) null : XmlConvert.ToTimeSpan(value);
        }

        // Counts, flags and lists have no undetermined form: they take the first source's value.
        private static bool HasUndetermined(Type type)
        {
            return type == typeof(CheckState) || type == typeof(ProxyType) || type == typeof(ProxyForecast) ||
                   type == typeof(string) || Nullable.GetUnderlyingType(type) != null;
        }

        private static object Undetermined(Type type)
        {
            if (type == typeof(CheckState))
                return CheckState.Indeterminate;
            if (type == typeof(ProxyType))
                return ProxyType.Undefined;
            if (type == typeof(ProxyForecast))
                return ProxyForecast.Unknown;
            return null;
        }

        private static Dictionary<string, string> ParseRules(string rules)
        {
            var result = new Dictionary<string, string>();
            foreach (var item in (rules ?? string.Empty).Split(new[] {";"}, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = item.Split(':');
                result[parts[0]] = parts.Length == 2 ? parts[1] : "0";
            }

            return result;
        }

        private static string JoinRules(IEnumerable<KeyValuePair<string, string>> rules)
        {
            return string.Concat(rules.Select(r => r.Key + ":" + r.Value + ";"));
        }
    }
}
