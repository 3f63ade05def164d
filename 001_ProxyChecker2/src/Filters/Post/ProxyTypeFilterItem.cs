/*
 * Filter rule that passes a proxy only when its protocol is HTTP, SOCKS4 or SOCKS5 and the flag
 * for that protocol is switched on; all three flags start on. Summary lists the enabled protocol
 * names, and that string is the whole basis of CompareTo. The icon and settings control are
 * created once and cached, the settings control holding a back reference to this item. WriteNode
 * and ReadNode persist the three flags as IsHttp, IsSocks4 and IsSocks5 attributes.
 */
using System.Collections.Generic;
using System.Xml;
using CommonTypes;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;
using ProxyChecker2.Properties;
using ProxyChecker2.Proxies;
using CyneRex.InterfacesLibrary.Enums.Http;
using Global.Network;

namespace ProxyChecker2.Filters.Post;

public class ProxyTypeFilterItem : FilterItem
{
    public override string Name => ProxyChecker2StringResources.тип_прокси;

    public override string Description => ProxyChecker2StringResources.указать_тип_прокси;

    public override string Summary
    {
        get
        {
            // Names are added in a fixed http, socks4, socks5 order before joining with a comma,
            // so with only IsSocks4 off the joined list holds "http" and "socks5"; with every flag
            // off the list is empty.
            var list = new List<string>();
            if (IsHttp)
            {
                list.Add("http");
            }
            if (IsSocks4)
            {
                list.Add("socks4");
            }
            if (IsSocks5)
            {
                list.Add("socks5");
            }
            return list.JoinToString(",");
        }
    }

    public override int Order => 80;

    public bool IsHttp { get; set; }

    public bool IsSocks4 { get; set; }

    public bool IsSocks5 { get; set; }

    /// <summary>
    /// Starting with every protocol enabled means a new item passes any proxy whose ProxyType is
    /// one of the three.
    /// </summary>
    public ProxyTypeFilterItem()
    {
        IsHttp = true;
        IsSocks4 = true;
        IsSocks5 = true;
    }

    public override FilterItemIcon GetIconControl()
    {
        if (_itemIcon == null)
        {
            _itemIcon = new FilterItemIcon(this)
            {
                DisabledIcon = Resources.RuleControl_FilterItem_Type_Disabled,
                EnabledIcon = Resources.RuleControl_FilterItem_Type_Normal,
                HoverIcon = Resources.RuleControl_FilterItem_Type_Hover,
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
            _itemSettings = new ProxyTypeSettings
            {
                ParentFilterItem = this
            };
            return _itemSettings;
        }
        return _itemSettings;
    }

    public override bool IsPass(Proxy proxy)
    {
        // Each branch needs both the matching protocol and its flag. A proxy whose ProxyType is
        // none of these three reaches the final false, and with every flag off no proxy passes.
        if (proxy.ProxyType == ProxyProtocolV4.Http && IsHttp)
        {
            return true;
        }
        if (proxy.ProxyType == ProxyProtocolV4.Socks4 && IsSocks4)
        {
            return true;
        }
        if (proxy.ProxyType == ProxyProtocolV4.Socks5 && IsSocks5)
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
        // Only the three flags are copied into the new item.
        return new ProxyTypeFilterItem
        {
            IsHttp = IsHttp,
            IsSocks4 = IsSocks4,
            IsSocks5 = IsSocks5
        };
    }

    public override int CompareTo(object obj)
    {
        var proxyTypeFilterItem = obj as ProxyTypeFilterItem;
        if (proxyTypeFilterItem == null)
        {
            return -1;
        }
        // Here a Summary mismatch gives -1 rather than 1, so every non-equal comparison yields -1,
        // including one against a different type.
        if (!(Summary == proxyTypeFilterItem.Summary))
        {
            return -1;
        }
        return 0;
    }

    public override XmlNode WriteNode(XmlDocument doc)
    {
        var xmlElement = doc.CreateElement("FilterItem");
        var xmlAttribute = doc.CreateAttribute("Type");
        xmlAttribute.Value = "ProxyTypeFilterItem";
        xmlElement.Attributes.Append(xmlAttribute);
        xmlAttribute = doc.CreateAttribute("IsHttp");
        // bool.ToString writes "True" or "False", which bool.Parse in ReadNode reads back.
        xmlAttribute.Value = IsHttp.ToString();
        xmlElement.Attributes.Append(xmlAttribute);
        xmlAttribute = doc.CreateAttribute("IsSocks4");
        xmlAttribute.Value = IsSocks4.ToString();
        xmlElement.Attributes.Append(xmlAttribute);
        xmlAttribute = doc.CreateAttribute("IsSocks5");
        xmlAttribute.Value = IsSocks5.ToString();
        xmlElement.Attributes.Append(xmlAttribute);
        return xmlElement;
    }

    public override void ReadNode(XmlNode node)
    {
        // The attributes are read in order, so if IsSocks4 is missing, IsHttp has already been
        // updated when the exception is thrown.
        XmlAttribute xmlAttribute = node.Attributes["IsHttp"]!;
        IsHttp = bool.Parse(xmlAttribute.Value);
        xmlAttribute = node.Attributes["IsSocks4"]!;
        IsSocks4 = bool.Parse(xmlAttribute.Value);
        xmlAttribute = node.Attributes["IsSocks5"]!;
        IsSocks5 = bool.Parse(xmlAttribute.Value);
    }
}
