/*
 * Defines the contract that every proxy filter item implements. That covers a display name,
 * description and summary, an Order value, a per-proxy IsPass test, an SQL condition fragment,
 * lazily built icon and settings controls, cloning, comparison and XML persistence. CreateItem is
 * the load path: it reads the Type attribute of a saved FilterItem node, creates the matching Pre
 * or Post subclass, and lets that instance restore its own settings through ReadNode. Dispose
 * releases the two cached Windows Forms controls that subclasses create on demand.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using ProxyChecker2.Proxies;
using ProxyChecker2.Design.Controls.FilterItemControls;

namespace ProxyChecker2.Filters
{
    public abstract class FilterItem : IDisposable, ICloneable, IComparable
    {
        /// <summary>
        /// Cached icon control; subclasses create it on the first GetIconControl call and return
        /// the same instance afterwards, and Dispose releases it.
        /// </summary>
        protected FilterItemIcon _itemIcon;
        /// <summary>
        /// Cached settings control, built on the first CetSettingsControl call and disposed
        /// together with the icon.
        /// </summary>
        protected Control _itemSettings;

        public abstract string Name { get; }

        public abstract string Description { get; }

        /// <summary>
        /// Text representation of filter item inside filter container.
        /// </summary>
        public abstract string Summary { get; }

        public abstract int Order { get; }

        public abstract bool IsPass(Proxy proxy);

        /// <summary>
        /// Returns an SQL condition for this item, with itemName as the prefix placed before column
        /// names; items with no SQL form return an empty string.
        /// </summary>
        public abstract string SQLString(string itemName);

        /// <summary>
        /// Builds and returns a control (FilterItemIcon) with icon to display in FilterControl.
        /// </summary>
        public abstract FilterItemIcon GetIconControl();

        public abstract Control CetSettingsControl();

        public abstract object Clone();

        public abstract int CompareTo(object obj);

        /// <summary>
        /// Builds a FilterItem element whose Type attribute has to match a case key in CreateItem
        /// so the item can be recreated on load.
        /// </summary>
        public abstract XmlNode WriteNode(XmlDocument doc);

        public abstract void ReadNode(XmlNode node);

        /// <summary>
        /// Either cached control may still be null if it was never requested, hence the null
        /// checks.
        /// </summary>
        public void Dispose()
        {
            _itemIcon?.Dispose();

            if (_itemSettings != null)
                ((Control) _itemSettings).Dispose();
        }

        /// <summary>
        /// Throws ArgumentException when the Type value has no case below; a node without a Type
        /// attribute fails earlier, because the attribute indexer returns null.
        /// </summary>
        public static FilterItem CreateItem(XmlNode node)
        {
            FilterItem item;
            // Keys are the Type strings written by each subclass's WriteNode; for the subclasses
            // shown here that is the class name, e.g. "IpFilterItem" creates a Pre.IpFilterItem.
            switch (node.Attributes["Type"].Value)
            {
                // This key does not match the name of the class it creates; the key, not the class
                // name, is what has to appear in the node.
                case "RuleForAnyUrl":
                    item = new Post.AnyUrlFilterItem();
                    break;

                case "AnonimousFilterItem":
                    item = new Post.AnonimousFilterItem();
                    break;

                case "SupportEliteFilterItem":
                    item = new Post.SupportEliteFilterItem();
                    break;

                case "CountryFilterItem":
                    item = new Post.CountryFilterItem();
                    break;

                case "LabelFilterItem":
                    item = new Post.LabelFilterItem();
                    break;

                case "ProxyTypeFilterItem":
                    item = new Post.ProxyTypeFilterItem();
                    break;

                case "SortByLatencyFilterItem":
                    item = new Post.SortByLatencyFilterItem();
                    break;

                case "SortByNostrictFilterItem":
                    item = new Post.SortByNostrictFilterItem();
                    break;

                case "SupportCookieFilterItem":
                    item = new Post.SupportCookieFilterItem();
                    break;

                case "SupportHttpsFilterItem":
                    item = new Post.SupportHttpsFilterItem();
                    break;

                case "SupportPOSTFilterItem":
                    item = new Post.SupportPOSTFilterItem();
                    break;

                case "SupportRefererFilterItem":
                    item = new Post.SupportRefererFilterItem();
                    break;

                case "IpFilterItem":
                    item = new Pre.IpFilterItem();
                    break;

                case "PortFilterItem":
                    item = new Pre.PortFilterItem();
                    break;

                case "SuspectFilterItem":
                    item = new Post.SuspectFilterItem();
                    break;

                case "BlackListFilterItem":
                    item = new Pre.BlackListFilterItem();
                    break;

                case "CloudflareListFilterItem":
                    item = new Pre.CloudflareListFilterItem();
                    break;

                case "CoDeenListFilterItem":
                    item = new Pre.CoDeenListFilterItem();
                    break;

                case "LatencyFilterItem":
                    item = new Post.LatencyFilterItem();
                    break;

                case "ProxySpeedFilterItem":
                    item = new Post.ProxySpeedFilterItem();
                    break;

                case "SupportGoogleFilterItem":
                    item = new Post.SupportGoogleFilterItem();
                    break;

                case "ResourceFilterItem":
                    item = new Post.ResourceFilterItem();
                    break;

                case "DnsblFilterItem":
                    item = new Post.DnsblFilterItem();
                    break;
                    
                default:
                    throw new ArgumentException("ItemNode Type value '" + node.Attributes["Type"].Value + "' incorrect");
            }

            // Settings are applied only after construction; for the list items ReadNode does
            // nothing, while IpFilterItem reads its subnets and rule here and throws if those
            // attributes are absent.
            item.ReadNode(node);
            return item;
        }

        protected FilterItem()
        {
        }
    }
}
