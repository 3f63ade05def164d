using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Proxies;
using ProxyChecker2.Properties;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;

namespace ProxyChecker2.Filters.Post
{
	/// <summary>
	/// Фильтр по проверке URL (указанные или все)
	/// </summary>
	public class AnyUrlFilterItem : FilterItem
	{
		private readonly List<string> _rules = new List<string>();

		private bool _ruleForAdditionals = true;

		#region Implementation of FilterItem
		public override string Name
		{
			get
			{
				return ProxyChecker2StringResources.проверка_url;
			}
		}

		public override string Description
		{
			get
			{
				return ProxyChecker2StringResources.задает_ограничения_проверками_на_;
			}
		}

		public override string Summary
		{
			get
			{
				// The summary shows the rules in the same ", " joined form used to store them.
				return (_ruleForAdditionals ? ProxyChecker2StringResources.разрешитьd1fe0fd7_4762_4d4e_9654_62fde23da154 : ProxyChecker2StringResources.запретить737b8700_0151_4fc7_bb27_0bcd79f89583) + " " + this.RulesStr;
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
		/// Список правил для фильтра
		/// </summary>
		public List<string> Rules
		{
			get
			{
				return _rules;
			}
			set
			{
				_rules.Clear();
				// The copy happens in place, so assigning this same list would clear it before
				// copying and leave it empty.
				_rules.AddRange(value);
			}
		}

		/// <summary>
		/// Список правил для фильтра в строковом формате
		/// </summary>
		public string RulesStr
		{
			get
			{
				return string.Join(", ", this._rules.ToArray());
			}
			set
			{
				this.Rules.Clear();
				// Splitting on ", " means a rule that itself contains ", " comes back as several
				// rules after a save and load.
				foreach (string temp in value.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries))
				{
					this.Rules.Add(temp);
				}
			}
		}

		/// <summary>
		/// В том случае, если выбран именно URLFilter - должен ли анализироваться прокси на правила?
		/// <value>true - разрешить, false - запретит</value>
		/// </summary>
		public bool RuleForAdditionals
		{
			get
			{
				return _ruleForAdditionals;
			}
			set
			{
				_ruleForAdditionals = value;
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
					DisabledIcon = Resources.AnySite_bw,
					EnabledIcon = Resources.AnySite_norm,
					HoverIcon = Resources.AnySite_hot,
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
				_itemSettings = new AnyUrlSettings
				{
					ParentFilterItem = this
				};

				return _itemSettings;
			}
			else
			{
				// Unlike the other filters, an existing settings control is reloaded from this
				// item each time it is requested, so it shows the current rules.
				((IFilterItemSettings)_itemSettings).LoadSettingsFromItem();
				return _itemSettings;
			}
		}

		/// <summary>
		/// Возвращает копию данного объекта
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			// Rules is assigned through the setter, which copies the items, so the copy has its
			// own list.
			AnyUrlFilterItem item = new AnyUrlFilterItem
			{
				Rules = this.Rules,
				RuleForAdditionals = this.RuleForAdditionals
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
			// With no rules, the result depends only on RuleForAdditionals.
			if (_rules.Count == 0)
				return _ruleForAdditionals;

			// Each rule must hold at least two parts split by "|", and the second part is the key
			// checked; a rule without "|" throws IndexOutOfRangeException.
			foreach (string rule in Rules.Select(o => o.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries)[1]))
			{
				// A proxy matches only when every rule key is present in CheckedRules with the
				// ":0" suffix; if one is missing, the opposite of RuleForAdditionals is returned.
				if (!proxy.Data.CheckedRules.Contains(rule + ":0"))
					return !_ruleForAdditionals;
			}

			return _ruleForAdditionals;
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
			AnyUrlFilterItem futf = obj as AnyUrlFilterItem;

			if (futf == null)
				return -1;

			// Any difference returns -1, the same value given for a different type, so only 0 can
			// be relied on.
			if (this._ruleForAdditionals != futf._ruleForAdditionals || this.RulesStr != futf.RulesStr)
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

			XmlAttribute futfType = doc.CreateAttribute("Type");
			// The saved type name "RuleForAnyUrl" differs from the class name, and a loader has to
			// match this exact string.
			futfType.Value = "RuleForAnyUrl";
			filter.Attributes.Append(futfType);

			XmlAttribute futfRulesStr = doc.CreateAttribute("RulesStr");
			futfRulesStr.Value = this.RulesStr;
			filter.Attributes.Append(futfRulesStr);

			XmlAttribute futfRuleForAdditionals = doc.CreateAttribute("RuleForAdditionals");
			futfRuleForAdditionals.Value = this.RuleForAdditionals.ToString();
			filter.Attributes.Append(futfRuleForAdditionals);

			return filter;
		}

		/// <summary>
		/// Считывает фильтр из XML узла
		/// </summary>
		/// <param name="node"></param>
		public override void ReadNode(XmlNode node)
		{
			this.RulesStr = node.Attributes["RulesStr"].Value;

			this.RuleForAdditionals = bool.Parse(node.Attributes["RuleForAdditionals"].Value);
		}
		#endregion
	}
}
