/*
 * Filter rule on cookie support: a proxy passes when the fact that its CookieSupport status is Yes
 * agrees with the IsSupport setting. IsSupport starts false, so a fresh item passes only proxies
 * whose status is something other than Yes. Summary shows one of two localized strings chosen by
 * the flag, and CompareTo compares those strings. The flag is persisted as the IsSupport XML
 * attribute, and the icon and settings control are created once and cached.
 */
using System.Xml;
using CommonTypes;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;
using ProxyChecker2.Properties;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Filters.Post;

public class SupportCookieFilterItem : FilterItem
{
    public override string Name => "Cookie";

    public override string Description => ProxyChecker2StringResources.поддержка_cookie;

    public override string Summary
    {
        get
        {
            // Summary depends only on IsSupport, so two cookie items compare equal exactly when
            // their flags match.
            if (IsSupport)
            {
                return ProxyChecker2StringResources.да;
            }
            return ProxyChecker2StringResources.нет;
        }
    }

    public override int Order => 110;

    public bool IsSupport { get; set; }

    public override FilterItemIcon GetIconControl()
    {
        if (_itemIcon == null)
        {
            // Cached in _itemIcon after the first call, so repeated calls hand back one shared
            // icon.
            _itemIcon = new FilterItemIcon(this)
            {
                DisabledIcon = Resources.RuleControl_FilterItem_Cookies_Disabled,
                EnabledIcon = Resources.RuleControl_FilterItem_Cookies_Normal,
                HoverIcon = Resources.RuleControl_FilterItem_Cookies_Hover,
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
            _itemSettings = new SupportCookieSettings
            {
                ParentFilterItem = this
            };
            return _itemSettings;
        }
        return _itemSettings;
    }

    public override bool IsPass(Proxy proxy)
    {
        // The equality operators group from the left: (CookieSupport == Yes) == IsSupport. With
        // IsSupport true, only Yes passes; with IsSupport false, every status other than Yes
        // passes.
        if (proxy.Data.CookieSupport == FeatureStatusEnum.Yes == IsSupport)
        {
            return true;
        }
        return false;
    }

    public override string SQLString(string itemName)
    {
        return "";
    }

    public override object Clone()
    {
        // Only the flag is copied into the new item.
        return new SupportCookieFilterItem
        {
            IsSupport = IsSupport
        };
    }

    public override int CompareTo(object obj)
    {
        var supportCookieFilterItem = obj as SupportCookieFilterItem;
        if (!(supportCookieFilterItem is { }))
        {
            return -1;
        }
        // Same-type items with the same flag give 0, different flags give 1, and any other object
        // gives -1.
        return Summary == supportCookieFilterItem.Summary ? 0 : 1;
    }

    public override XmlNode WriteNode(XmlDocument doc)
    {
        var xmlElement = doc.CreateElement("FilterItem");
        var xmlAttribute = doc.CreateAttribute("Type");
        xmlAttribute.Value = "SupportCookieFilterItem";
        xmlElement.Attributes.Append(xmlAttribute);
        xmlAttribute = doc.CreateAttribute("IsSupport");
        xmlAttribute.Value = IsSupport.ToString();
        xmlElement.Attributes.Append(xmlAttribute);
        return xmlElement;
    }

    public override void ReadNode(XmlNode node)
    {
        XmlAttribute xmlAttribute = node.Attributes["IsSupport"]!;
        // A missing attribute throws; bool.Parse accepts "True" or "False" in any letter case.
        IsSupport = bool.Parse(xmlAttribute.Value);
    }
}
