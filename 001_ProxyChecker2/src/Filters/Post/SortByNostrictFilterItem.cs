/*
 * Sort rule that moves proxies whose IsSuspect status is Yes ahead of all others in the list. It
 * holds no configuration, so Clone returns a fresh instance, WriteNode writes only the Type
 * attribute and ReadNode reads nothing. The icon and settings control are built on first request
 * and reused. Summary is a fixed localized string, so CompareTo finds any two instances of this
 * type equal.
 */
using System.Collections.Generic;
using System.Xml;
using CommonTypes;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;
using ProxyChecker2.Properties;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Filters.Post;

/// <summary>
/// Declared internal, so only code in the same assembly can create it.
/// </summary>
internal class SortByNostrictFilterItem : SortItem
{
    public override string Name => ProxyChecker2StringResources.нестрогость;

    public override string Description => ProxyChecker2StringResources.делает_правило_нестрогим__при_отсf7208bc2_61ef_4847_9448_50d40fd42441;

    public override string Summary => ProxyChecker2StringResources.нестрогий_фильтр;

    public override int Order => 200;

    public override FilterItemIcon GetIconControl()
    {
        if (_itemIcon == null)
        {
            _itemIcon = new FilterItemIcon(this)
            {
                DisabledIcon = Resources.RuleControl_FilterItem_Nostrict_Disabled,
                EnabledIcon = Resources.RuleControl_FilterItem_Nostrict_Normal,
                HoverIcon = Resources.RuleControl_FilterItem_Nostrict_Hover,
                IconStateStatus = true,
                IsHoverAnimate = true
            };
            return _itemIcon;
        }
        return _itemIcon;
    }

    public override System.Windows.Forms.Control CetSettingsControl()
    {
        if (_itemSettings == null)
        {
            _itemSettings = new SortByNoStrictSettings
            {
                ParentFilterItem = this
            };
            return _itemSettings;
        }
        return _itemSettings;
    }

    public override void Sort(List<Proxy> proxies)
    {
        // Suspect proxies come before the others; List.Sort is unstable, so the order within each
        // group is not kept.
        proxies.Sort(delegate(Proxy p1, Proxy p2)
        {
            // Only the Yes value counts as suspect, and every other status is grouped with the
            // rest. For example, statuses No, Yes, No, Yes sort so the two Yes entries come first.
            if (p1.Data.IsSuspect != FeatureStatusEnum.Yes && p2.Data.IsSuspect == FeatureStatusEnum.Yes)
            {
                return 1;
            }
            if (p1.Data.IsSuspect == FeatureStatusEnum.Yes && p2.Data.IsSuspect != FeatureStatusEnum.Yes)
            {
                return -1;
            }
            // Zero for any two proxies on the same side of the Yes / not-Yes split, so this
            // comparer imposes no order inside a group.
            return 0;
        });
    }

    public override string SQLString(string itemName)
    {
        return "";
    }

    public override object Clone()
    {
        // No state to copy.
        return new SortByNostrictFilterItem();
    }

    public override int CompareTo(object obj)
    {
        var sortByNostrictFilterItem = obj as SortByNostrictFilterItem;
        if (!(sortByNostrictFilterItem is { }))
        {
            return -1;
        }
        // Summary is constant, so this yields 0 for every other instance of this type.
        return Summary == sortByNostrictFilterItem.Summary ? 0 : 1;
    }

    public override XmlNode WriteNode(XmlDocument doc)
    {
        var xmlElement = doc.CreateElement("FilterItem");
        var xmlAttribute = doc.CreateAttribute("Type");
        xmlAttribute.Value = "SortByNostrictFilterItem";
        xmlElement.Attributes.Append(xmlAttribute);
        return xmlElement;
    }

    /// <summary>
    /// Empty because nothing but the Type attribute is written.
    /// </summary>
    public override void ReadNode(XmlNode node)
    {
    }
}
