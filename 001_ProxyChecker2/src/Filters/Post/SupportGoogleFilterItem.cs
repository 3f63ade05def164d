/*
 * Filter rule combining the proxy's Ban status with a captcha flag. IsGoogleSupport decides
 * whether the proxy's Ban status must be Yes or must be something else. IsGoogleSentCaptcha
 * decides whether proxies with Data.IsGoogleSentCaptcha set are admitted. Summary maps the two
 * flags to one of three localized strings, and CompareTo compares those strings. Both flags are
 * written to and read from XML attributes of the same names, and the icon and settings control are
 * created once and cached.
 */
using System.Xml;
using CommonTypes;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;
using ProxyChecker2.Properties;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Filters.Post;

internal class SupportGoogleFilterItem : FilterItem
{
    public override string Name => "Google passed";

    public override string Description => ProxyChecker2StringResources.проверка_на_бан_в_поисковой_систе;

    public override string Summary
    {
        get
        {
            // IsGoogleSentCaptcha affects the text only when IsGoogleSupport is true. With
            // IsGoogleSupport false both captcha settings give the same string, so CompareTo
            // treats those two configurations as equal.
            if (IsGoogleSupport)
            {
                if (IsGoogleSentCaptcha)
                {
                    return ProxyChecker2StringResources.да_с_каптчей;
                }
                return ProxyChecker2StringResources.да;
            }
            return ProxyChecker2StringResources.нет;
        }
    }

    public override int Order => 150;

    /// <summary>
    /// Both flags start false, so a new item passes only proxies whose Ban status is not Yes and
    /// whose captcha flag is not set.
    /// </summary>
    public bool IsGoogleSupport { get; set; }

    public bool IsGoogleSentCaptcha { get; set; }

    public override FilterItemIcon GetIconControl()
    {
        if (_itemIcon == null)
        {
            _itemIcon = new FilterItemIcon(this)
            {
                DisabledIcon = Resources.google32_dis,
                EnabledIcon = Resources.google32_normal,
                HoverIcon = Resources.google32_higlight,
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
            _itemSettings = new SupportGoogleSettings
            {
                ParentFilterItem = this
            };
            return _itemSettings;
        }
        return _itemSettings;
    }

    public override bool IsPass(Proxy proxy)
    {
        // The first part requires (Ban == Yes) to equal IsGoogleSupport. Traced over the flags:
        // support on, captcha off passes Ban Yes without captcha; support on, captcha on passes
        // Ban Yes whatever the proxy's captcha flag; support off, captcha off passes non-Yes Ban
        // without captcha; support off, captcha on satisfies neither alternative, so nothing
        // passes.
        if (proxy.Data.Ban == FeatureStatusEnum.Yes == IsGoogleSupport && (!IsGoogleSentCaptcha && !proxy.Data.IsGoogleSentCaptcha || IsGoogleSupport && IsGoogleSentCaptcha))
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
        // Copies both flags so the clone applies the same four-way test.
        return new SupportGoogleFilterItem
        {
            IsGoogleSupport = IsGoogleSupport,
            IsGoogleSentCaptcha = IsGoogleSentCaptcha
        };
    }

    public override int CompareTo(object obj)
    {
        var supportGoogleFilterItem = obj as SupportGoogleFilterItem;
        if (!(supportGoogleFilterItem is { }))
        {
            return -1;
        }
        // Two items are equal when their Summary text is equal, which ignores the captcha flag
        // while IsGoogleSupport is false.
        return Summary == supportGoogleFilterItem.Summary ? 0 : 1;
    }

    public override XmlNode WriteNode(XmlDocument doc)
    {
        var xmlElement = doc.CreateElement("FilterItem");
        var xmlAttribute = doc.CreateAttribute("Type");
        xmlAttribute.Value = "SupportGoogleFilterItem";
        xmlElement.Attributes.Append(xmlAttribute);
        xmlAttribute = doc.CreateAttribute("IsGoogleSupport");
        xmlAttribute.Value = IsGoogleSupport.ToString();
        xmlElement.Attributes.Append(xmlAttribute);
        xmlAttribute = doc.CreateAttribute("IsGoogleSentCaptcha");
        xmlAttribute.Value = IsGoogleSentCaptcha.ToString();
        xmlElement.Attributes.Append(xmlAttribute);
        return xmlElement;
    }

    public override void ReadNode(XmlNode node)
    {
        // IsGoogleSupport is assigned before IsGoogleSentCaptcha is looked up, so a missing second
        // attribute throws after the first flag has already changed.
        XmlAttribute xmlAttribute = node.Attributes["IsGoogleSupport"]!;
        IsGoogleSupport = bool.Parse(xmlAttribute.Value);
        xmlAttribute = node.Attributes["IsGoogleSentCaptcha"]!;
        IsGoogleSentCaptcha = bool.Parse(xmlAttribute.Value);
    }
}
