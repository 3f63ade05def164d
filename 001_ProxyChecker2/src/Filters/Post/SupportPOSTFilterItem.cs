/*
 * Filter item that passes a proxy when its POST support status matches a yes/no setting. The icon
 * and settings controls are built once and cached. Clone copies the setting, and WriteNode and
 * ReadNode store it in and restore it from an XML element.
 */
using ProxyChecker2.Properties;
using System;
using System.Windows.Forms;

namespace ProxyChecker2.Filters.Post
{
    /// <summary>
    /// Фильтр по поддержке сайтами прокси POST
    /// </summary>
    public class SupportPOSTFilterItem : FilterItem
    {
        public override string Name => "POST";

        public override string Description => Properties.ProxyChecker2StringResources.поддержка_post;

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
        /// Fixed value 130; the Referer and gateway filters use 140 and 90.
        /// </summary>
        public override int Order => 130;

        public bool IsSupport { get; set; }

        public override Design.Controls.FilterItemControls.FilterItemIcon GetIconControl()
        {
            // Built on the first call and kept in the inherited field, so every later call returns
            // the same icon.
            if (_itemIcon == null)
                _itemIcon = new Design.Controls.FilterItemControls.FilterItemIcon(this)
                {
                    DisabledIcon = Properties.Resources.RuleControl_FilterItem_POST_Disabled,
                    EnabledIcon = Properties.Resources.RuleControl_FilterItem_POST_Normal,
                    HoverIcon = Properties.Resources.RuleControl_FilterItem_POST_Hover,
                    IconStateStatus = true,
                    IsHoverAnimate = true
                };
            return _itemIcon;
        }

        public override Control CetSettingsControl()
        {
            // The settings control is created once with a back-reference to this item. Both
            // branches return the cached instance.
            if (_itemSettings == null)
            {
                _itemSettings = new Design.Controls.FilterItemControls.Post.SupportPOSTSettings()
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
            // Only FeatureStatusEnum.Yes counts as support, so any other status matches IsSupport
            // = false. Yes with true passes; Yes with false fails.
            return (proxy.Data.PostSupport == CommonTypes.FeatureStatusEnum.Yes) == IsSupport;
        }
        public override string SQLString(string itemName)
        {
            return "";
        }

        public override object Clone()
        {
            // Copies only IsSupport. The clone builds its own icon and settings controls when
            // first asked.
            return new SupportPOSTFilterItem()
            {
                IsSupport = this.IsSupport
            };
        }

        public override int CompareTo(object obj)
        {
            var other = obj as SupportPOSTFilterItem;
            // Equal Summary text gives 0 and different text gives 1. Null or another filter type
            // gives -1.
            if (other != null)
                return (Summary != other.Summary) ? 1 : 0;
            else
                return -1;
        }

        public override System.Xml.XmlNode WriteNode(System.Xml.XmlDocument doc)
        {
            // The element is created but not appended; the caller places it in the document.
            var node = doc.CreateElement("FilterItem");

            var attrType = doc.CreateAttribute("Type");
            attrType.Value = "SupportPOSTFilterItem";
            node.Attributes.Append(attrType);

            var attrLive = doc.CreateAttribute("IsSupport");
            attrLive.Value = IsSupport.ToString();
            node.Attributes.Append(attrLive);

            return node;
        }

        public override void ReadNode(System.Xml.XmlNode node)
        {
            // bool.Parse accepts the True/False text that WriteNode writes. A missing attribute or
            // any other text makes this throw.
            IsSupport = bool.Parse(node.Attributes["IsSupport"].Value);
        }
    }
}
