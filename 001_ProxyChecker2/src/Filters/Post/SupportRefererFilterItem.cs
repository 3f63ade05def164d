/*
 * Filter item that accepts a proxy when its Referer support status agrees with the yes/no choice
 * in IsSupport. It lazily builds and caches its icon and settings controls, clones by copying that
 * choice, and saves the choice to and loads it from a FilterItem XML element.
 */
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;
using ProxyChecker2.Properties;
using System;
using System.Windows.Forms;

namespace ProxyChecker2.Filters.Post
{
    /// <summary>
    /// Фильтр по поддержке сайтами прокси Referer
    /// </summary>
    public class SupportRefererFilterItem : FilterItem
    {
        public override string Name => "Referer";

        public override string Description => Properties.ProxyChecker2StringResources.поддержка_referer;

        public override string Summary
        {
            get
            {
                if (IsSupport)
                    return Properties.ProxyChecker2StringResources.да;
                else
                    return Properties.ProxyChecker2StringResources.нет;
            }
        }

        /// <summary>
        /// Fixed value 140, next to 130 for POST and 90 for the gateway filter.
        /// </summary>
        public override int Order => 140;

        public bool IsSupport { get; set; }

        public override FilterItemIcon GetIconControl()
        {
            // The first call creates the icon with its three state images; later calls reuse the
            // cached one.
            if (_itemIcon == null)
                _itemIcon = new FilterItemIcon(this)
                {
                    DisabledIcon = Properties.Resources.RuleControl_FilterItem_Referer_Disabled,
                    EnabledIcon = Properties.Resources.RuleControl_FilterItem_Referer_Normal,
                    HoverIcon = Properties.Resources.RuleControl_FilterItem_Referer_Hover,
                    IconStateStatus = true,
                    IsHoverAnimate = true
                };
            return _itemIcon;
        }

        public override Control CetSettingsControl()
        {
            // Created on the first request and linked back to this item through ParentFilterItem.
            // Every call returns that same control.
            if (_itemSettings == null)
            {
                _itemSettings = new SupportRefererSettings()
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
            // A status other than Yes is treated like No. With IsSupport true, only Yes passes;
            // with IsSupport false, every other status passes.
            return (proxy.Data.RefererSupport == CommonTypes.FeatureStatusEnum.Yes) == IsSupport;
        }
        public override string SQLString(string itemName)
        {
            return "";
        }

        public override object Clone()
        {
            // Cached controls are not copied, so the clone starts without them.
            return new SupportRefererFilterItem()
            {
                IsSupport = this.IsSupport
            };
        }

        public override int CompareTo(object obj)
        {
            var other = obj as SupportRefererFilterItem;
            // Compares by the yes/no Summary text, so two items with the same setting give 0. A
            // non-matching type gives -1.
            if (other != null)
                return (Summary != other.Summary) ? 1 : 0;
            else
                return -1;
        }

        public override System.Xml.XmlNode WriteNode(System.Xml.XmlDocument doc)
        {
            var node = doc.CreateElement("FilterItem");

            var attrType = doc.CreateAttribute("Type");
            // The Type attribute holds the class name; ReadNode here reads only IsSupport.
            attrType.Value = "SupportRefererFilterItem";
            node.Attributes.Append(attrType);

            var attrLive = doc.CreateAttribute("IsSupport");
            // bool.ToString writes True or False, which ReadNode parses back.
            attrLive.Value = IsSupport.ToString();
            node.Attributes.Append(attrLive);

            return node;
        }

        public override void ReadNode(System.Xml.XmlNode node)
        {
            // Throws if the element lacks IsSupport or holds text that is not a boolean.
            IsSupport = bool.Parse(node.Attributes["IsSupport"].Value);
        }
    }
}
