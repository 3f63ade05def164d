using System;
using System.Windows.Forms;
using System.Xml;

using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Proxies;
using ProxyChecker2.Properties;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;

namespace ProxyChecker2.Filters.Post
{
	/// <summary>
	/// Фильтр по задержке
	/// </summary>
	public class LatencyFilterItem : FilterItem
	{
		#region Implementation of FilterItem
		public LatencyFilterItem()
		{
			// MaxLatency is in seconds, while Proxy latency is compared in milliseconds.
			MaxLatency = 10; //по умолчанию 10 сек
		}

		public override string Name
		{
			get
			{
				return ProxyChecker2StringResources.макс_задержка;
			}
		}

		public override string Description
		{
			get
			{
				return ProxyChecker2StringResources.фильтр_по_максимальной_задержке_п;
			}
		}

		public override string Summary
		{
			get
			{
				// The summary shows the limit in seconds; CompareTo uses it, so equal summaries
				// mean equal limits.
				return string.Format(ProxyChecker2StringResources._0_сек_, MaxLatency);
			}
		}

		public override int Order
		{
			get
			{
				return 200;
			}
		}

		/// <summary>
		/// Задержка в секундах
		/// </summary>
		public int MaxLatency { get; set; }

		/// <summary>
		/// Возвращает иконку стрваниц
		/// </summary>
		public override FilterItemIcon GetIconControl()
		{
			if (_itemIcon == null)
			{
				_itemIcon = new FilterItemIcon(this)
				{
					DisabledIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_LatencyFilter_Disabled,
					EnabledIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_LatencyFilter_Normal,
					HoverIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_LatencyFilter_Hover,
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
				_itemSettings = new LatencySettings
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
			// Seconds are converted to milliseconds: a limit of 10 passes a Latency of up to
			// 10000, inclusive. A large MaxLatency overflows int in this product.
			return (proxy.Data.Latency <= MaxLatency * 1000);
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

		/// <summary>
		/// Возвращает копию данного объекта
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			LatencyFilterItem item = new LatencyFilterItem
			{
				MaxLatency = this.MaxLatency
			};

			return item;
		}

		public override int CompareTo(object obj)
		{
			LatencyFilterItem lfi = obj as LatencyFilterItem;

			if (lfi == null)
				return -1;

			return (this.Summary == lfi.Summary ? 0 : 1);
		}

		/// <summary>
		/// Записывает фильтр в XML документ
		/// </summary>
		/// <param name="doc">Документ, в который записывать данные</param>
		public override XmlNode WriteNode(XmlDocument doc)
		{
			XmlElement filter = doc.CreateElement("FilterItem");

			XmlAttribute lfiType = doc.CreateAttribute("Type");
			lfiType.Value = "LatencyFilterItem";
			filter.Attributes.Append(lfiType);

			XmlAttribute lfiMaxLatency = doc.CreateAttribute("MaxLatency");
			lfiMaxLatency.Value = MaxLatency.ToString();
			filter.Attributes.Append(lfiMaxLatency);

			return filter;
		}

		/// <summary>
		/// Считывает фильтр из XML узла
		/// </summary>
		/// <param name="node"></param>
		public override void ReadNode(XmlNode node)
		{
			// A missing attribute throws NullReferenceException; a non-integer value throws
			// FormatException.
			MaxLatency = int.Parse(node.Attributes["MaxLatency"].Value);
		}
		#endregion
	}
}
