/*
 * Adds to the partial wizard form a nested enumeration for a three-stage testing progress: not
 * started, started and finished.
 */
using System.Windows.Forms;
using InstInterface;
using System.Security.Principal;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using System.Management;
using SmartClientSetup;
using SupportLib.ProductRequirementsChecker;
using SupportLib.ProductDescribers;
using SmartClientSetup.Properties;
using InstInterface.ProductDescribers;
using SupportLib.Services;



namespace InstHost
{
	public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
	{
		public enum TestingStateEnum
		{
			/// <summary>
			/// Declared first, so it has value zero and is the default for an unset field of this
			/// type.
			/// </summary>
			NotStarted,
			Started,
			Finished,
		}
	}
}
