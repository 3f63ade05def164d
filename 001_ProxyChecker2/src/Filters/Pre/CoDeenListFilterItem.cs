/*
 * Rejects proxies whose IP string is an entry in the CoDeen IP list held by GlobalManager. Apart
 * from the list and its labels it matches the other list items. WriteNode stores only the Type key
 * read by CreateItem, ReadNode restores nothing, Clone makes a fresh instance and SQLString adds
 * no condition. Icon and settings controls are created on first request and reused.
 */
using System.Windows.Forms;
using System.Xml;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Controls.FilterItemControls.Pre;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Filters.Pre
{
    public class CoDeenListFilterItem : FilterItem
    {
        public override string Name => ProxyChecker2StringResources.codeenplanetlab_список;

        public override string Description => ProxyChecker2StringResources.фильтровать_прокси_согласно_codee;

        public override string Summary => ProxyChecker2StringResources.фильтровать;

        /// <summary>
        /// Higher Order value than the black-list and Cloudflare items.
        /// </summary>
        public override int Order => 150;

        public override FilterItemIcon GetIconControl()
        {
            if (_itemIcon == null)
                _itemIcon = new FilterItemIcon(this)
                {
                    ItemName = ProxyChecker2StringResources.codeen_список,
                    DisabledIcon = Resources.FilterControl_FilterItem_BlackList_Disabled,
                    EnabledIcon = Resources.FilterControl_FilterItem_BlackList_Normal,
                    HoverIcon = Resources.FilterControl_FilterItem_BlackList_Hover,
                    IconStateStatus = true,
                    IsHoverAnimate = true
                };

            return _itemIcon;
        }

        public override Control CetSettingsControl()
        {
            if (_itemSettings == null)
            {
                _itemSettings = new CoDeenListSettings();
                return (Control)_itemSettings;
            }

            return (Control)_itemSettings;
        }

        public override bool IsPass(Proxy proxy)
        {
            // The proxy passes only when the CoDeen list has no entry for its address string.
            return !GlobalManager.CoDeenIPList.IsEntry(proxy.IpString);
        }

        public override string SQLString(string itemName)
        {
            // An empty string means this item contributes nothing to the SQL query.
            return "";
        }


        public override object Clone()
        {
            return new CoDeenListFilterItem();
        }

        /// <summary>
        /// Summary is a fixed resource string, so any two instances compare as 0; another type or
        /// null gives -1.
        /// </summary>
        public override int CompareTo(object obj)
        {
            var item = obj as CoDeenListFilterItem;
            if (item == null)
                return -1;

            return (Summary == item.Summary) ? 0 : 1;
        }

        public override XmlNode WriteNode(XmlDocument doc)
        {
            var node = doc.CreateElement("FilterItem");
            XmlAttribute att;

            att = doc.CreateAttribute("Type");
            // Must equal the "CoDeenListFilterItem" key in FilterItem.CreateItem.
            att.Value = "CoDeenListFilterItem";
            node.Attributes.Append(att);

            return node;
        }

        /// <summary>
        /// Nothing to restore, because the item has no settings.
        /// </summary>
        public override void ReadNode(XmlNode node)
        {
        }
    }
}
