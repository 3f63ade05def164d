/*
 * Filter rule on the proxy's Elite status: a proxy passes when whether that status is Yes matches
 * the IsSupport flag. IsSupport defaults to false, so a new item admits only proxies whose Elite
 * status is anything but Yes. Summary turns the flag into one of two localized strings, and
 * CompareTo uses that text. The flag round-trips through the IsSupport XML attribute, and the icon
 * and settings control are created on first use and cached.
 */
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
internal class SupportEliteFilterItem : FilterItem
{
    public override string Name => ProxyChecker2StringResources.элитность;

    public override string Description => ProxyChecker2StringResources.элитный_high_anonymous_прокси_не_;

    public override string Summary
    {
        get
        {
            // Summary depends only on IsSupport, so two elite items compare equal exactly when
            // their flags are the same.
            if (IsSupport)
            {
                return ProxyChecker2StringResources.да;
            }
            return ProxyChecker2StringResources.нет;
        }
    }

    public override int Order => 105;

    public bool IsSupport { get; set; }

    public override FilterItemIcon GetIconControl()
    {
        if (_itemIcon == null)
        {
            _itemIcon = new FilterItemIcon(this)
            {
                DisabledIcon = Resources.RuleControl_FilterItem_Elite_Disabled,
                EnabledIcon = Resources.RuleControl_FilterItem_Elite_Normal,
                HoverIcon = Resources.RuleControl_FilterItem_Elite_Hover,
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
            // The settings control holds this item as ParentFilterItem and is created only once.
            _itemSettings = new SupportEliteSettings
            {
                ParentFilterItem = this
            };
            return _itemSettings;
        }
        return _itemSettings;
    }

    public override bool IsPass(Proxy proxy)
    {
        // The comparison groups from the left as (Elite == Yes) == IsSupport. With IsSupport true,
        // only an Elite status of Yes passes; with it false, any other status passes and Yes
        // fails.
        if (proxy.Data.Elite == FeatureStatusEnum.Yes == IsSupport)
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
        // Copies the single flag; nothing else is carried over.
        return new SupportEliteFilterItem
        {
            IsSupport = IsSupport
        };
    }

    public override int CompareTo(object obj)
    {
        var supportEliteFilterItem = obj as SupportEliteFilterItem;
        if (!(supportEliteFilterItem is { }))
        {
            return -1;
        }
        // Returns 0 for equal flags, 1 for different flags and -1 for an object of another type.
        return Summary == supportEliteFilterItem.Summary ? 0 : 1;
    }

    public override XmlNode WriteNode(XmlDocument doc)
    {
        var xmlElement = doc.CreateElement("FilterItem");
        var xmlAttribute = doc.CreateAttribute("Type");
        xmlAttribute.Value = "SupportEliteFilterItem";
        xmlElement.Attributes.Append(xmlAttribute);
        xmlAttribute = doc.CreateAttribute("IsSupport");
        xmlAttribute.Value = IsSupport.ToString();
        xmlElement.Attributes.Append(xmlAttribute);
        return xmlElement;
    }

    public override void ReadNode(XmlNode node)
    {
        XmlAttribute xmlAttribute = node.Attributes["IsSupport"]!;
        // bool.Parse reads back the "True"/"False" text that WriteNode produced; a missing
        // attribute throws before IsSupport changes.
        IsSupport = bool.Parse(xmlAttribute.Value);
    }
}
