/*
 * Holds a named list of filter items that can be switched on and off, and decides which proxies
 * pass: a proxy passes only when every item's IsPass accepts it. ApplyTo copies the passing
 * proxies into a new list. The items that are also SortItem then reorder that list in ascending
 * Order. The same items build an SQL WHERE fragment and take part in cloning and comparing the
 * filter. WriteNode and ReadNode save and load the filter as an XML element, and
 * FilterItem.CreateItem rebuilds each item from its child node.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CommonTypes;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Filters
{
	public class Filter : ICloneable
	{
		#region Fields
			private bool _isEnabled;
			/// <summary>
			/// The list is created once and never replaced; Items hands out this same instance, so
			/// callers change the filter by adding to or removing from it.
			/// </summary>
			private readonly List<FilterItem> _items = new List<FilterItem>();
		#endregion

		#region Properties
			/// <summary>Имя фильтра.</summary>
			public string Name { get; set; }

			/// <summary>Список элементов фильтра.</summary>
			public List<FilterItem> Items
			{
				get { return _items; }
			}

			/// <summary>Элементы фильтра в строку через запятую.</summary>
			public string ItemsToString
			{
				get
				{
					// Names appear in list order; an empty filter gives an empty string.
					return string.Join(", ", _items.ConvertAll(item => item.Name).ToArray());
				}
			}

            /// <summary>Метки первого элемента фильтра по меткам.</summary>
            public string FilterLabels
            {
                get
                {
                    string labels = "";
                    foreach (var filterItem in _items)
                    {
                        // With no LabelFilterItem among the items the result stays an empty
                        // string.
                        if (filterItem is ProxyChecker2.Filters.Post.LabelFilterItem)
                        {
                            labels = ((ProxyChecker2.Filters.Post.LabelFilterItem)filterItem).Labels.JoinToString(";");
                            break;
                        }
                    }
                    return labels;
                }
            }

            /// <summary>Активирован ли фильтр.</summary>
			public bool IsEnabled
			{
				get { return _isEnabled; }
				set { _isEnabled= value; }
			}
		#endregion

		#region Methods
			/// <summary>
			/// Проверяет, попадает ли данный прокси под параметры фильтра или нет.
			/// </summary>
			public bool IsPass(Proxy proxy)
			{
				// An empty filter passes every proxy; the loop stops at the first item that
				// rejects, so later items are not asked.
				var pass = true;
				foreach (var item in Items)
				{
					if (!item.IsPass(proxy))
					{
						pass = false;
						break;
					}
				}

				return pass;
			}

			/// <summary>Применить фильтр к прокси.</summary>
			public List<Proxy> ApplyTo(List<Proxy> proxies) {
				var processedProxies = new List<Proxy>();

				// Null or empty input gives a new empty list rather than null.
				if (proxies == null || proxies.Count == 0)
				{
				    return processedProxies;
				}


			    // When a SortByNostrictFilterItem is present, a proxy whose IsSuspect is Yes is
			    // kept even when some item rejects it.
			    bool sortByNoStrict = Items.Find(item => item is ProxyChecker2.Filters.Post.SortByNostrictFilterItem) != null;

				foreach (Proxy proxy in proxies)
				{
				    if (IsPass(proxy) || (sortByNoStrict && proxy.Data.IsSuspect == FeatureStatusEnum.Yes))
                    {
                        processedProxies.Add(proxy);
				    }
				}

				if (proxies.Count==0)
				{
				    return processedProxies;
				}

				var sortItems = new List<SortItem>();
				foreach (var item in Items)
				{
                    var sortItem = item as SortItem;
                    if (sortItem != null)
                    {
                        sortItems.Add(sortItem);
                    }
				}
			    if (sortItems.Count == 0)
			    {
			        return processedProxies;
			    }
			    // Sorts in ascending Order; List.Sort is not stable, so two sort items with the
			    // same Order may be applied in either order.
			    sortItems.Sort((fi1, fi2) => fi1.Order - fi2.Order);
				foreach(var sortItem in sortItems)
				{
                    // This item acts here only as the marker checked above and is not asked to
                    // sort; each of the other sort items reorders processedProxies in place, one
                    // after another.
                    if (!(sortItem is ProxyChecker2.Filters.Post.SortByNostrictFilterItem))
                    {
                        sortItem.Sort(processedProxies);
                    }
				}

				return processedProxies;
			}

            public string SqlWhereString(string sqlItemName)
            {
                if (_items.Count == 0)
                    return "";
                // Items are joined with AND here, as IsPass requires every item to pass. Items with
                // an empty SQL string are skipped; with none left the result is an empty string, not "()".
                var parts = _items.ConvertAll(item => item.SQLString(sqlItemName)).FindAll(s => !string.IsNullOrEmpty(s));
                if (parts.Count == 0)
                    return "";
                return "(" + string.Join(" AND ", parts.ToArray()) + ")";
            }

            /// <summary>
            /// Проверяет, присутствует ли такой элемент в фильтре
            /// </summary>
            public bool Contains(FilterItem filterItem)
            {
                foreach (var item in _items)
                {
                    // Items match by runtime type only, so an item of the same class with
                    // different settings still counts as present.
                    if (item.GetType() == filterItem.GetType())
                        return true;
                }
                return false;
            }

            /// <summary>
            /// ICloneable
            /// </summary>
            public object Clone()
            {
                var filter = new Filter
                                 {
                                     Name = Name,
                                     IsEnabled = IsEnabled
                                 };
                // The copy gets its own list, filled from Items.Clones() rather than from the
                // original list instance.
                filter.Items.AddRange(Items.Clones());
                return filter;
            }

            /// <summary>
            /// оператор «равно»
            /// </summary>
            public static bool operator ==(Filter filter1, Filter filter2)
            {
                if (ReferenceEquals(filter1, null))
                {
                    return ReferenceEquals(filter2, null);
                }
                if (ReferenceEquals(filter2, null))
                {
                    return false;
                }
                // Unlike Equals(Filter), the operators ignore IsEnabled: two filters that differ
                // only in that flag are == but not Equals.
                return filter1.Name == filter2.Name &&
                       filter1.Items.Compare(filter2.Items);
            }

            /// <summary>
            /// оператор «неравно»
            /// </summary>
            public static bool operator !=(Filter filter1, Filter filter2)
            {
                return !(filter1 == filter2);
            }

            public bool Equals(Filter other)
            {
                if (ReferenceEquals(other, null))
                    return false;
                if (ReferenceEquals(this, other))
                    return true;
                return _items.Compare(other._items) && other._isEnabled.Equals(_isEnabled) && Equals(other.Name, Name);
            }

            /// <summary>
            /// Base class (object)
            /// </summary>
            public override bool Equals(object obj)
            {
                if (ReferenceEquals(obj, null))
                    return false;
                if (ReferenceEquals(this, obj))
                    return true;
                // This is an exact type check, so an instance of a class derived from Filter never
                // equals a Filter.
                if (obj.GetType() != typeof (Filter))
                    return false;
                return Equals((Filter) obj);
            }

            /// <summary>
            /// Base class (object)
            /// </summary>
            public override int GetHashCode()
            {
                return (((_items != null ? _items.GetHashCode() : 0)*397) ^ _isEnabled.GetHashCode())*397 ^
                       (Name != null ? Name.GetHashCode() : 0);
            }
		#endregion

		#region XML
			public void WriteNode(XmlDocument doc)
			{
				var root = doc.CreateElement("Filter");
				XmlAttribute attrName = doc.CreateAttribute("Name");
				attrName.Value = Name;
				root.Attributes.Append(attrName);
			    var attrIsEnabled = doc.CreateAttribute("IsEnabled");
                // bool.ToString writes "True" or "False", which bool.Parse in ReadNode reads back.
                attrIsEnabled.Value = _isEnabled.ToString();
                root.Attributes.Append(attrIsEnabled);
                foreach (FilterItem item in Items)
					root.AppendChild(item.WriteNode(doc));

				// If the document has no root element, the new node is built but not attached to
				// the document.
				if (doc.DocumentElement != null)
					doc.DocumentElement.AppendChild(root);
			}

			public void ReadNode(XmlNode node)
			{
				// The Name attribute must be present; IsEnabled is optional and, when absent,
				// keeps the value the filter already had.
				Name = node.Attributes["Name"].Value;
                if (node.Attributes["IsEnabled"] != null)
                    _isEnabled = bool.Parse(node.Attributes["IsEnabled"].Value);

			    // The list is cleared first so that reading replaces the items instead of
			    // appending to them.
			    Items.Clear();

				foreach (XmlNode itemNode in node.ChildNodes)
				{
					// Every child node becomes one item through FilterItem.CreateItem, in document
					// order.
					Items.Add(FilterItem.CreateItem(itemNode));
				}
			}
		#endregion
	}
}
