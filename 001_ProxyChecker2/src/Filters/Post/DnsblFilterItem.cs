using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Proxies;
using ProxyChecker2.Properties;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;

namespace ProxyChecker2.Filters.Post
{
	/// <summary>
	/// Фильтр на проверку что прокси сервер не из черного листа
	/// </summary>
	public class DnsblFilterItem : FilterItem
	{
		private bool _ruleForDnsbl = true;
		private bool _uncheckedIsBlock = true;

		#region Implementation of FilterItem
		public override string Name
		{
			get
			{
				return "White List";
			}
		}

		public override string Description
		{
			get
			{
				return ProxyChecker2StringResources.проверять_на_наличие_в_black_list;
			}
		}

		public override string Summary
		{
			get
			{
				if (!_ruleForDnsbl)
					return ProxyChecker2StringResources.нет;

				return ProxyChecker2StringResources.да;
			}
		}

		public override int Order
		{
			get
			{
				return 210;
			}
		}

		/// <summary>
		/// Должен ли фильтр разрешать трафик с прокси из Black List
		/// true - разрешает, false - запрещает
		/// </summary>
		public bool RuleForDnsbl
		{
			get
			{
				return _ruleForDnsbl;
			}
			set
			{
				_ruleForDnsbl = value;
			}
		}

		/// <summary>
		/// Прокси считается проверенным (по умолчанию является правдой)
		/// </summary>
		public bool UncheckedIsBlock
		{
			get
			{
				return _uncheckedIsBlock;
			}
			set
			{
				_uncheckedIsBlock = value;
			}
		}

		/// <summary>
		/// Проверяет подходит ли прокси данному объекту
		/// </summary>
		/// <param name="proxy">Проверяемая прокси</param>
		/// <returns></returns>
		public override bool IsPass(Proxy proxy)
		{
			// A proxy with no settings data never passes, whatever the rules say.
			if (proxy?.Data?.Settings == null)
				return false;

			// When the spam check was not enabled or the white-list status is Unknown, the result
			// is the same for every proxy, true only if UncheckedIsBlock equals RuleForDnsbl.
			if (proxy.Data.Settings.CheckSpam != CheckState.Checked || proxy.Data.WhiteList == CommonTypes.FeatureStatusEnum.None)
				return (_uncheckedIsBlock == _ruleForDnsbl);
			else
				return !((proxy.Data.WhiteList == CommonTypes.FeatureStatusEnum.No) == _ruleForDnsbl);
		}

		public override string SQLString(string itemName)
		{
			return "";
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
					DisabledIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_WhiteList_Disabled,
					EnabledIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_WhiteList_Normal,
					HoverIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_WhiteList_Hover,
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
				_itemSettings = new DnsblSettings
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
			DnsblFilterItem item = new DnsblFilterItem()
			{
				RuleForDnsbl = this.RuleForDnsbl,
				UncheckedIsBlock = this.UncheckedIsBlock
			};

			return item;
		}

		public override int CompareTo(object obj)
		{
			DnsblFilterItem dnfi = obj as DnsblFilterItem;

			if (dnfi == null)
				return -1;

			// Both flags must match; any difference returns -1.
			if (dnfi._ruleForDnsbl != this._ruleForDnsbl || dnfi._uncheckedIsBlock != this._uncheckedIsBlock)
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

			XmlAttribute ftdiType = doc.CreateAttribute("Type");
			ftdiType.Value = "DnsblFilterItem";
			filter.Attributes.Append(ftdiType);

			XmlAttribute ftdiRuleForDnsbl = doc.CreateAttribute("RuleForDnsbl");
			ftdiRuleForDnsbl.Value = this.RuleForDnsbl.ToString();
			filter.Attributes.Append(ftdiRuleForDnsbl);

			XmlAttribute ftdiUncheckedIsBlock = doc.CreateAttribute("UncheckedIsBlock");
			ftdiUncheckedIsBlock.Value = this.UncheckedIsBlock.ToString();
			filter.Attributes.Append(ftdiUncheckedIsBlock);

			return filter;
		}

		/// <summary>
		/// Считывает фильтр из XML узла
		/// </summary>
		/// <param name="node"></param>
		public override void ReadNode(XmlNode node)
		{
			this.RuleForDnsbl = bool.Parse(node.Attributes["RuleForDnsbl"].Value);

			this.UncheckedIsBlock = bool.Parse(node.Attributes["UncheckedIsBlock"].Value);
		}
		#endregion
	}
}
