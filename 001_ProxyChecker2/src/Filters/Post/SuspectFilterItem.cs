/*
 * Internal filter item that keeps proxies whose gateway flag matches the IsSuspect choice. Its
 * icon and settings control are made on first use and cached. Clone copies that choice, and the
 * XML methods write it to and read it from a FilterItem element.
 */
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;
using ProxyChecker2.Properties;
using System;
using System.Windows.Forms;

namespace ProxyChecker2.Filters.Post
{
    /// <summary>
    /// Фильтр по шлюзовости (является ли прокси шлюзом)
    /// </summary>
    class SuspectFilterItem : FilterItem
    {
        /// <summary>
        /// Unlike the POST and Referer filters, the name comes from the string resources, so it
        /// follows the resource language.
        /// </summary>
        public override string Name => ProxyChecker2StringResources.шлюзовость;

        public override string Description => ProxyChecker2StringResources.шлюзовость_gateway__является_ли_п;

        public override string Summary
        {
            get
            {
                if (IsSuspect)
                    return ProxyChecker2StringResources.да;
                else
                    return ProxyChecker2StringResources.нет;
            }
        }

        /// <summary>
        /// Fixed value 90, lower than 130 and 140 used by the POST and Referer filters.
        /// </summary>
        public override int Order => 90;

        public bool IsSuspect { get; set; }

        public override FilterItemIcon GetIconControl()
        {
            // Cached in the inherited field after the first call, so the same icon object is
            // returned each time.
            if (_itemIcon == null)
                _itemIcon = new FilterItemIcon(this)
                {
                    DisabledIcon = Properties.Resources.RuleControl_FilterItem_Suspect_Disabled,
                    EnabledIcon = Properties.Resources.RuleControl_FilterItem_Suspect_Normal,
                    HoverIcon = Properties.Resources.RuleControl_FilterItem_Suspect_Hover,
                    IconStateStatus = true,
                    IsHoverAnimate = true
                };
            return _itemIcon;
        }

        public override Control CetSettingsControl()
        {
            // Only the first call creates the SuspectSettings control, with ParentFilterItem set
            // to this item.
            if (_itemSettings == null)
            {
                _itemSettings = new SuspectSettings()
                {
                    ParentFilterItem = this
                };

                return (Control)_itemSettings;
            }
            else
            {
                return (Control)_itemSettings;
            }
        }

        public override bool IsPass(Proxies.Proxy proxy)
        {
            // A proxy counts as a gateway only when its status is Yes. For example, Yes passes
            // with IsSuspect true, and any other status passes with IsSuspect false.
            return (proxy.Data.IsSuspect == CommonTypes.FeatureStatusEnum.Yes) == IsSuspect;
        }
        public override string SQLString(string itemName)
        {
            return "";
        }

        public override object Clone()
        {
            // Only the flag is copied; icon and settings controls are built anew on demand.
            return new SuspectFilterItem()
            {
                IsSuspect = this.IsSuspect
            };
        }

        public override int CompareTo(object obj)
        {
            var other = obj as SuspectFilterItem;
            // Gives 0 when both Summary texts match and 1 when they differ. Any object that is not
            // this filter type gives -1.
            if (other != null)
                return (Summary != other.Summary) ? 1 : 0;
            else
                return -1;
        }

        public override System.Xml.XmlNode WriteNode(System.Xml.XmlDocument doc)
        {
            // The caller must append the returned element to the document.
            var node = doc.CreateElement("FilterItem");

            var attrType = doc.CreateAttribute("Type");
            attrType.Value = "SuspectFilterItem";
            node.Attributes.Append(attrType);

            var attrLive = doc.CreateAttribute("IsSuspect");
            attrLive.Value = IsSuspect.ToString();
            node.Attributes.Append(attrLive);

            return node;
        }

        public override void ReadNode(System.Xml.XmlNode node)
        {
            // Parsing fails with an exception if IsSuspect is absent or not True/False text.
            IsSuspect = bool.Parse(node.Attributes["IsSuspect"].Value);
        }
    }
}
