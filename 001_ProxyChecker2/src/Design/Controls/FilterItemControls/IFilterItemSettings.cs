/*
 * Contract for a control that loads, saves and error-clears a FilterItem's settings.
 */
using ProxyChecker2.Filters;

namespace ProxyChecker2.Design.Controls.FilterItemControls
{
	public interface IFilterItemSettings
	{
		FilterItem ParentFilterItem { get; set; }

		void LoadSettingsFromItem();

		bool SaveSettingsToItem();

		void ClearErrors();
	}
}
