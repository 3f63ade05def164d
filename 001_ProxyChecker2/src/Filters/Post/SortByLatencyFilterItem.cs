/*
 * Sort rule rather than a pass/fail test: Sort reorders a list of proxies in place by ascending
 * latency. The item carries no settings, so Clone returns a bare instance, WriteNode emits only
 * the Type attribute and ReadNode has nothing to restore. The icon and settings control are
 * created on first request and then reused.
 */
using System.Collections.Generic;
using System.Xml;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;
using ProxyChecker2.Properties;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Filters.Post;

public class SortByLatencyFilterItem : SortItem
{
    public override string Name => ProxyChecker2StringResources.задержка;

    public override string Description => ProxyChecker2StringResources.сортировка_по_задержке_проксей_по;

    /// <summary>
    /// Summary is a fixed string, so it carries no per-instance information.
    /// </summary>
    public override string Summary => ProxyChecker2StringResources.сортировка_по_задержке_проксей_по;

    public override int Order => 70;

    public override FilterItemIcon GetIconControl()
    {
        if (_itemIcon == null)
        {
            _itemIcon = new FilterItemIcon(this)
            {
                DisabledIcon = Resources.RuleControl_FilterItem_Latency_Disabled,
                EnabledIcon = Resources.RuleControl_FilterItem_Latency_Normal,
                HoverIcon = Resources.RuleControl_FilterItem_Latency_Hover,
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
            _itemSettings = new SortByLatencySettings
            {
                ParentFilterItem = this
            };
            return _itemSettings;
        }
        return _itemSettings;
    }

    public override void Sort(List<Proxy> proxies)
    {
        // The difference is negative when p1 has lower latency, so lower latency comes first:
        // latencies 300, 120, 450 end as 120, 300, 450. List.Sort is unstable, so proxies with
        // equal latency may swap.
        proxies.Sort((p1, p2) => p1.Latency - p2.Latency);
    }

    public override string SQLString(string itemName)
    {
        return "";
    }

    public override object Clone()
    {
        // Nothing to copy, since the item has no fields of its own.
        return new SortByLatencyFilterItem();
    }

    public override int CompareTo(object obj)
    {
        var sortByLatencyFilterItem = obj as SortByLatencyFilterItem;
        if (!(sortByLatencyFilterItem is { }))
        {
            return -1;
        }
        // Summary never varies, so this yields 0 for every other SortByLatencyFilterItem.
        return Summary == sortByLatencyFilterItem.Summary ? 0 : 1;
    }

    public override XmlNode WriteNode(XmlDocument doc)
    {
        var xmlElement = doc.CreateElement("FilterItem");
        var xmlAttribute = doc.CreateAttribute("Type");
        xmlAttribute.Value = "SortByLatencyFilterItem";
        xmlElement.Attributes.Append(xmlAttribute);
        return xmlElement;
    }

    /// <summary>
    /// Left empty because WriteNode stores nothing beyond the Type attribute.
    /// </summary>
    public override void ReadNode(XmlNode node)
    {
    }
}
