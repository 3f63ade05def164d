/*
 * Filter rule that keeps proxies whose originating resource has a URI equal to the configured
 * ParentResource string. IsPass resolves the proxy's ParentResourceId through
 * GlobalManager.RQManager at check time, so the outcome depends on that shared manager's current
 * set of resources. Summary is ParentResource itself, which drives CompareTo, and the value is
 * stored in the ParentResource XML attribute. The icon and settings control are built once and
 * cached.
 */
using System.Xml;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Filters.Post;

public class ResourceFilterItem : FilterItem
{
    public override string Name => ProxyChecker2StringResources.источник2d6c5ff1_543c_44a6_a372_67c7ed2b5553;

    public override string Description => ProxyChecker2StringResources.выбор_проксей_по_источнику;

    public override string Summary => ParentResource;

    public override int Order => 200;

    /// <summary>
    /// No constructor assigns this, so it and Summary stay null until something sets it.
    /// </summary>
    public string ParentResource { get; set; }

    public override FilterItemIcon GetIconControl()
    {
        if (_itemIcon == null)
        {
            _itemIcon = new FilterItemIcon(this)
            {
                DisabledIcon = Resources.emptydoc,
                EnabledIcon = Resources.emptydoc,
                HoverIcon = Resources.emptydoc,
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
            _itemSettings = new ResourceSettings
            {
                ParentFilterItem = this
            };
            return _itemSettings;
        }
        return _itemSettings;
    }

    public override bool IsPass(Proxy proxy)
    {
        // The lookup happens for every proxy checked; when no resource has that id, the proxy
        // fails instead of throwing.
        var resource = GlobalManager.RQManager.GetResourceById(proxy.ParentResourceId);
        if (resource is null)
        {
            return false;
        }
        // Plain string equality is exact and case-sensitive, so a URI that differs only in letter
        // case or a trailing slash does not match.
        return resource.sURI == ParentResource;
    }

    public override string SQLString(string itemName)
    {
        return "";
    }

    public override object Clone()
    {
        return new ResourceFilterItem
        {
            ParentResource = ParentResource
        };
    }

    public override int CompareTo(object obj)
    {
        var resourceFilterItem = obj as ResourceFilterItem;
        if (!(resourceFilterItem is { }))
        {
            return -1;
        }
        // Because Summary is ParentResource, two resource filters are equal only when their URI
        // strings are equal.
        return Summary == resourceFilterItem.Summary ? 0 : 1;
    }

    public override XmlNode WriteNode(XmlDocument doc)
    {
        var xmlElement = doc.CreateElement("FilterItem");
        var xmlAttribute = doc.CreateAttribute("Type");
        xmlAttribute.Value = "ResourceFilterItem";
        xmlElement.Attributes.Append(xmlAttribute);
        xmlAttribute = doc.CreateAttribute("ParentResource");
        xmlAttribute.Value = ParentResource;
        xmlElement.Attributes.Append(xmlAttribute);
        return xmlElement;
    }

    public override void ReadNode(XmlNode node)
    {
        XmlAttribute xmlAttribute = node.Attributes["ParentResource"]!;
        // Only the string is restored, with no check that a resource with this URI currently
        // exists.
        ParentResource = xmlAttribute.Value;
    }
}
