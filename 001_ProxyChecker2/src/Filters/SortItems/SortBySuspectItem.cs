using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Controls.FilterItemControls.Post;
using ProxyChecker2.Filters;
using ProxyChecker2.Properties;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Filters.SortItems
{
	/// <summary>
	/// Sort item that puts proxies whose data marks them as suspect ahead of all others, and shows
	/// its own icon and settings control in the filter UI.
	/// </summary>
	internal class SortBySuspectItem : SortItem
	{
		public override string Name
		{
			get
			{
				return (string)GetString(57216);
			}
		}

		public override string Description
		{
			get
			{
				return (string)GetString(57242);
			}
		}

		public override string Summary
		{
			get
			{
				return (string)GetString(57432);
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
		/// Builds the icon only on the first call and caches it in itemIcon, so later calls return
		/// the same control with its three images and hover animation already set.
		/// </summary>
		public override FilterItemIcon GetIconControl()
		{
			if (itemIcon == null)
			{
				SortBySuspectItem item = this;
				FilterItemIcon vn_icon = new FilterItemIcon(this);
				SetDisabledIcon(vn_icon, GetDisabledIconImage());
				SetEnabledIcon(vn_icon, GetEnabledIconImage());
				SetHoverIcon(vn_icon, GetHoverIconImage());
				SetIconStateStatus(vn_icon, value: true);
				SetHoverAnimate(vn_icon, value: true);
				item.itemIcon = vn_icon;
			}
			return itemIcon;
		}

		/// <summary>
		/// Creates the settings control lazily, like the icon, and points its ParentFilterItem back
		/// at this item so the control can reach the sort it configures. Both branches return the
		/// cached field.
		/// </summary>
		public override Control CetSettingsControl()
		{
			if (itemSettings == null)
			{
				SortBySuspectItem item = this;
				SortByNoStrictSettings vn_st = new SortByNoStrictSettings();
				SetParentFilterItem(vn_st, this);
				item.itemSettings = vn_st;
				return (Control)(object)itemSettings;
			}
			return (Control)(object)itemSettings;
		}

		public override void Sort(List<Proxy> proxies)
		{
			// Suspect proxies sort first: if p1 is not suspect and p2 is, the result is 1, so p2
			// moves ahead. Two suspect or two non-suspect proxies compare as 0. List.Sort is
			// unstable, so order inside each group may change. Any status other than Suspect
			// counts as non-suspect.
			proxies.Sort((Proxy p1, Proxy p2) => (GetSuspectStatus(GetProxyData(p1)) != CommonTypes.FeatureStatusEnum.Suspect && GetSuspectStatus(GetProxyData(p2)) == CommonTypes.FeatureStatusEnum.Suspect) ? 1 : ((GetSuspectStatus(GetProxyData(p1)) == CommonTypes.FeatureStatusEnum.Suspect && GetSuspectStatus(GetProxyData(p2)) != CommonTypes.FeatureStatusEnum.Suspect) ? -1 : 0));
		}

		public override string SQLString(string filter)
		{
			return "";
		}

		public override object Clone()
		{
			// Returns a fresh instance rather than a copy, so the cached icon and settings control
			// are not shared. The clone builds its own on first request.
			return new SortBySuspectItem();
		}

		/// <summary>
		/// Returns 0 only for another SortBySuspectItem with an equal Summary. A differing Summary
		/// gives 1, and any other object type gives -1.
		/// </summary>
		public override int CompareTo(object obj)
		{
			if (obj is SortBySuspectItem)
			{
				if (!StringsEqual(GetSummary(this), GetSummary((SortBySuspectItem)obj)))
				{
					return 1;
				}
				return 0;
			}
			return -1;
		}

		public override XmlNode WriteNode(XmlDocument document)
		{
			// The element and attribute names and the attribute value all come from the string
			// lookup. No per-instance state is written.
			object obj = CreateElement(document, GetString(54602));
			XmlAttribute xmlAttribute = (XmlAttribute)CreateAttribute(document, GetString(52608));
			SetNodeValue(xmlAttribute, GetString(53316));
			AppendAttribute(GetAttributes(obj), xmlAttribute);
			return (XmlNode)obj;
		}

		public override void ReadNode(XmlNode node)
		{
		}

		public SortBySuspectItem()
		{
			InitializeRuntime();
		}

		/// <summary>
		/// Looks up text by numeric id. Callers cast the returned object to string.
		/// </summary>
		internal static object GetString(int id) {
			return SFA47n7mOHMttugQAl.fR4veBQFl18lEsP55N.bZKuTlfiuj(id);
		}

		internal static object GetDisabledIconImage() {
			return Resources.h2IEik3TKZ();
		}

		internal static void SetDisabledIcon(object a, object b) {
			((FilterItemIcon)a).DisabledIcon = (Image)b;
		}

		internal static object GetEnabledIconImage() {
			return Resources.bTEEbtCXai();
		}

		internal static void SetEnabledIcon(object a, object b) {
			((FilterItemIcon)a).EnabledIcon = (Image)b;
		}

		internal static object GetHoverIconImage() {
			return Resources.JuHE3S1OCA();
		}

		internal static void SetHoverIcon(object a, object b) {
			((FilterItemIcon)a).HoverIcon = (Image)b;
		}

		internal static void SetIconStateStatus(object a, bool value) {
			((FilterItemIcon)a).IconStateStatus = value;
		}

		internal static void SetHoverAnimate(object a, bool value) {
			((FilterItemIcon)a).IsHoverAnimate = value;
		}

		internal static void SetParentFilterItem(object a, object b) {
			((SortByNoStrictSettings)a).ParentFilterItem = (FilterItem)b;
		}

		internal static object GetSummary(object a) {
			return ((FilterItem)a).Summary;
		}

		internal static bool StringsEqual(object a, object b) {
			// Both values are cast to string, so == compares contents ordinally, and two nulls
			// count as equal.
			return (string)a == (string)b;
		}

		internal static object CreateElement(object a, object b) {
			return ((XmlDocument)a).CreateElement((string)b);
		}

		internal static object CreateAttribute(object a, object b) {
			return ((XmlDocument)a).CreateAttribute((string)b);
		}

		internal static void SetNodeValue(object a, object b) {
			((XmlNode)a).Value = (string)b;
		}

		internal static object GetAttributes(object a) {
			return ((XmlNode)a).Attributes;
		}

		internal static object AppendAttribute(object a, object b) {
			return ((XmlAttributeCollection)a).Append((XmlAttribute)b);
		}

		internal static void InitializeRuntime() {
			baYcK620lCOxo6StSj.GMVItqZes1ROVbAcrA.RkDf2lwzfIV0B();
		}

		/// <summary>
		/// Proxy.Data is returned as object and cast back to CommonTypes.ProxyData in
		/// GetSuspectStatus. Another type there throws InvalidCastException, and a null Data throws
		/// NullReferenceException during sorting.
		/// </summary>
		internal static object GetProxyData(object a) {
			return ((Proxy)a).Data;
		}

		internal static CommonTypes.FeatureStatusEnum GetSuspectStatus(object a) {
			return ((CommonTypes.ProxyData)a).IsSuspect;
		}
	}
}
