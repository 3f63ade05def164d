using System;
using System.Collections.Generic;
using System.Xml;

using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Proxies;
using ProxyChecker2.Properties;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;

namespace ProxyChecker2.Filters.Post
{
	/// <summary>
	/// Фильтр по странам
	/// </summary>
	public class CountryFilterItem : FilterItem
	{
		private readonly List<string> _countries = new List<string>();

		private bool _ruleForCountries = true;

		#region Implementation of FilterItem
		public override string Name
		{
			get
			{
				return ProxyChecker2StringResources.страныa6773341_dfe8_4417_945f_1f159c7c4ec1;
			}
		}

		public override string Description
		{
			get
			{
				return ProxyChecker2StringResources.задает_ограничения_на_местораспол;
			}
		}

		public override string Summary
		{
			get
			{
				// Countries are shown in the same ", " joined form used to store them.
				return (_ruleForCountries ? ProxyChecker2StringResources.разрешитьd1fe0fd7_4762_4d4e_9654_62fde23da154 : ProxyChecker2StringResources.запретить737b8700_0151_4fc7_bb27_0bcd79f89583) + " " + this.CountriesStr;
			}
		}

		public override int Order
		{
			get
			{
				return 150;
			}
		}

		/// <summary>
		/// Список стран для фильтра
		/// </summary>
		public List<string> Countries
		{
			get
			{
				return _countries;
			}
			set
			{
				_countries.Clear();
				// The copy happens in place, so assigning this same list would clear it before
				// copying.
				_countries.AddRange(value);
			}
		}

		/// <summary>
		/// Список стран для фильтра в строковом формате
		/// </summary>
		public string CountriesStr
		{
			get
			{
				return string.Join(", ", this._countries.ToArray());
			}
			set
			{
				this.Countries.Clear();
				// Splitting on ", " means a country entry that itself contains ", " would come
				// back as several entries after a save and load.
				foreach (string temp in value.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries))
				{
					this.Countries.Add(temp);
				}
			}
		}

		/// <summary>
		/// В том случае, если выбран именно CountryFilter - должен ли анализироваться прокси на страны?
		/// <value>true - разрешить, false - запретит</value>
		/// </summary>
		public bool RuleForCountries
		{
			get
			{
				return _ruleForCountries;
			}
			set
			{
				_ruleForCountries = value;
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
					DisabledIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_Country_Disabled,
					EnabledIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_Country_Normal,
					HoverIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_Country_Hover,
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
				_itemSettings = new CountrySettings
				{
					ParentFilterItem = this
				};

				return _itemSettings;
			}

			return _itemSettings;
		}

		/// <summary>
		/// Возвращает копию данного объекта
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			// Countries is assigned through the setter, which copies the items, so the copy does
			// not share its list.
			CountryFilterItem item = new CountryFilterItem
			{
				Countries = this.Countries,
				RuleForCountries = this.RuleForCountries
			};

			return item;
		}

		/// <summary>
		/// Проверяет подходит ли прокси данному объекту
		/// </summary>
		/// <param name="proxy">Проверяемая прокси</param>
		/// <returns></returns>
		public override bool IsPass(Proxy proxy)
		{
			// With an empty list, the result is RuleForCountries alone: all proxies pass or none
			// do.
			if (_countries.Count == 0)
				return _ruleForCountries;

			foreach (string country in Countries)
			{
				// Only the first two characters of each entry are compared with CountryCode, so
				// "US United States" matches code "US"; an entry shorter than two characters
				// throws.
				if (proxy.CountryCode == country.Substring(0, 2))
					return _ruleForCountries;
			}

			// When no country matches, the rule is inverted: an allow list rejects the proxy and a
			// deny list accepts it.
			return !_ruleForCountries;
		}

		/// <summary>
		/// Представление фильтра в виде SQL подстроки
		/// </summary>
		/// <param name="itemName">Заменяющая строка</param>
		/// <returns></returns>
		public override string SQLString(string itemName)
		{
			return "";
		}

		public override int CompareTo(object obj)
		{
			CountryFilterItem cfi = obj as CountryFilterItem;

			if (cfi == null)
				return -1;

			// Entry order matters, because the joined strings are compared.
			if (this._ruleForCountries != cfi._ruleForCountries || this.CountriesStr != cfi.CountriesStr)
				return -1;

			return 0;
		}

		/// <summary>
		/// Записывает фильтр в XML документ
		/// </summary>
		/// <param name="doc">Документ, в который записывать данные</param>
		public override XmlNode WriteNode(XmlDocument doc)
		{
			XmlElement filter = doc.CreateElement("FilterItem");

			XmlAttribute cfiType = doc.CreateAttribute("Type");
			cfiType.Value = "CountryFilterItem";
			filter.Attributes.Append(cfiType);

			XmlAttribute cfiCountriesStr = doc.CreateAttribute("CountriesStr");
			cfiCountriesStr.Value = this.CountriesStr;
			filter.Attributes.Append(cfiCountriesStr);

			XmlAttribute cfiRuleForCountries = doc.CreateAttribute("RuleForCountries");
			cfiRuleForCountries.Value = this.RuleForCountries.ToString();
			filter.Attributes.Append(cfiRuleForCountries);

			return filter;
		}

		/// <summary>
		/// Считывает фильтр из XML узла
		/// </summary>
		/// <param name="node"></param>
		public override void ReadNode(XmlNode node)
		{
			this.CountriesStr = node.Attributes["CountriesStr"].Value;

			this.RuleForCountries = bool.Parse(node.Attributes["RuleForCountries"].Value);
		}
		#endregion
	}
}
