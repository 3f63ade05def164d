using System;
using System.Collections.Generic;
using System.Xml;

using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Proxies;
using ProxyChecker2.Properties;
using ProxyChecker2.Design.Controls.FilterItemControls.Pre;

using CommonTypes;

namespace ProxyChecker2.Filters.Pre
{
	/// <summary>
	/// Фильтр по порту
	/// </summary>
	public class PortFilterItem : FilterItem
	{
		/// <summary>
		/// Ranges are kept in the order they were added; Summary, PortDiapasonsStr and the SQL
		/// condition all list them in that order.
		/// </summary>
		private readonly List<PortDiapason> _portDiapasons = new List<PortDiapason>();

		#region Implementation of FilterItem
		public override string Name
		{
			get
			{
				return ProxyChecker2StringResources.порты;
			}
		}

		public override string Description
		{
			get
			{
				return ProxyChecker2StringResources.задает_ограничения_по_портам_прок;
			}
		}

		public override string Summary
		{
			get
			{
				List<string> items = new List<string>();

				foreach (PortDiapason pd in _portDiapasons)
				{
					if (pd.Min == pd.Max)
						items.Add(pd.Min.ToString());
					else
						items.Add(pd.Min.ToString() + "-" + pd.Max.ToString());
				}

				// Two filters whose ranges are the same but in a different order give different
				// summaries, so CompareTo treats them as unequal.
				return (Rule ? ProxyChecker2StringResources.разрешить : ProxyChecker2StringResources.запретить) + ": " + items.JoinToString(";");
			}
		}

		public override int Order
		{
			get
			{
				return 170;
			}
		}

		/// <summary>
		/// Диапазоны портов
		/// </summary>
		public List<PortDiapason> PortDiapasons
		{
			get
			{
				return this._portDiapasons;
			}
		}

		/// <summary>
		/// Диапазоны портов серилизованные в строку
		/// </summary>
		public string PortDiapasonsStr
		{
			get
			{
				// Each range is written as "Min-Max" even when Min equals Max, so a single port 80
				// is saved as "80-80" and reads back through Parse unchanged.
				return _portDiapasons.ConvertAll<string>(pd => pd.ToString()).JoinToString(";");
			}
			set
			{
				// The list is cleared before parsing, so if a later entry throws in Parse, the
				// filter is left holding only the entries before it.
				_portDiapasons.Clear();

				// Empty entries are dropped, so an empty string or "80-80;;" leaves no empty range
				// behind; an empty string gives an empty list, which lets every proxy through.
				foreach (string str in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					_portDiapasons.Add(PortDiapason.Parse(str));
				}
			}
		}

		/// <summary>
		/// Правило для фильтра
		/// true означает - подходит
		/// false означает - не подходит
		/// </summary>
		public bool Rule { get; set; }

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public PortFilterItem()
		{
			Rule = true;
		}

		/// <summary>
		/// Возвращает иконку фильтра
		/// </summary>
		public override ProxyChecker2.Design.Controls.FilterItemControls.FilterItemIcon GetIconControl()
		{
			if (_itemIcon == null)
			{
				_itemIcon = new FilterItemIcon(this)
				{
					ItemName = ProxyChecker2StringResources.порты,
					DisabledIcon = ProxyChecker2.Properties.Resources.FilterControl_FilterItem_Port_Disabled,
					EnabledIcon = ProxyChecker2.Properties.Resources.FilterControl_FilterItem_Port_Normal,
					HoverIcon = ProxyChecker2.Properties.Resources.FilterControl_FilterItem_Port_Hover,
					IconStateStatus = true,
					IsHoverAnimate = true
				};
			}

			return _itemIcon;
		}

		/// <summary>
		/// Возвращает контрол с настройками
		/// </summary>
		public override System.Windows.Forms.Control CetSettingsControl()
		{
			if (_itemSettings == null)
			{
				_itemSettings = new PortSettings
				{
					ParentFilterItem = this
				};

				return _itemSettings;
			}

			return _itemSettings;
		}

		/// <summary>
		/// Проверяет подходит ли прокси данному объекту
		/// </summary>
		/// <param name="proxy">Проверяемая прокси</param>
		/// <returns></returns>
		public override bool IsPass(Proxy proxy)
		{
			// With no ranges, every proxy passes whatever Rule says.
			if (_portDiapasons.Count == 0)
				return true;

			bool fit = false; //пройдено ли в диапазон или нет

			//циклом проверяем если ли вхождения в диапазон и запоминаем в переменную fit
			foreach (PortDiapason pd in _portDiapasons)
			{
				if (proxy.Port >= pd.Min && proxy.Port <= pd.Max)
				{
					fit = true;

					break; //чтобы выйти сразу из цикла, т.к. если вхождения есть, то проверка окончена
				}
			}

			// Rule true keeps proxies inside some range, Rule false keeps those outside all
			// ranges; with Rule true and ranges 80-80 and 8000-8100, port 8080 passes and port 443
			// fails.
			return ((Rule && fit) || (!Rule && !fit));
		}

		/// <summary>
		/// Представление фильтра в виде SQL подстроки
		/// </summary>
		/// <param name="itemName">Заменяющая строка</param>
		/// <returns></returns>
		public override string SQLString(string itemName)
		{
			// With no ranges this condition matches no row, while IsPass lets every proxy through.
			if (_portDiapasons.Count == 0)
				return "(1=0)";

			// NOT is added when Rule is true, the opposite of IsPass, where true keeps proxies
			// inside the ranges. For itemName "p", Rule true and one range 80-80 the result is "(
			// NOT ((p.Port >= 80 AND p.Port <= 80)))".
			return ("(" +
				(Rule ? " NOT " : "") +
				"(" +
				_portDiapasons.ConvertAll(d => "(" + itemName + ".Port >= " + d.Min + " AND " + itemName + ".Port <= " + d.Max + ")").JoinToString(" OR ") +
				"))");
		}

		/// <summary>
		/// Возвращает копию данного объекта
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			PortFilterItem item = new PortFilterItem()
			{
				Rule = this.Rule
			};

			// Clearing is redundant for a new item but keeps the copy exact; PortDiapason is a
			// struct, so AddRange copies the values and the two filters share no range.
			item.PortDiapasons.Clear();
			item.PortDiapasons.AddRange(this._portDiapasons);

			return item;
		}

		public override int CompareTo(object obj)
		{
			PortFilterItem pfi = obj as PortFilterItem;

			if (pfi == null)
				return -1;

			// Equality is judged by the displayed summary; any difference returns 1, never a
			// negative value, so this is an equality test and not an ordering.
			return (this.Summary == pfi.Summary ? 0 : 1);
		}

		/// <summary>
		/// Записывает фильтр в XML документ
		/// </summary>
		/// <param name="doc">Документ, в который записывать данные</param>
		public override XmlNode WriteNode(XmlDocument doc)
		{
			XmlElement filter = doc.CreateElement("FilterItem");

			XmlAttribute pfiType = doc.CreateAttribute("Type");
			pfiType.Value = "PortFilterItem";
			filter.Attributes.Append(pfiType);

			XmlAttribute pfiPortDiapasonsStr = doc.CreateAttribute("PortDiapasonsStr");
			pfiPortDiapasonsStr.Value = this.PortDiapasonsStr;
			filter.Attributes.Append(pfiPortDiapasonsStr);

			XmlAttribute pfiRule = doc.CreateAttribute("Rule");
			pfiRule.Value = this.Rule.ToString();
			filter.Attributes.Append(pfiRule);

			return filter;
		}

		/// <summary>
		/// Считывает фильтр из XML узла
		/// </summary>
		/// <param name="node"></param>
		public override void ReadNode(XmlNode node)
		{
			// The attributes must be present; a missing attribute throws NullReferenceException,
			// and a bad range throws from Parse before Rule is read.
			this.PortDiapasonsStr = node.Attributes["PortDiapasonsStr"].Value;

			this.Rule = bool.Parse(node.Attributes["Rule"].Value);
		}
		#endregion

		public struct PortDiapason
		{
			public int Min;
			public int Max;

			public override string ToString()
			{
				return Min + "-" + Max;
			}

			public static PortDiapason Parse(string str)
			{
				// Only the first two parts are used, so "80" with no dash throws
				// IndexOutOfRangeException and "1-2-3" reads as 1-2.
				string[] temp = str.Split('-');

				PortDiapason pd = new PortDiapason
				{
					Min = int.Parse(temp[0]),
					Max = int.Parse(temp[1])
				};

				// Both bounds must lie in 1..65535 and Min may not exceed Max; "0-80", "80-65536"
				// and "90-80" are all rejected.
				if (pd.Min <= 0 || pd.Min >= 65536 || pd.Max <= 0 || pd.Max >= 65536 || pd.Min > pd.Max)
					throw new ArgumentException("Port diapason parse error.");

				return pd;
			}
		}
	}
}
