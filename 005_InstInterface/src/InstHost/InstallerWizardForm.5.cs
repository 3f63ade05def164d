using System.Windows.Forms;
using DevExpress.XtraEditors;
using InstInterface;
using Microsoft.Win32;
using SupportLib;

namespace InstHost
{
  /// <summary>
  /// Main wizard form.
  /// </summary>
  public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
  {

  }
}
