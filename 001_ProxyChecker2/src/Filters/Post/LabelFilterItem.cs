using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Linq;

using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Proxies;
using ProxyChecker2.Properties;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;
using ProxyChecker2.Database.Converters;
using ProxyChecker2.Managers;
using ProxyChecker2.ProxyResources;
using CommonTypes;

namespace ProxyChecker2.Filters.Post
{
	/// <summary>
	/// Фильтр по меткам
	/// </summary>
	public class LabelFilterItem : FilterItem
	{
		private readonly List<string> _labels = new List<string>();

		#region Implementation of FilterItem
		/// <summary>
		/// Имя фильтра. Это имя будет отображаться в панели фильтров, в окне редактирования состава фильтров.
		/// </summary>
		public override string Name
		{
			get
			{
				return ProxyChecker2StringResources.метки;
			}
		}

		/// <summary>
		/// Описание фильтра. Это описание будет отоброжаться в окне редактирования состава фильтров.
		/// </summary>
		public override string Description
		{
			get
			{
				return ProxyChecker2StringResources.выбор_проксей_по_меткам;
			}
		}

		/// <summary>
		/// Краткая информация о фильтре. Это информация будет обродажаться под именем фильтра в самом фильтре.
		/// </summary>
		public override string Summary
		{
			get
			{
				// Summary sorts the shared label list in place, so reading the summary changes the
				// order of Labels.
				_labels.Sort();
				return string.Join(";", _labels);
			}
		}

		/// <summary>
		/// В соответствии с данным параметром будет выбираться порядок сортировки фильтров.
		/// </summary>
		public override int Order
		{
			get
			{
                return 50;
            }
		}

		public List<string> Labels
		{
			get
			{
				return _labels;
			}
			set
			{
				_labels.Clear();
				_labels.AddRange(value);
			}
		}

		/// <summary>
		/// Возвращает иконку стрваниц
		/// </summary>
		public override FilterItemIcon GetIconControl()
		{
			if (_itemIcon == null)
			{
				_itemIcon = new FilterItemIcon(this)
				{
					DisabledIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_Label_Disabled,
					EnabledIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_Label_Normal,
					HoverIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_Label_Hover,
					IconStateStatus = true,
					IsHoverAnimate = true
				};
			}

			return _itemIcon;
		}

		/// <summary>
		/// Возвращает контрол с настройками
		/// </summary>
		public override Control CetSettingsControl()
		{
			if (_itemSettings == null)
			{
				_itemSettings = new LabelSettings
				{
					ParentFilterItem = this
				};

				return _itemSettings;
			}

			return _itemSettings;
		}

		/// <summary>
		/// Ядро фильтра. Проверяет подходит ли прокси данному фильтру или нет.
		/// </summary>
		/// <param name="proxy">Проверяемая прокси, <see cref="ProxyChecker2.Proxies.Proxy"/>.</param>
		/// <returns>Возвращает истину, если данные прокси подходят под условия фильтра и ложь в обратном случае.</returns>
		public override bool IsPass(Proxy proxy)
		{
            List<string> pLabels = new List<string>();
			// Labels come from the proxy's parent resource, not from the proxy; with no resource
			// the proxy fails.
			Resource r = GlobalManager.RQManager.GetResourceById(proxy.ParentResourceId);

			if (r == null)
				return false;

			// The resource is locked while its labels are copied so they are not read during a
			// change elsewhere; the match runs on the copy outside the lock.
			lock (r)
			{
				// A resource with no labels fails even when this filter's list is empty, because
				// this check runs before the empty-list check.
				if (r.Labels == null || r.Labels.Count == 0)
					return false;

				pLabels.AddRange(r.Labels);
			}

			bool fit = false;

			// With no selected labels, any resource that has at least one label passes.
			if (Labels.Count == 0)
				return true;

			// One shared label is enough for the proxy to pass.
			foreach (string label in pLabels)
			{
                if (Labels.Contains(label))
                {
					fit = true;
                    break;
				}
			}

			return fit;
		}

		/// <summary>
		/// SQL модификатор фильтра, который модифицирует входящие запросы в БД в соответствии с параметрами данного фильтра.
		/// </summary>
		/// <param name="itemName">Заменяющая строка</param>
		/// <returns>Возвращает строку, которая модифицирует входящие запросы в БД в соответствии с фильтром.</returns>
		public override string SQLString(string itemName)
		{
			return "";
		}

		/// <summary>
		/// Ядро фильтра. Клонирование данного класса фильтра.
		/// </summary>
		/// <returns>Возвращает клон объекта.</returns>
		public override object Clone()
		{
			// Labels is assigned through the setter, which copies the items, so the copy has its
			// own list.
			LabelFilterItem item = new LabelFilterItem
			{
				Labels = this.Labels
			};

			return item;
		}

		/// <summary>
		/// Ядро фильтра. Класс для сравнения на равенство с другим класса.
		/// </summary>
		/// <param name="obj">Входящий объект.</param>
		/// <returns>В случае, если объекты одинаковы, то функция возвращает 0. Если не одинаковы, то 1. Если объект другого типа, то -1.</returns>
		public override int CompareTo(object obj)
		{
			LabelFilterItem lfi = obj as LabelFilterItem;

			if (lfi == null)
				return -1;

			// Because Summary sorts, two filters with the same labels in different order compare
			// equal; any difference returns 1.
			return (this.Summary == lfi.Summary ? 0 : 1);
		}

		/// <summary>
		/// Ядро фильтра. Производит запись данных фильтра в XML документ.
		/// </summary>
		/// <param name="doc">Входящий документ, в который записывать данные настроек фильтра.</param>
		/// <returns>Ссылку на элемент XML, который будут хранить данный фильтра.</returns>
		public override XmlNode WriteNode(XmlDocument doc)
		{
			XmlElement filter = doc.CreateElement("FilterItem");

			XmlAttribute lfiType = doc.CreateAttribute("Type");
            lfiType.Value = "LabelFilterItem";
			filter.Attributes.Append(lfiType);

			XmlAttribute lfiSourcesStr = doc.CreateAttribute("LabelsStr");
			// Labels are stored through StringListConverter rather than joined here, and ReadNode
			// has to use the same converter.
			lfiSourcesStr.Value = new StringListConverter().ConvertToStorageType(this.Labels).ToString();
			filter.Attributes.Append(lfiSourcesStr);

			return filter;
		}

		/// <summary>
		/// Ядро фильтра. Производит считывания данных фильтра из XML документа.
		/// </summary>
		/// <param name="node">Входящий объект XMl, который отвечает за хранение данных настроек данного фильтра.</param>
		public override void ReadNode(XmlNode node)
		{
			// The converter result is cast to List<string>; the setter then copies it into this
			// filter's own list.
			this.Labels = (List<string>)new StringListConverter().ConvertFromStorageType(node.Attributes["LabelsStr"].Value);
		}
		#endregion
	}
}
