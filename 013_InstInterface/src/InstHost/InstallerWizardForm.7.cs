/*
 * Wraps single member accesses on WinForms, DevExpress wizard, registry, process and thread
 * objects in static methods whose arguments arrive typed as object and are cast back to a concrete
 * type inside. Each method does one cast and one call, get or set, and returns any result as
 * object or as a plain value. No state is shared between them, and the only order they imply is
 * the one the wrapped APIs already need, such as pairing layout suspension and initialization with
 * their matching resume and end calls. A wrong argument type surfaces as an InvalidCastException
 * at the cast rather than at the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Management;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using InstInterface;
using InstInterface.Requirements;
using Microsoft.Win32;
using SupportLib;
using WizardPage = DevExpress.XtraWizard.WizardPage;

namespace InstHost
{
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        #region Helpers

        /// <summary>
        /// Setting Cancel to true on the page-changing arguments keeps the wizard on its current
        /// page, while false lets the move go ahead; passing anything other than
        /// WizardPageChangingEventArgs throws InvalidCastException. NoInlining keeps this, like
        /// every wrapper here, a separate call that the JIT will not fold into its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPageChangingCancel(object a, bool b) {
            ((WizardPageChangingEventArgs)a).Cancel = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProductLicense(object a) {
            return ((MainSupportControl)a).ProductLicense;
        }
        
        /// <summary>
        /// The second argument is cast to string before lookup, so a non-string key throws
        /// InvalidCastException, while a null key is passed through as null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCustomParam(object a, object b) {
            return ((IProductInstallInstruction)a).GetCustomParam((string)b);
        }
        
        /// <summary>
        /// Both count helpers need the exact generic list type, because casting to
        /// List&lt;ProductRequirement&gt; or List&lt;IProductInstallInstruction&gt; fails for any
        /// other collection even if it holds the same items; a null list throws
        /// NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetRequirementCount(object a) {
            return ((List<ProductRequirement>)a).Count;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetInstructionCount(object a) {
            return ((List<IProductInstallInstruction>)a).Count;
        }
        
        /// <summary>
        /// The setter and getter use the same bool shape as SetDeleteFromProgramFiles, so a value
        /// read from the details control can be handed straight to an instruction without
        /// conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUninstallProgramFiles(object a, bool value) {
            ((UninstalDetailsControl)a).ProgramFiles = value;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetUninstallProgramFiles(object a) {
            return ((UninstalDetailsControl)a).ProgramFiles;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDeleteFromProgramFiles(object a, bool b) {
            ((IProductInstallInstruction)a).UninstallIsDeleteFromProgramFiles = b;
        }
        
        /// <summary>
        /// Reads the app-data choice from the details control; SetDeleteFromAppData takes the same
        /// bool, so the two can be chained just like the program-files pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetUninstallAppData(object a) {
            return ((UninstalDetailsControl)a).AppData;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDeleteFromAppData(object a, bool b) {
            ((IProductInstallInstruction)a).UninstallIsDeleteFromAppData = b;
        }
        
        /// <summary>
        /// The instruction argument is cast to IProductInstallInstruction before Init runs, so an
        /// object of another type fails here, before the support control sees it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitSupportControl(object a, object b, bool c) {
            ((MainSupportControl)a).Init((IProductInstallInstruction)b, c);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSupportHeaderText(object a, object b) {
            ((MainSupportControl)a).HeaderText = (string)b;
        }
        
        /// <summary>
        /// Assigning LicenseReceived replaces any value set earlier rather than adding to it, since
        /// this is a property set and not an event subscription.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseReceived(object a, object b) {
            ((MainSupportControl)a).LicenseReceived = (DotNet4Replacement.Action)b;
        }
        
        /// <summary>
        /// Thread.Start may be called only once per Thread; a second call on the same object throws
        /// ThreadStateException. StartWorkerThread below does exactly the same thing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StartThread(object a) {
            ((Thread)a).Start();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFilesProgress(object a, int value) {
            ((FilesOperationsControl)a).Progress = value;
        }
        
        /// <summary>
        /// The first argument is the format string and must not be null, otherwise string.Format
        /// throws ArgumentNullException; with a format of "{0} of {1}" and arguments 3 and 10 the
        /// result is "3 of 10", boxed back as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatString(object a, object b, object c) {
            return string.Format((string)a, b, c);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFilesHeaderText(object a, object b) {
            ((FilesOperationsControl)a).HeaderText = (string)b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFilesOperationText(object a, object b) {
            ((FilesOperationsControl)a).OperationText = (string)b;
        }
        
        /// <summary>
        /// InvokeRequired is true when the caller runs on a thread other than the one that created
        /// the control's handle, which means UI updates must be marshalled through Invoke or
        /// BeginInvoke in that case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsInvokeRequired(object a) {
            return ((Control)a).InvokeRequired;
        }
        
        /// <summary>
        /// The argument must be an object array; null elements are treated as empty strings by
        /// string.Concat, so { "a", null, 5 } gives "a5", while a null array throws
        /// ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatObjects(object a) {
            return string.Concat((object[])a);
        }
        
        /// <summary>
        /// The page is cast to BaseWizardPage, so both welcome and interior pages are accepted as
        /// long as they derive from that type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSelectedPage(object a, object b) {
            ((WizardControl)a).SelectedPage = (BaseWizardPage)b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowShortcuts(object a) {
            ((ShortcutsControl)a).ShowShortcuts();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRunAfterProcess(object a) {
            return ((IProductInstallInstruction)a).GetRunAfterProcess();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRunAfterProduct(object a, object b) {
            ((RunAfterControl)a).InstalledProduct = (IProductInstallInstruction)b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowRunAfterList(object a) {
            ((RunAfterControl)a).ShowList();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseForm(object a) {
            ((Form)a).Close();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCancel(object a, bool b) {
            ((CancelEventArgs)a).Cancel = b;
        }
        
        /// <summary>
        /// Dispose is called through IDisposable, so any disposable can be passed here; DisposeForm
        /// instead reaches the protected Dispose(bool) overload, which is only callable from within
        /// this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object a) {
            ((IDisposable)a).Dispose();
        }
        
        /// <summary>
        /// Passing true means managed resources are released too, as in an explicit Dispose, while
        /// false releases only unmanaged ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeForm(object a, bool b) {
            ((InstallerWizardForm)a).Dispose(b);
        }
        
        /// <summary>
        /// Process.Start with a string hands the path or document to the shell; the result can be
        /// null when no new process is started, so callers must allow for a null return.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object StartProcess(object a) {
            return Process.Start((string)a);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShowQuestion(object a, bool value) {
            ((TestInstalledSoftwareControl)a).IsShowQuestion = value;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StartWorkerThread(object a) {
            ((Thread)a).Start();
        }
        
        /// <summary>
        /// DateTime.Now is local time, so differences between two readings can shift when the clock
        /// or daylight saving changes between the calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetNow() {
            return DateTime.Now;
        }
        
        /// <summary>
        /// Thread.Abort raises ThreadAbortException inside the target thread, so that thread's
        /// finally blocks run but its work stops at an arbitrary point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AbortThread(object a) {
            ((Thread)a).Abort();
        }
        
        /// <summary>
        /// Returns a Process array as object; each element holds a handle to a running process, and
        /// the array reflects only the moment of the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcesses() {
            return Process.GetProcesses();
        }
        
        /// <summary>
        /// Kill throws if the process has already exited or if access to it is denied, so items
        /// taken from GetProcesses may fail here when they finish in between.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void KillProcess(object a) {
            ((Process)a).Kill();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetInstallPath(object a) {
            return ((IProductInstallInstructionProcessor)a).InstallPath;
        }
        
        /// <summary>
        /// Null pieces become empty strings in string.Concat, so "C:\\App", null, "\\", "x.exe"
        /// yields "C:\\App\\x.exe"; a non-string argument throws InvalidCastException at the cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object a, object b, object c, object d) {
            return string.Concat((string)a, (string)b, (string)c, (string)d);
        }
        
        /// <summary>
        /// Application.StartupPath is the folder of the running executable, without a trailing
        /// separator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStartupPath() {
            return Application.StartupPath;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTestOperationText(object a, object b) {
            ((TestInstalledSoftwareControl)a).OperationText = (string)b;
        }
        
        /// <summary>
        /// WindowStyle and CreateNoWindow only affect the process once it is started with this
        /// ProcessStartInfo, so both must be set before the start call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWindowStyle(object a, ProcessWindowStyle b) {
            ((ProcessStartInfo)a).WindowStyle = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCreateNoWindow(object a, bool b) {
            ((ProcessStartInfo)a).CreateNoWindow = b;
        }
        
        /// <summary>
        /// GetOSVersion and GetVersion are meant to be chained: the first returns the
        /// OperatingSystem object and the second extracts its Version.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetOSVersion() {
            return Environment.OSVersion;
        }
        
        /// <summary>
        /// A null search string throws ArgumentNullException and an empty one throws
        /// ArgumentException, while a null replacement simply removes every match; for example
        /// "a-b-c" with "-" and "" gives "abc".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceString(object a, object b, object c) {
            return ((string)a).Replace((string)b, (string)c);
        }
        
        /// <summary>
        /// SetValue picks the registry value kind from the runtime type of the value, and it throws
        /// UnauthorizedAccessException when the key was opened without write access.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRegistryValue(object a, object b, object c) {
            ((RegistryKey)a).SetValue((string)b, c);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetVersion(object a) {
            return ((OperatingSystem)a).Version;
        }
        
        /// <summary>
        /// The bool selects write access; OpenSubKey returns null when the subkey does not exist,
        /// so results must be checked before being passed to SetRegistryValue or GetValueNames.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object OpenSubKey(object a, object b, bool c) {
            return ((RegistryKey)a).OpenSubKey((string)b, c);
        }
        
        /// <summary>
        /// Returns an empty array, not null, when the key has no values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetValueNames(object a) {
            return ((RegistryKey)a).GetValueNames();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle a) {
            return Type.GetTypeFromHandle(a);
        }
        
        /// <summary>
        /// Each SuspendLayout must be balanced by a ResumeLayout on the same control, or layout
        /// stays suspended and later size changes are not applied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SuspendControlLayout(object a) {
            ((Control)a).SuspendLayout();
        }
        
        /// <summary>
        /// BeginInit must be followed by EndInit on the same component before its settings are
        /// applied together.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BeginInitialize(object a) {
            ((ISupportInitialize)a).BeginInit();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SuspendFormLayout(object a) {
            ((XtraForm)a).SuspendLayout();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCancelText(object a, object b) {
            ((WizardControl)a).CancelText = (string)b;
        }
        
        /// <summary>
        /// Adding a control to a collection makes it a child of that collection's owner, removing
        /// it from any previous parent first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControl(object a, object b) {
            ((Control.ControlCollection)a).Add((Control)b);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControls(object a) {
            return ((Control)a).Controls;
        }
        
        /// <summary>
        /// Dock is applied by the parent's layout, so its effect may wait until layout resumes when
        /// the parent is suspended.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDock(object a, DockStyle b) {
            ((Control)a).Dock = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWizardLocation(object a, System.Drawing.Point b) {
            ((WizardControl)a).Location = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetNextText(object a, object b) {
            ((WizardControl)a).NextText = (string)b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPreviousText(object a, object b) {
            ((WizardControl)a).PreviousText = (string)b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWizardSize(object a, System.Drawing.Size b) {
            ((WizardControl)a).Size = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetName(object a, object b) {
            ((Control)a).Name = (string)b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLocation(object a, System.Drawing.Point b) {
            ((Control)a).Location = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSize(object a, System.Drawing.Size b) {
            ((Control)a).Size = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabIndex(object a, int b) {
            ((Control)a).TabIndex = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUserControlAppearance(object a) {
            return ((XtraUserControl)a).Appearance;
        }
        
        /// <summary>
        /// On DevExpress appearance objects a color set here is used only when the matching Use
        /// flag in Options is true, which is why SetUseForeColor and SetUseBackColor exist
        /// alongside the color setters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetForeColor(object a, System.Drawing.Color b) {
            ((DevExpress.Utils.AppearanceObject)a).ForeColor = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppearanceOptions(object a) {
            return ((DevExpress.Utils.AppearanceObject)a).Options;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseForeColor(object a, bool b) {
            ((DevExpress.Utils.AppearanceOptions)a).UseForeColor = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetIntroductionText(object a, object b) {
            ((WelcomeWizardPage)a).IntroductionText = (string)b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetScrollableAppearance(object a) {
            return ((XtraScrollableControl)a).Appearance;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Color GetWhite() {
            return System.Drawing.Color.White;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBackColor2(object a, System.Drawing.Color b) {
            ((DevExpress.Utils.AppearanceObject)a).BackColor2 = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseBackColor(object a, bool b) {
            ((DevExpress.Utils.AppearanceOptions)a).UseBackColor = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPanelBorderStyle(object a, DevExpress.XtraEditors.Controls.BorderStyles b) {
            ((PanelControl)a).BorderStyle = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetContentImage(object a, object b) {
            ((PanelControl)a).ContentImage = (System.Drawing.Image)b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPadding(object a, System.Windows.Forms.Padding b) {
            ((Control)a).Padding = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBackColor(object a, System.Drawing.Color b) {
            ((Control)a).BackColor = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetColumnCount(object a, int b) {
            ((TableLayoutPanel)a).ColumnCount = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetColumnStyles(object a) {
            return ((TableLayoutPanel)a).ColumnStyles;
        }
        
        /// <summary>
        /// Returns the index at which the column style was added; styles apply to columns in the
        /// order they are added, so the first added styles column 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddColumnStyle(object a, object b) {
            return ((TableLayoutColumnStyleCollection)a).Add((ColumnStyle)b);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTableControls(object a) {
            return ((TableLayoutPanel)a).Controls;
        }
        
        /// <summary>
        /// The two ints are column then row, placing the control in a fixed table cell instead of
        /// the next free one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddTableControl(object a, object b, int c, int d) {
            ((TableLayoutControlCollection)a).Add((Control)b, c, d);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMargin(object a, System.Windows.Forms.Padding b) {
            ((Control)a).Margin = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRowCount(object a, int b) {
            ((TableLayoutPanel)a).RowCount = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRowStyles(object a) {
            return ((TableLayoutPanel)a).RowStyles;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddRowStyle(object a, object b) {
            return ((TableLayoutRowStyleCollection)a).Add((RowStyle)b);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLabelAppearance(object a) {
            return ((LabelControl)a).Appearance;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAppearanceBackColor(object a, System.Drawing.Color b) {
            ((DevExpress.Utils.AppearanceObject)a).BackColor = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFont(object a, object b) {
            ((DevExpress.Utils.AppearanceObject)a).Font = (System.Drawing.Font)b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLabelAutoSizeMode(object a, DevExpress.XtraEditors.LabelAutoSizeMode b) {
            ((LabelControl)a).AutoSizeMode = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUserControlLookAndFeel(object a) {
            return ((XtraUserControl)a).LookAndFeel;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLookAndFeelStyle(object a, DevExpress.LookAndFeel.LookAndFeelStyle b) {
            ((DevExpress.LookAndFeel.UserLookAndFeel)a).Style = b;
        }
        
        /// <summary>
        /// When UseDefaultLookAndFeel is true the control follows the application-wide default and
        /// ignores a Style set on it, so this is set to false for a per-control style to take
        /// effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseDefaultLookAndFeel(object a, bool b) {
            ((DevExpress.LookAndFeel.UserLookAndFeel)a).UseDefaultLookAndFeel = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShortcutsProduct(object a, object b) {
            ((ShortcutsControl)a).InstalledProduct = (IProductInstallInstruction)b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPageVisible(object a, bool b) {
            ((BaseWizardPage)a).Visible = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTestHeaderText(object a, object b) {
            ((TestInstalledSoftwareControl)a).HeaderText = (string)b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTestProgress(object a, int value) {
            ((TestInstalledSoftwareControl)a).Progress = value;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUninstallAppData(object a, bool value) {
            ((UninstalDetailsControl)a).AppData = value;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDefaultLookAndFeel(object a) {
            return ((DevExpress.LookAndFeel.DefaultLookAndFeel)a).LookAndFeel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFormAppearance(object a) {
            return ((XtraForm)a).Appearance;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleMode(object a, System.Windows.Forms.AutoScaleMode b) {
            ((ContainerControl)a).AutoScaleMode = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetClientSize(object a, System.Drawing.Size b) {
            ((Form)a).ClientSize = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFormControls(object a) {
            return ((Control)a).Controls;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormBorderStyle(object a, FormBorderStyle b) {
            ((Form)a).FormBorderStyle = b;
        }
        
        /// <summary>
        /// ResourceManager.GetObject returns null when no resource has the given name, so the cast
        /// in SetIcon would then assign a null icon.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceObject(object a, object b) {
            return ((ResourceManager)a).GetObject((string)b);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetIcon(object a, object b) {
            ((Form)a).Icon = (System.Drawing.Icon)b;
        }
        
        /// <summary>
        /// Setting MaximizeBox to false removes the maximize button from the title bar but leaves
        /// resizing governed by FormBorderStyle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMaximizeBox(object a, bool b) {
            ((Form)a).MaximizeBox = b;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormName(object a, object b) {
            ((Control)a).Name = (string)b;
        }
        #endregion
    }
}
