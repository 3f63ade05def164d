/*
 * Wizard control that installs MyWizardViewInfo to change its Aero button layout.
 */
using DevExpress.XtraWizard;

namespace ProxyChecker2.Design.Wizards
{
	public class MyWizardControl : WizardControl
	{
		protected override WizardViewInfo CreateViewInfo()
		{
			return new MyWizardViewInfo(this);
		}
	}
}
