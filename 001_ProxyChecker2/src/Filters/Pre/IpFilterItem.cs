/*
 * Filters proxies by IPv4 address against a list of subnets in one of three forms: address/mask,
 * start-end range, or a single address. The list is edited as comma-separated text through
 * SubnetsStr, which Subnet.Parse turns into objects. That same text, together with RuleForSubnets,
 * is what WriteNode stores and ReadNode restores. IsPass checks a proxy in memory: it passes when
 * the address falls in any subnet in allow mode, or in none in deny mode. SQLString builds an SQL
 * condition over the Ip0 to Ip3 columns.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using CommonTypes;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Controls.FilterItemControls.Pre;
using ProxyChecker2.Properties;
using ProxyChecker2.Proxies;
using Proxy = ProxyChecker2.Proxies.Proxy;

namespace ProxyChecker2.Filters.Pre
{
    public class IpFilterItem : FilterItem
    {
        #region Subnet

        public abstract class Subnet
        {
            /// <summary>
            /// The patterns are not anchored, so each matches when its form appears anywhere in the
            /// string.
            /// </summary>
            private static Regex _forSubnetWithMask = new Regex(@"(\d{1,3}\.){3}\d{1,3}/(\d{1,3}\.){3}\d{1,3}");
            private static Regex _forSubnetViaDiapason = new Regex(@"(\d{1,3}\.){3}\d{1,3}-(\d{1,3}\.){3}\d{1,3}");
            /// <summary>
            /// This pattern also matches the mask and range forms, which is why Parse tests it
            /// last.
            /// </summary>
            private static Regex _forSubnetWithoutMask = new Regex(@"(\d{1,3}\.){3}\d{1,3}");

            public abstract bool IsEntry(Proxy proxy);

            /// <summary>
            /// Returns null for text that matches no form or whose numbers fail to convert; the
            /// SubnetsStr setter skips such results.
            /// </summary>
            public static Subnet Parse(string subnetString)
            {
                if (_forSubnetWithMask.IsMatch(subnetString))
                {
                    try
                    {
                        var eqph = subnetString.Split('/');
                        var strIp = eqph[0].Split('.');
                        var strMask = eqph[1].Split('.');

                        // byte.Parse throws on a value above 255, such as an octet of 300, and the
                        // catch turns that into null.
                        var s = new SubnetWithMask
                        {
                            Address = new[]
                            {
                                byte.Parse(strIp[0]),
                                byte.Parse(strIp[1]),
                                byte.Parse(strIp[2]),
                                byte.Parse(strIp[3])
                            },
                            Mask = new[]
                            {
                                byte.Parse(strMask[0]),
                                byte.Parse(strMask[1]),
                                byte.Parse(strMask[2]),
                                byte.Parse(strMask[3])
                            }
                        };
                        return s;
                    }
                    catch
                    {
                        return null;
                    }
                }

                if (_forSubnetViaDiapason.IsMatch(subnetString))
                {
                    try
                    {
                        var ips = subnetString.Split('-');

                        var startBytes = IPAddress.Parse(ips[0]).GetAddressBytes();
                        var endBytes = IPAddress.Parse(ips[1]).GetAddressBytes();

                        var start = (uint) (startBytes[0]*16777216L + startBytes[1]*65536 + startBytes[2]*256 +
                                            startBytes[3]);
                        var end = (uint) (endBytes[0]*16777216L + endBytes[1]*65536 + endBytes[2]*256 + endBytes[3]);
                        // Reversed ranges are rejected; equal start and end give a one-address
                        // range.
                        if (end < start)
                            return null;

                        return new SubnetViaDiapason {Start = start, End = end};
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }

                if (_forSubnetWithoutMask.IsMatch(subnetString))
                {
                    try
                    {
                        // Only the first matched address is used, so any text around it is
                        // ignored.
                        var ips = _forSubnetWithoutMask.Match(subnetString).Groups[0].Value.Split('.');

                        var s = new SubnetWithoutMask
                        {
                            Address = new[]
                            {
                                byte.Parse(ips[0]),
                                byte.Parse(ips[1]),
                                byte.Parse(ips[2]),
                                byte.Parse(ips[3])
                            }
                        };
                        return s;
                    }
                    catch
                    {
                        return null;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Matches when the proxy and Address agree on every bit that is set in Mask.
        /// </summary>
        public class SubnetWithMask : Subnet
        {
            public byte[] Address { get; set; }
            public byte[] Mask { get; set; }

            public override bool IsEntry(Proxy proxy)
            {
                if ((Address[0] & Mask[0]) != (proxy.Ip0 & Mask[0]))
                    return false;

                if ((Address[1] & Mask[1]) != (proxy.Ip1 & Mask[1]))
                    return false;

                if ((Address[2] & Mask[2]) != (proxy.Ip2 & Mask[2]))
                    return false;

                if ((Address[3] & Mask[3]) != (proxy.Ip3 & Mask[3]))
                    return false;

                return true;
            }

            /// <summary>
            /// Produces the same address/mask text that Parse accepts, so SubnetsStr survives a
            /// save and reload.
            /// </summary>
            public override string ToString()
            {
                return Address[0] + "." + Address[1] + "." + Address[2] + "." + Address[3] + "/" + Mask[0] + "." +
                       Mask[1] + "." + Mask[2] + "." + Mask[3];
            }
        }

        public class SubnetViaDiapason : Subnet
        {
            public uint Start { get; set; }
            public uint End { get; set; }

            public override bool IsEntry(Proxy proxy)
            {
                // Rebuilds the proxy's address in the packed form that Parse uses for Start and
                // End, so the test is a plain numeric comparison.
                var ipl = proxy.Ip0*16777216L + proxy.Ip1*65536 + proxy.Ip2*256 + proxy.Ip3;
                // A value of 2^32 or more does not fit in a uint, so it is rejected before the
                // cast instead of wrapping around into the range.
                if (ipl >= 0x100000000)
                    return false;

                var ip = (uint) ipl;

                // Both ends of the range are inclusive.
                return (Start <= ip && ip <= End);
            }

            public override string ToString()
            {
                return GetString(Start) + "-" + GetString(End);
            }

            public static string GetString(long num)
            {
                var outString = "";
                var zpart = num/16777216;
                outString += zpart + ".";

                num -= zpart*16777216;
                var zpart1 = num/65536;
                outString += zpart1 + ".";
                num -= zpart1*65536;

                var zpart2 = num/256;
                outString += zpart2 + ".";
                num -= zpart2*256;

                var zpart3 = num;
                outString += zpart3;

                return outString;
            }
        }

        public class SubnetWithoutMask : Subnet
        {
            public byte[] Address { get; set; }

            public override bool IsEntry(Proxy proxy)
            {
                // All four octets must equal the stored address exactly.
                if (Address[0] != proxy.Ip0)
                    return false;

                if (Address[1] != proxy.Ip1)
                    return false;

                if (Address[2] != proxy.Ip2)
                    return false;

                if (Address[3] != proxy.Ip3)
                    return false;

                return true;
            }

            public override string ToString()
            {
                return Address[0] + "." + Address[1] + "." + Address[2] + "." + Address[3];
            }
        }

        #endregion

        /// <summary>
        /// Owned list; the Subnets setter copies items into it, so a clone gets its own list that
        /// still holds the same Subnet objects.
        /// </summary>
        private readonly List<Subnet> _subnets = new List<Subnet>();
        private bool _ruleForSubnets = true; //правило для подсетей: true-IN  false-NOT IN (whitelist/blacklist)

        public override string Name => ProxyChecker2StringResources.ipподсети;

        public override string Description => ProxyChecker2StringResources.задает_ограничения_на_допустимые_;

        public override string Summary =>
            (_ruleForSubnets
                ? ProxyChecker2StringResources.разрешитьd1fe0fd7_4762_4d4e_9654_62fde23da154
                : ProxyChecker2StringResources.запретить737b8700_0151_4fc7_bb27_0bcd79f89583) + @" " + SubnetsStr;

        public override int Order => 160;

        /// <summary>
        /// Excluded from XmlSerializer output; WriteNode persists the list as text through
        /// SubnetsStr instead.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<Subnet> Subnets
        {
            get { return _subnets; }

            set
            {
                _subnets.Clear();
                _subnets.AddRange(value);
            }
        }

        public string SubnetsStr
        {
            get
            {
                // Each subnet's ToString gives text that Parse reads back, and they are joined
                // with ", " to match the setter's separator.
                var subnets = _subnets.ConvertAll(subnet => subnet.ToString());
                return string.Join(", ", subnets.ToArray());
            }

            set
            {
                // Replaces the whole list; entries that Parse cannot read are dropped without
                // error, and a null value throws on Split.
                Subnets.Clear();
                foreach (var subnetStr in value.Split(new[] {", "}, StringSplitOptions.RemoveEmptyEntries))
                {
                    var subnet = Subnet.Parse(subnetStr);
                    if (subnet != null)
                        Subnets.Add(subnet);
                }
            }
        }

        public bool RuleForSubnets
        {
            get { return _ruleForSubnets; }

            set { _ruleForSubnets = value; }
        }

        public override FilterItemIcon GetIconControl()
        {
            if (_itemIcon == null)
                _itemIcon = new FilterItemIcon(this)
                {
                    DisabledIcon = Resources.FilterControl_FilterItem_IP_Disabled,
                    EnabledIcon = Resources.FilterControl_FilterItem_IP_Normal,
                    HoverIcon = Resources.FilterControl_FilterItem_IP_Hover,
                    IconStateStatus = true,
                    IsHoverAnimate = true
                };

            return _itemIcon;
        }

        public override System.Windows.Forms.Control CetSettingsControl()
        {
            if (_itemSettings == null)
            {
                // The settings control receives a reference back to this item through
                // ParentFilterItem.
                _itemSettings = new IpSettings {ParentFilterItem = this};
                return (System.Windows.Forms.Control) _itemSettings;
            }

            return (System.Windows.Forms.Control) _itemSettings;
        }

        public override object Clone()
        {
            // Subnets are copied into the clone's own list, but the Subnet objects themselves are
            // shared.
            var resultItem = new IpFilterItem
            {
                Subnets = Subnets,
                RuleForSubnets = RuleForSubnets
            };

            return resultItem;
        }

        /// <summary>
        /// An empty subnet list passes every proxy in both modes.
        /// </summary>
        public override bool IsPass(Proxy proxy)
        {
            // если нет подсетей - true
            if (_subnets.Count == 0)
                return true;

            // если режим "запрещающий", то выполняется "очищающим" циклом
            if (_ruleForSubnets == false)
            {
                // Deny mode: the first subnet that contains the proxy rejects it.
                foreach (var subnet in _subnets)
                {
                    if (subnet.IsEntry(proxy))
                        return false;
                }

                return true;
            }

            // если режим "разрешающий", то выполняется "сохраняющим" циклом
            var ips = false;

            // Allow mode: every subnet is evaluated and the results are ORed, so the proxy passes
            // if any one contains it.
            foreach (var subnet in _subnets)
                ips |= subnet.IsEntry(proxy);

            return ips;
        }

        public override string SQLString(string itemName)
        {
            // (1=0) is a condition that no row satisfies.
            if (_subnets.Count == 0)
                return "(1=0)";

            var subnetsSQL = new List<string>();

            // itemName is a prefix such as a table alias, e.g. "p" makes the columns p.Ip0 to
            // p.Ip3.
            itemName += ".";

            foreach (var subnet in _subnets)
            {
                // Each subnet is tried as the three concrete types in turn; a subnet of any other
                // type adds no term.
                var net = subnet as SubnetWithMask;
                var netD = subnet as SubnetViaDiapason;
                var netS = subnet as SubnetWithoutMask;

                if (net != null)
                {
                    // Each term is negated when RuleForSubnets is true, and the terms are then
                    // joined with AND, which is the reverse of IsPass for the same flag.
                    var sqlString = "(" + (_ruleForSubnets ? " NOT " : "") + "(" + itemName + "Ip0 & " + net.Mask[0] +
                                    " = " + (net.Address[0] & net.Mask[0]) + " AND " + itemName + "Ip1 & " + net.Mask[1] +
                                    " = " + (net.Address[1] & net.Mask[1]) + " AND " + itemName + "Ip2 & " + net.Mask[2] +
                                    " = " + (net.Address[2] & net.Mask[2]) + " AND " + itemName + "Ip3 & " + net.Mask[3] +
                                    " = " + (net.Address[3] & net.Mask[3]) + "))";

                    subnetsSQL.Add(sqlString);
                }
                else if (netD != null)
                {
                    // Uses the same packed form as SubnetViaDiapason.IsEntry, with both ends
                    // inclusive.
                    var sqlString = "(" + (_ruleForSubnets ? " NOT " : "") + "(" + netD.Start +
                                    " <= (Ip0 * 16777216 + Ip1 * 65536 + Ip2 * 256 + Ip3) AND (Ip0 * 16777216 + Ip1 * 65536 + Ip2 * 256 + Ip3) <= " +
                                    netD.End + "))";

                    subnetsSQL.Add(sqlString);
                }
                else if (netS != null)
                {
                    var sqlString = "(" + (_ruleForSubnets ? " NOT " : "") + "(" + itemName + "Ip0 = " + netS.Address[0] +
                                    " AND " + itemName + "Ip1 = " + netS.Address[1] +
                                    " AND " + itemName + "Ip2 = " + netS.Address[2] +
                                    " AND " + itemName + "Ip3 = " + netS.Address[3] + "))";

                    subnetsSQL.Add(sqlString);
                }
            }

            // The separator follows the rule flag, and the joined terms are wrapped in one more
            // pair of parentheses.
            return "(" + subnetsSQL.JoinToString(_ruleForSubnets ? " AND " : " OR ") + ")";
        }

        /// <summary>
        /// Checks equality only: returns 0 when the rule and the subnet text both match and -1
        /// otherwise, never a positive value.
        /// </summary>
        public override int CompareTo(object obj)
        {
            var item = obj as IpFilterItem;
            if (item == null)
                return -1;

            if (RuleForSubnets != item.RuleForSubnets || SubnetsStr != item.SubnetsStr)
                return -1;

            return 0;
        }

        public override System.Xml.XmlNode WriteNode(System.Xml.XmlDocument doc)
        {
            var node = doc.CreateElement("FilterItem");
            System.Xml.XmlAttribute att;

            att = doc.CreateAttribute("Type");
            att.Value = "IpFilterItem";
            node.Attributes.Append(att);

            att = doc.CreateAttribute("SubnetsStr");
            att.Value = SubnetsStr;
            node.Attributes.Append(att);

            att = doc.CreateAttribute("RuleForSubnets");
            // bool.ToString writes "True" or "False", which Boolean.Parse in ReadNode reads back.
            att.Value = RuleForSubnets.ToString();
            node.Attributes.Append(att);

            return node;
        }

        public override void ReadNode(System.Xml.XmlNode node)
        {
            // Both attributes are required; a missing one makes the indexer return null and the
            // access throws. SubnetsStr goes through its parsing setter.
            SubnetsStr = node.Attributes["SubnetsStr"].Value;
            RuleForSubnets = Boolean.Parse(node.Attributes["RuleForSubnets"].Value);
        }
    }
}
