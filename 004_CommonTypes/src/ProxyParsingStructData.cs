using System;

namespace CommonTypes
{
    /// <summary>
    /// One way of finding proxies in a page (ProxyParsingStructs.xml). ProxyParseRE finds each
    /// proxy; its named groups Host, Port, Login and Pass give the parts, and where it has none
    /// IpParseRE, PortParseRE, LoginParseRE and PassParseRE take them from the match.
    /// ProxyOtherParseRE is a second pattern tried on the same text.
    /// </summary>
    [Serializable]
    public class ProxyParsingStructData : ICloneable
    {
        public string Name { get; set; }

        public string ProxyParseRE { get; set; }

        public string IpParseRE { get; set; }

        public string PortParseRE { get; set; }

        public string LoginParseRE { get; set; }

        public string PassParseRE { get; set; }

        public string ProxyOtherParseRE { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Made from the values, the same in every run: the parsing statistics of a source keep
        /// it to name the structure.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hash = (int) 2166136261;
                foreach (var value in new[] {Name, ProxyParseRE, IpParseRE, PortParseRE, LoginParseRE, PassParseRE, ProxyOtherParseRE})
                {
                    foreach (var c in value ?? string.Empty)
                        hash = (hash ^ c) * 16777619;
                    hash = (hash ^ 0xFFFF) * 16777619;
                }

                return hash;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
