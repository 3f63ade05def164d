/*
 * Filter rule on HTTPS support: a proxy passes when whether its HttpsSupport status is Yes agrees
 * with the IsSupport flag. With the flag at its default of false, only proxies whose status is not
 * Yes pass. Summary renders the flag as one of two localized strings, and CompareTo compares that
 * text. The flag is saved and restored through the IsSupport XML attribute, and the icon and
 * settings control are created lazily and then reused.
 */
using System.Xml;
using CommonTypes;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;
using ProxyChecker2.Properties;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Filters.Post;

public class SupportHttpsFilterItem : FilterItem
{
    public override string Name => "https";

    public override string Description => ProxyChecker2StringResources.поддержка_https13d59ac3_f884_4e3a_9286_6859a4ef1fae;

    public override string Summary
    {
        get
        {
            // Summary depends only on IsSupport, so equal flags give equal summaries.
            if (IsSupport)
            {
                return ProxyChecker2StringResources.да;
            }
            return ProxyChecker2StringResources.нет;
        }
    }

    public override int Order => 120;

    public bool IsSupport { get; set; }

    public override FilterItemIcon GetIconControl()
    {
        if (_itemIcon == null)
        {
            // Created only when _itemIcon is still null; every later call returns the cached icon.
            _itemIcon = new FilterItemIcon(this)
            {
                DisabledIcon = Resources.RuleControl_FilterItem_HTTPS_Disabled,
                EnabledIcon = Resources.RuleControl_FilterItem_HTTPS_Normal,
                HoverIcon = Resources.RuleControl_FilterItem_HTTPS_Hover,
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
            _itemSettings = new SupportHttpsSettings
            {
                ParentFilterItem = this
            };
            return _itemSettings;
        }
        return _itemSettings;
    }

    public override bool IsPass(Proxy proxy)
    {
        // This groups as (HttpsSupport == Yes) == IsSupport. With IsSupport true, a status of Yes
        // passes and all others fail; with IsSupport false the result is reversed.
        if (proxy.Data.HttpsSupport == FeatureStatusEnum.Yes == IsSupport)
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
        // Only IsSupport is transferred to the copy.
        return new SupportHttpsFilterItem
        {
            IsSupport = IsSupport
        };
    }

    public override int CompareTo(object obj)
    {
        var supportHttpsFilterItem = obj as SupportHttpsFilterItem;
        if (!(supportHttpsFilterItem is { }))
        {
            return -1;
        }
        // Gives 0 for matching flags, 1 for differing flags and -1 when obj is not an HTTPS item.
        return Summary == supportHttpsFilterItem.Summary ? 0 : 1;
    }

    public override XmlNode WriteNode(XmlDocument doc)
    {
        var xmlElement = doc.CreateElement("FilterItem");
        var xmlAttribute = doc.CreateAttribute("Type");
        xmlAttribute.Value = "SupportHttpsFilterItem";
        xmlElement.Attributes.Append(xmlAttribute);
        xmlAttribute = doc.CreateAttribute("IsSupport");
        xmlAttribute.Value = IsSupport.ToString();
        xmlElement.Attributes.Append(xmlAttribute);
        return xmlElement;
    }

    public override void ReadNode(XmlNode node)
    {
        XmlAttribute xmlAttribute = node.Attributes["IsSupport"]!;
        // bool.Parse reads the "True"/"False" text written by WriteNode in any letter case; a
        // missing attribute throws and leaves IsSupport unchanged.
        IsSupport = bool.Parse(xmlAttribute.Value);
    }
}
