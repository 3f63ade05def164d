/*
 * Rejects proxies whose IP string is an entry in the black IP list held by GlobalManager. The item
 * has no settings of its own. ReadNode restores nothing, WriteNode stores only the Type key that
 * CreateItem needs, Clone returns a fresh instance, and SQLString contributes no SQL condition.
 * The icon and settings controls are built once and cached in the base-class fields.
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
    public class BlackListFilterItem : FilterItem
    {
        public override string Name => ProxyChecker2StringResources.черный_список;

        public override string Description => ProxyChecker2StringResources.фильтровать_прокси_согласно_черно;

        public override string Summary => ProxyChecker2StringResources.фильтровать;

        /// <summary>
        /// Same Order value as the Cloudflare list item.
        /// </summary>
        public override int Order => 115;

        public override FilterItemIcon GetIconControl()
        {
            if (_itemIcon == null)
                _itemIcon = new FilterItemIcon(this)
                {
                    ItemName = ProxyChecker2StringResources.черный_список,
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
                _itemSettings = new BlackListSettings();
                return (Control)_itemSettings;
            }

            return (Control)_itemSettings;
        }

        public override bool IsPass(Proxy proxy)
        {
            // The proxy passes only when the list has no entry for its address string.
            return !GlobalManager.BlackIPList.IsEntry(proxy.IpString);
        }

        public override string SQLString(string itemName)
        {
            // An empty string means this item adds no condition to the SQL query.
            return "";
        }


        public override object Clone()
        {
            return new BlackListFilterItem();
        }

        /// <summary>
        /// Summary is a fixed resource string, so any two instances compare as 0; another type or
        /// null gives -1.
        /// </summary>
        public override int CompareTo(object obj)
        {
            var item = obj as BlackListFilterItem;
            if (item == null)
                return -1;

            return (Summary == item.Summary) ? 0 : 1;
        }

        public override XmlNode WriteNode(XmlDocument doc)
        {
            var node = doc.CreateElement("FilterItem");
            XmlAttribute att;

            att = doc.CreateAttribute("Type");
            // Must equal the "BlackListFilterItem" key in FilterItem.CreateItem, or saved filters
            // containing this item fail to load.
            att.Value = "BlackListFilterItem";
            node.Attributes.Append(att);

            return node;
        }

        /// <summary>
        /// Nothing to restore, because the item carries no settings.
        /// </summary>
        public override void ReadNode(XmlNode node)
        {
        }
    }
}
