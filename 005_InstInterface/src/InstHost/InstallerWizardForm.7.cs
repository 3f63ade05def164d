/*
 * Gathers static helpers for the installer wizard form that do file and directory work, string
 * building, thread, process and registry calls, and the many property reads and writes that build
 * and drive the wizard, its pages and its support, shortcut, file-operation, test and uninstall
 * controls. Most take their arguments as object, cast them to the concrete type and forward to one
 * member, returning any result as object, bool, int or the member's own type. No helper keeps
 * state, so call order matters only where the forwarded members need it, such as suspending layout
 * before batching control changes. A wrong runtime type makes the cast throw InvalidCastException,
 * and a null target makes the member call throw NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.IO;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraWizard;
using Microsoft.Win32;


using System.Xml.Serialization;

using InstInterface;
using InstInterface.Requirements;
using PurchaseHosterService;
using InstHostLib;
using SupportLib;



namespace InstHost
{
    public partial class InstallerWizardForm : DevExpress.XtraEditors.XtraForm, IProductInstallInstructionProcessor
    {
        /// <summary>
        /// Setting Cancel to true on the wizard's page-changing arguments keeps the current page
        /// selected, while false lets navigation go ahead; args must be
        /// WizardPageChangingEventArgs.
        /// </summary>
        internal static void SetPageChangeCancel(object args, bool cancel)
        {
            ((WizardPageChangingEventArgs)args).Cancel = cancel;
        }

        internal static bool DirectoryExists(object path)
        {
            // Directory.Exists returns false rather than throwing for a null or malformed path, or
            // one the caller may not read, so false does not prove the directory is absent.
            return Directory.Exists((string)path);
        }

        internal static object CreateDirectoryPath(object path)
        {
            // CreateDirectory creates every missing parent along the path and returns the
            // DirectoryInfo; a directory that already exists is returned without error.
            return Directory.CreateDirectory((string)path);
        }

        internal static int NextRandom(object random, int minValue, int maxValue)
        {
            // The upper bound is exclusive, so NextRandom(r, 1, 6) yields 1 to 5; equal bounds
            // return minValue, and minValue above maxValue throws ArgumentOutOfRangeException.
            return ((Random)random).Next(minValue, maxValue);
        }

        internal static object ConcatThree(object first, object second, object third)
        {
            // The object overload converts each argument with ToString and treats null as empty,
            // so ConcatThree("a", null, 5) gives "a5".
            return string.Concat(first, second, third);
        }

        /// <summary>
        /// The writer must be a TextWriter and the text a string; any other text type throws
        /// InvalidCastException at the cast.
        /// </summary>
        internal static void WriteText(object writer, object text)
        {
            ((TextWriter)writer).Write((string)text);
        }

        internal static void DeleteFile(object path)
        {
            // File.Delete does not throw when the file is missing, but does when the path names a
            // directory, the file is in use, or access is denied.
            File.Delete((string)path);
        }

        internal static object GetExceptionMessage(object exception)
        {
            // Only the top-level message is returned; inner exceptions and the stack trace are
            // dropped.
            return ((Exception)exception).Message;
        }

        internal static object GetProductLicense(object control)
        {
            return ((MainSupportControl)control).ProductLicense;
        }

        internal static void CreateSelectedShortcuts2(object control)
        {
            ((ShortcutsControl)control).CreateSelectedShortcuts();
        }

        internal static object ReadCustomParam(object instruction, object name)
        {
            // The name is cast to string and the result comes back unchanged as object; what an
            // unknown name yields is up to the instruction's implementation.
            return ((IProductInstallInstruction)instruction).GetCustomParam((string)name);
        }

        internal static int CountRequirements(object list)
        {
            // The cast is to the exact List<ProductRequirement>, so any other collection type
            // throws even if it holds the same items; CountShortcuts and CountInstructions follow
            // the same rule.
            return ((List<ProductRequirement>)list).Count;
        }

        internal static void SetUninstallAppData(object control, bool value)
        {
            ((UninstalDetailsControl)control).AppData = value;
        }

        internal static bool GetUninstallProgramFiles(object control)
        {
            return ((UninstalDetailsControl)control).ProgramFiles;
        }

        internal static bool GetUninstallAppData(object control)
        {
            return ((UninstalDetailsControl)control).AppData;
        }

        internal static void SetUninstallDeleteFromAppData(object instruction, bool value)
        {
            ((IProductInstallInstruction)instruction).UninstallIsDeleteFromAppData = value;
        }

        internal static ProductTypeEnum GetProductType(object description)
        {
            return ((ProductDescription)description).ProductType;
        }

        /// <summary>
        /// The instruction is cast to IProductInstallInstruction and the flag passed through
        /// unchanged to Init.
        /// </summary>
        internal static void InitSupportControl(object control, object instruction, bool flag)
        {
            ((MainSupportControl)control).Init((IProductInstallInstruction)instruction, flag);
        }

        internal static void SetSupportHeaderText(object control, object text)
        {
            ((MainSupportControl)control).HeaderText = (string)text;
        }

        /// <summary>
        /// Start throws ThreadStateException if the thread was already started, so each Thread
        /// object can go through here or StartWorkerThread only once.
        /// </summary>
        internal static void StartThread(object thread)
        {
            ((Thread)thread).Start();
        }

        internal static void SetFileProgress(object control, int value)
        {
            ((FilesOperationsControl)control).Progress = value;
        }

        internal static void SetFileHeaderText(object control, object text)
        {
            ((FilesOperationsControl)control).HeaderText = (string)text;
        }

        internal static bool IsInvokeRequired(object control)
        {
            // True when called from a thread other than the one that created the control's handle;
            // updates must then be marshalled through Invoke or BeginInvoke.
            return ((Control)control).InvokeRequired;
        }

        internal static object ConcatAll(object values)
        {
            // The argument must itself be an object[]; new object[] { "Step ", 2, " of ", 5 }
            // gives "Step 2 of 5", with null elements becoming empty.
            return string.Concat((object[])values);
        }

        internal static void SetFileOperationText(object control, object text)
        {
            ((FilesOperationsControl)control).OperationText = (string)text;
        }

        /// <summary>
        /// Assigning SelectedPage moves the wizard to that page, which must be a BaseWizardPage.
        /// </summary>
        internal static void SetSelectedWizardPage(object wizard, object page)
        {
            ((WizardControl)wizard).SelectedPage = (BaseWizardPage)page;
        }

        internal static int CountShortcuts(object list)
        {
            return ((List<ProductShortcut>)list).Count;
        }

        internal static void SetShortcutsHeader(object control, object text)
        {
            ((ShortcutsControl)control).Header = (string)text;
        }

        internal static void ShowShortcutsPanel(object control)
        {
            ((ShortcutsControl)control).ShowShortcuts();
        }

        internal static int CountInstructions(object list)
        {
            return ((List<IProductInstallInstruction>)list).Count;
        }

        /// <summary>
        /// Works on plain CancelEventArgs, unlike SetPageChangeCancel, which needs the
        /// wizard-specific arguments type.
        /// </summary>
        internal static void SetCancelEventCancel(object args, bool cancel)
        {
            ((CancelEventArgs)args).Cancel = cancel;
        }

        internal static void SetShowQuestion(object control, bool value)
        {
            ((TestInstalledSoftwareControl)control).IsShowQuestion = value;
        }

        internal static void StartWorkerThread(object thread)
        {
            ((Thread)thread).Start();
        }

        internal static DateTime GetCurrentTime()
        {
            // Local wall-clock time; pairs with GetTimeDifference to measure elapsed spans.
            return DateTime.Now;
        }

        internal static TimeSpan GetTimeDifference(DateTime first, DateTime second)
        {
            // Argument order sets the sign: a later time of 10:00:05 minus 10:00:00 gives five
            // seconds, while swapped it gives minus five.
            return first - second;
        }

        internal static double GetMinimum(double first, double second)
        {
            // GetMinimum(1.3, 1.0) returns 1.0, capping a ratio at one; if either argument is NaN
            // the result is NaN.
            return Math.Min(first, second);
        }

        /// <summary>
        /// On .NET Framework Abort raises ThreadAbortException inside the target thread; newer .NET
        /// runtimes throw PlatformNotSupportedException instead.
        /// </summary>
        internal static void AbortThread(object thread)
        {
            ((Thread)thread).Abort();
        }

        internal static object GetRunningProcesses()
        {
            // Returns a Process[] for the local machine, typed as object so callers pass its
            // elements on to KillProcess.
            return Process.GetProcesses();
        }

        /// <summary>
        /// Kill ends the process at once, without giving it a chance to close or save.
        /// </summary>
        internal static void KillProcess(object process)
        {
            ((Process)process).Kill();
        }

        internal static object GetInstallPath(object processor)
        {
            // Reads InstallPath through the interface, so any processor implementation can be
            // passed, this form included.
            return ((IProductInstallInstructionProcessor)processor).InstallPath;
        }

        internal static object ConcatFour(object first, object second, object third, object fourth)
        {
            // Unlike ConcatThree, each argument is cast to string, so a number throws
            // InvalidCastException; null strings still become empty.
            return string.Concat((string)first, (string)second, (string)third, (string)fourth);
        }

        internal static object GetStartupPath()
        {
            // The folder holding the running executable, given without a trailing separator.
            return Application.StartupPath;
        }

        internal static void SetTestOperationText(object control, object text)
        {
            ((TestInstalledSoftwareControl)control).OperationText = (string)text;
        }

        /// <summary>
        /// WindowStyle is a request to the started program, which may ignore it.
        /// </summary>
        internal static void SetWindowStyle(object startInfo, ProcessWindowStyle style)
        {
            ((ProcessStartInfo)startInfo).WindowStyle = style;
        }

        /// <summary>
        /// CreateNoWindow only has effect when UseShellExecute is false on the same start info.
        /// </summary>
        internal static void SetCreateNoWindow(object startInfo, bool value)
        {
            ((ProcessStartInfo)startInfo).CreateNoWindow = value;
        }

        internal static object GetEnvironmentOsVersion()
        {
            return Environment.OSVersion;
        }

        internal static object GetOperatingSystemVersion(object operatingSystem)
        {
            // Version holds major, minor, build and revision; on newer Windows releases an
            // application without a compatibility manifest may be told an older version.
            return ((OperatingSystem)operatingSystem).Version;
        }

        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            // Replace swaps every occurrence, comparing case-sensitively; a null newValue removes
            // the matches, and a null oldValue throws ArgumentNullException.
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        internal static object CreateRegistrySubKey(object key, object subKey)
        {
            // CreateSubKey opens the subkey if it exists or creates it, returning a writable key
            // that must be disposed, for example through DisposeResource; it throws without write
            // access.
            return ((RegistryKey)key).CreateSubKey((string)subKey);
        }

        /// <summary>
        /// SetValue picks the registry kind from the value's type, storing an int as REG_DWORD and
        /// a string as REG_SZ; the key must be writable.
        /// </summary>
        internal static void SetRegistryValue(object key, object name, object value)
        {
            ((RegistryKey)key).SetValue((string)name, value);
        }

        /// <summary>
        /// Accepts registry keys, processes or any other IDisposable; a non-disposable object
        /// throws at the cast.
        /// </summary>
        internal static void DisposeResource(object resource)
        {
            ((IDisposable)resource).Dispose();
        }

        internal static object GetRegistryValueNames(object key)
        {
            // The string[] of names can be fed one by one to DeleteRegistryValue to clear a key.
            return ((RegistryKey)key).GetValueNames();
        }

        /// <summary>
        /// This single-argument overload throws ArgumentException when no value of that name
        /// exists.
        /// </summary>
        internal static void DeleteRegistryValue(object key, object name)
        {
            ((RegistryKey)key).DeleteValue((string)name);
        }

        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            // Turns a handle taken from a typeof expression back into its Type.
            return Type.GetTypeFromHandle(handle);
        }

        /// <summary>
        /// BeginInit must be matched by EndInit on the same component before its settings are
        /// applied as a whole.
        /// </summary>
        internal static void BeginInitialize(object component)
        {
            ((ISupportInitialize)component).BeginInit();
        }

        /// <summary>
        /// Layout stays suspended until ResumeLayout is called on the same control;
        /// SuspendFormLayout differs only in requiring an XtraForm.
        /// </summary>
        internal static void SuspendControlLayout(object control)
        {
            ((Control)control).SuspendLayout();
        }

        internal static void SuspendFormLayout(object form)
        {
            ((XtraForm)form).SuspendLayout();
        }

        internal static void SetWizardAnimationInterval(object wizard, int interval)
        {
            ((WizardControl)wizard).AnimationInterval = interval;
        }

        internal static void SetWizardCancelText(object wizard, object text)
        {
            ((WizardControl)wizard).CancelText = (string)text;
        }

        /// <summary>
        /// Returns the live collection, so AddChildControl changes the parent at once.
        /// </summary>
        internal static object GetChildControls(object control)
        {
            return ((Control)control).Controls;
        }

        /// <summary>
        /// A control that already has another parent is moved here rather than copied.
        /// </summary>
        internal static void AddChildControl(object controls, object control)
        {
            ((Control.ControlCollection)controls).Add((Control)control);
        }

        internal static void SetControlDock(object control, DockStyle dock)
        {
            ((Control)control).Dock = dock;
        }

        internal static void SetWizardNextText(object wizard, object text)
        {
            ((WizardControl)wizard).NextText = (string)text;
        }

        internal static object GetWizardPages(object wizard)
        {
            // The live page collection is returned; changes to it reach the wizard directly.
            return ((WizardControl)wizard).Pages;
        }

        internal static void SetWizardPreviousText(object wizard, object text)
        {
            ((WizardControl)wizard).PreviousText = (string)text;
        }

        internal static void SetWizardSize(object wizard, Size size)
        {
            ((WizardControl)wizard).Size = size;
        }

        internal static void SetWizardStyle(object wizard, WizardStyle style)
        {
            ((WizardControl)wizard).WizardStyle = style;
        }

        internal static void SetControlName(object control, object name)
        {
            ((Control)control).Name = (string)name;
        }

        internal static void SetControlPadding(object control, Padding padding)
        {
            ((Control)control).Padding = padding;
        }

        internal static void SetControlSize(object control, Size size)
        {
            ((Control)control).Size = size;
        }

        internal static void SetControlLocation(object control, Point location)
        {
            ((Control)control).Location = location;
        }

        internal static void SetControlTabIndex(object control, int tabIndex)
        {
            ((Control)control).TabIndex = tabIndex;
        }

        internal static void SetAppearanceForeColor(object appearance, Color color)
        {
            ((AppearanceObject)appearance).ForeColor = color;
        }

        internal static object GetUserControlAppearance(object control)
        {
            return ((XtraUserControl)control).Appearance;
        }

        internal static object GetAppearanceOptions(object appearance)
        {
            return ((AppearanceObject)appearance).Options;
        }

        /// <summary>
        /// An appearance's ForeColor is applied only while this option is true, so both must be
        /// set.
        /// </summary>
        internal static void SetUseForeColor(object options, bool value)
        {
            ((AppearanceOptions)options).UseForeColor = value;
        }

        internal static void SetWelcomeIntroductionText(object page, object text)
        {
            ((WelcomeWizardPage)page).IntroductionText = (string)text;
        }

        internal static object GetScrollableAppearance(object control)
        {
            return ((XtraScrollableControl)control).Appearance;
        }

        internal static void SetAppearanceBackColor(object appearance, Color color)
        {
            ((AppearanceObject)appearance).BackColor = color;
        }

        internal static Color GetWhiteColor()
        {
            return Color.White;
        }

        internal static void SetAppearanceBackColor2(object appearance, Color color)
        {
            ((AppearanceObject)appearance).BackColor2 = color;
        }

        internal static Color GetTransparentColor()
        {
            return Color.Transparent;
        }

        /// <summary>
        /// As with UseForeColor, BackColor and BackColor2 are applied only while this option is
        /// true.
        /// </summary>
        internal static void SetUseBackColor(object options, bool value)
        {
            ((AppearanceOptions)options).UseBackColor = value;
        }

        internal static void SetPanelBorderStyle(object panel, BorderStyles style)
        {
            ((PanelControl)panel).BorderStyle = style;
        }

        internal static object GetPanelImageResource()
        {
            // The image comes from the project resources and is assigned with
            // SetPanelContentImage.
            return InstHost.Properties.Resources.GetPanelImage();
        }

        internal static void SetPanelContentImage(object panel, object image)
        {
            ((PanelControl)panel).ContentImage = (System.Drawing.Image)image;
        }

        internal static void SetPanelContentImageAlignment(object panel, ContentAlignment alignment)
        {
            ((PanelControl)panel).ContentImageAlignment = alignment;
        }

        /// <summary>
        /// Column sizes come from styles added separately through AddTableColumnStyle, one per
        /// column in order.
        /// </summary>
        internal static void SetTableColumnCount(object table, int count)
        {
            ((TableLayoutPanel)table).ColumnCount = count;
        }

        internal static object GetTableColumnStyles(object table)
        {
            return ((TableLayoutPanel)table).ColumnStyles;
        }

        internal static int AddTableColumnStyle(object styles, object style)
        {
            // Add returns the zero-based index of the new style, which matches the column it
            // sizes.
            return ((TableLayoutColumnStyleCollection)styles).Add((ColumnStyle)style);
        }

        internal static object GetTableControls(object table)
        {
            return ((TableLayoutPanel)table).Controls;
        }

        /// <summary>
        /// Column and row are zero-based, so passing 0 and 1 places the control in the first column
        /// of the second row.
        /// </summary>
        internal static void AddTableControl(object controls, object control, int column, int row)
        {
            ((TableLayoutControlCollection)controls).Add((Control)control, column, row);
        }

        internal static object GetTableRowStyles(object table)
        {
            return ((TableLayoutPanel)table).RowStyles;
        }

        internal static int AddTableRowStyle(object styles, object style)
        {
            return ((TableLayoutRowStyleCollection)styles).Add((RowStyle)style);
        }

        internal static object GetLabelAppearance(object label)
        {
            return ((LabelControl)label).Appearance;
        }

        internal static void SetAppearanceFont(object appearance, object font)
        {
            ((AppearanceObject)appearance).Font = (Font)font;
        }

        internal static Color CreateColorFromRgb(int red, int green, int blue)
        {
            // Alpha is fixed at 255; each component must lie in 0 to 255 or ArgumentException is
            // thrown, so (0, 0, 0) gives opaque black.
            return Color.FromArgb(red, green, blue);
        }

        internal static void SetLabelAutoSizeMode(object label, LabelAutoSizeMode mode)
        {
            ((LabelControl)label).AutoSizeMode = mode;
        }

        /// <summary>
        /// The handler must be a DotNet4Replacement.Action; assignment replaces any handler set
        /// earlier instead of adding another.
        /// </summary>
        internal static void SetSupportLicenseReceived(object control, object handler)
        {
            ((MainSupportControl)control).LicenseReceived = (DotNet4Replacement.Action)handler;
        }

        internal static object GetUserControlLookAndFeel(object control)
        {
            return ((XtraUserControl)control).LookAndFeel;
        }

        internal static void SetLookAndFeelStyle(object lookAndFeel, LookAndFeelStyle style)
        {
            ((UserLookAndFeel)lookAndFeel).Style = style;
        }

        internal static void SetRunAfterInstalledProduct(object control, object instruction)
        {
            ((RunAfterControl)control).InstalledProduct = (IProductInstallInstruction)instruction;
        }

        internal static void SetWizardPageVisible(object page, bool visible)
        {
            ((BaseWizardPage)page).Visible = visible;
        }

        internal static void SetTestHeaderText(object control, object text)
        {
            ((TestInstalledSoftwareControl)control).HeaderText = (string)text;
        }

        internal static void SetUninstallProgramFiles(object control, bool value)
        {
            ((UninstalDetailsControl)control).ProgramFiles = value;
        }

        /// <summary>
        /// The skin name is used only while the look-and-feel style is set to use skins.
        /// </summary>
        internal static void SetLookAndFeelSkinName(object lookAndFeel, object skinName)
        {
            ((UserLookAndFeel)lookAndFeel).SkinName = (string)skinName;
        }

        internal static object GetFormAppearance(object form)
        {
            return ((XtraForm)form).Appearance;
        }

        /// <summary>
        /// AutoScaleDimensions records the design-time size, such as 6 by 13 for a font-based mode,
        /// against which the container scales; it works together with AutoScaleMode.
        /// </summary>
        internal static void SetContainerAutoScaleDimensions(object container, SizeF dimensions)
        {
            ((ContainerControl)container).AutoScaleDimensions = dimensions;
        }

        internal static void SetContainerAutoScaleMode(object container, AutoScaleMode mode)
        {
            ((ContainerControl)container).AutoScaleMode = mode;
        }
    }
}
