/*
 * Contract for a control that edits an OutputTask and applies changes.
 */
using ProxyChecker2.OutputTasks;

namespace ProxyChecker2.Design.Controls.OutputTaskControls
{
	public interface IOutputTaskSettingsControl
	{
		bool IsNew { get; set; }

		OutputTask Task { get; set; }

		bool ApplyChanges();
	}
}
