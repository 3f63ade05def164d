/*
 * Swaps in a custom Aero model whose back button gets no bounds and whose previous button sits
 * just left of the next button, level with it near the bottom; other styles keep the base model.
 */
using DevExpress.XtraWizard;
using System.Drawing;
using System.Reflection;

namespace ProxyChecker2.Design.Wizards
{
	public class MyWizardViewInfo : WizardViewInfo
	{
		public MyWizardViewInfo(WizardControl control) : base(control)
		{ }

		protected override WizardModelBase CreateWizardModelCore(WizardStyle style)
		{
			if (style == WizardStyle.WizardAero)
				return new MyWizardAeroModel(this);

			return base.CreateWizardModelCore(style);
		}
	}

	public class MyWizardAeroModel : WizardViewInfo.WizardAeroModel
	{
		public MyWizardAeroModel(WizardViewInfo viewInfo) : base(viewInfo)
		{ }

		public override Rectangle GetBackButtonBounds()
		{
			return Rectangle.Empty;
		}

		public override void UpdateButtonsLocation()
		{
			base.UpdateButtonsLocation();
			// Reads the base view info's private button fields by reflection, so this depends on
			// those field names. It runs after the base layout so its position wins.
			ButtonInfo prevButtonInfo = (ButtonInfo)typeof(WizardViewInfo).
				GetField("prevButtonInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ViewInfo);
			ButtonInfo nextButtonInfo = (ButtonInfo)typeof(WizardViewInfo).
				GetField("nextButtonInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ViewInfo);
			// With next at X=400 and a 75-wide previous button, X is 400-75-4=321, leaving a
			// 4-pixel gap.
			prevButtonInfo.Location = new Point(nextButtonInfo.Location.X - prevButtonInfo.Size.Width - 4, GetCommandButtonTopLocation(prevButtonInfo));
		}

		private int GetCommandButtonTopLocation(ButtonInfo button)
		{
			// Centres the button 22 pixels above the client bottom: bottom 500 and height 23 give
			// 500-22-11=467, with integer halving.
			return ViewInfo.GetClientRect().Bottom - 22 - button.Size.Height / 2;
		}
	}
}
