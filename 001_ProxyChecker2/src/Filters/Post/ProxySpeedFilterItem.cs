/*
 * Defines a post-check filter rule that keeps proxies whose measured speed is at least a
 * configured minimum, which defaults to 10. IsPass does the test. GetIconControl and
 * CetSettingsControl lazily build and cache the UI pieces bound to this item. WriteNode and
 * ReadNode persist MinProxySpeed as the MinSpeed XML attribute, so a saved rule round-trips with
 * its threshold.
 */
using System.Xml;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;
using ProxyChecker2.Properties;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Filters.Post;

public class ProxySpeedFilterItem : FilterItem
{
    public override string Name => ProxyChecker2StringResources.мин_скорость;

    public override string Description => ProxyChecker2StringResources.фильтр_по_минимальной_скорости_пр;

    /// <summary>
    /// The localized format string receives MinProxySpeed as its only argument, so two items with
    /// the same minimum produce identical Summary text, which is what CompareTo compares.
    /// </summary>
    public override string Summary => string.Format(ProxyChecker2StringResources._0_кбс, MinProxySpeed);

    public override int Order => 200;

    public int MinProxySpeed { get; set; }

    public ProxySpeedFilterItem()
    {
        MinProxySpeed = 10;
    }

    /// <summary>
    /// Built on the first call and cached in _itemIcon; later calls return that same instance, so
    /// any state set on the icon persists between calls.
    /// </summary>
    public override FilterItemIcon GetIconControl()
    {
        if (_itemIcon == null)
        {
            _itemIcon = new FilterItemIcon(this)
            {
                DisabledIcon = Resources.FilterItem_ProxySpeed_dis,
                EnabledIcon = Resources.FilterItem_ProxySpeed_norm,
                HoverIcon = Resources.FilterItem_ProxySpeed_hot,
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
            // The settings control gets a back reference to this item through ParentFilterItem and
            // is cached the same way as the icon.
            _itemSettings = new ProxySpeedSettings
            {
                ParentFilterItem = this
            };
            return _itemSettings;
        }
        return _itemSettings;
    }

    public override bool IsPass(Proxy proxy)
    {
        // The bound is inclusive: with MinProxySpeed 10, a proxy at speed 10 passes and one at 9
        // fails.
        return proxy.Data.Speed >= MinProxySpeed;
    }

    public override string SQLString(string itemName)
    {
        return "";
    }

    public override object Clone()
    {
        return new ProxySpeedFilterItem
        {
            MinProxySpeed = MinProxySpeed
        };
    }

    public override int CompareTo(object obj)
    {
        // An object of any other type gives -1; same-type items give 0 exactly when their Summary
        // strings match, otherwise 1.
        var proxySpeedFilterItem = obj as ProxySpeedFilterItem;
        if (!(proxySpeedFilterItem is { }))
        {
            return -1;
        }
        return Summary == proxySpeedFilterItem.Summary ? 0 : 1;
    }

    public override XmlNode WriteNode(XmlDocument doc)
    {
        var xmlElement = doc.CreateElement("FilterItem");
        var xmlAttribute = doc.CreateAttribute("Type");
        xmlAttribute.Value = "ProxySpeedFilterItem";
        xmlElement.Attributes.Append(xmlAttribute);
        xmlAttribute = doc.CreateAttribute("MinSpeed");
        xmlAttribute.Value = MinProxySpeed.ToString();
        xmlElement.Attributes.Append(xmlAttribute);
        return xmlElement;
    }

    public override void ReadNode(XmlNode node)
    {
        XmlAttribute xmlAttribute = node.Attributes["MinSpeed"]!;
        // A missing MinSpeed attribute makes the indexer return null and the Value access throw,
        // and non-numeric text makes int.Parse throw; the Type attribute is not examined here.
        MinProxySpeed = int.Parse(xmlAttribute.Value);
    }
}
