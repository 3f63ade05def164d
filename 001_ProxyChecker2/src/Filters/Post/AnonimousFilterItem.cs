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
	/// Фильтр на проверку анонимности прокси
	/// </summary>
	public class AnonimousFilterItem : FilterItem
	{
		#region Implementation of FilterItem
		public override string Name
		{
			get
			{
				return ProxyChecker2StringResources.анонимность;
			}
		}

		public override string Description
		{
			get
			{
				return ProxyChecker2StringResources.анонимность_приватность_private__;
			}
		}

		/// <summary>
		/// The summary shows only whether anonymity is required.
		/// </summary>
		public override string Summary
		{
			get
			{
				if (!IsSupport)
					return ProxyChecker2StringResources.нет;

				return ProxyChecker2StringResources.да;
			}
		}

		public override int Order
		{
			get
			{
				return 100;
			}
		}

		/// <summary>
		/// Нужна ли анонимность или нет
		/// </summary>
		public bool IsSupport { get; set; }

		/// <summary>
		/// Возвращает иконку стрваниц
		/// </summary>
		public override FilterItemIcon GetIconControl()
		{
			if (_itemIcon == null)
			{
				_itemIcon = new FilterItemIcon(this)
				{
					DisabledIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_Anonymous_Disabled,
					EnabledIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_Anonymous_Normal,
					HoverIcon = ProxyChecker2.Properties.Resources.RuleControl_FilterItem_Anonymous_Hover,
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
				_itemSettings = new AnonimousSettings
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
			// When IsSupport is true, only proxies whose Anonymous status is Success pass; when
			// false, only the others pass, including Unknown and Fail.
			return (proxy.Data.Anonymous == CommonTypes.FeatureStatusEnum.Yes) == IsSupport;
		}

		/// <summary>
		/// Представление фильтра в виде SQL подстроки
		/// </summary>
		/// <param name="itemName">Заменяющая строка</param>
		/// <returns></returns>
		public override string SQLString(string itemName)
		{
			// An empty string means this filter adds no database condition, so it is applied only
			// through IsPass.
			return "";
		}

		/// <summary>
		/// Возвращает копию данного объекта
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			AnonimousFilterItem item = new AnonimousFilterItem()
			{
				IsSupport = this.IsSupport
			};

			return item;
		}
		public override int CompareTo(object obj)
		{
			AnonimousFilterItem afi = obj as AnonimousFilterItem;

			if (afi == null)
				return -1;

			// With a yes/no summary, two items are equal exactly when IsSupport matches; any other
			// difference returns 1.
			return (this.Summary == afi.Summary ? 0 : 1);
		}

		/// <summary>
		/// Записывает фильтр в XML документ
		/// </summary>
		/// <param name="doc">Документ, в который записывать данные</param>
		public override XmlNode WriteNode(XmlDocument doc)
		{
			XmlElement filter = doc.CreateElement("FilterItem");

			XmlAttribute anfiType = doc.CreateAttribute("Type");
			anfiType.Value = "AnonimousFilterItem";
			filter.Attributes.Append(anfiType);

			XmlAttribute anfiIsSupport = doc.CreateAttribute("IsSupport");
			anfiIsSupport.Value = this.IsSupport.ToString();
			filter.Attributes.Append(anfiIsSupport);

			return filter;
		}

		/// <summary>
		/// Считывает фильтр из XML узла
		/// </summary>
		/// <param name="node"></param>
		public override void ReadNode(XmlNode node)
		{
			// A missing attribute throws NullReferenceException and a value other than "True" or
			// "False" throws FormatException.
			this.IsSupport = bool.Parse(node.Attributes["IsSupport"].Value);
		}
		#endregion
	}
}
