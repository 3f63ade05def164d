/*
 * Drives page-to-page navigation in the installer wizard. It enables or disables the Back and Next
 * buttons from the terms agreement, the selected products, the requirement checks and the support
 * licence. It chooses the page after the welcome page and waits for the installer service before
 * resetting its executed command. Most of the part is made of static helpers that cast `object`
 * arguments to concrete wizard, control, service or string types and forward to one property,
 * event or library call. Because the helpers cast with no checks, a wrong argument type throws
 * `InvalidCastException`, and a null instance throws when its member is reached.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;

using DevExpress.XtraWizard;
using DevExpress.XtraEditors;

using SupportLib;
using SupportLib.Services;

using InstInterface;


namespace InstHost
{
#pragma warning disable 1591
    /// <summary>
    /// Мастер установки
    /// </summary>
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        /// <summary>
        /// Runs when the wizard's selected page changes. The selected page's Next button then
        /// follows the terms control's agreement flag, so until the user agrees, Next stays
        /// disabled on whichever page is shown.
        /// </summary>
        void OnWizardSelectedPageChanged(object sender, EventArgs e)
        {
            // Casting to `object` makes this a plain reference test against null, so no overloaded
            // equality operator on the page type can change the outcome.
            if ((object)wizardControl.SelectedPage != null)
            {
                SetAllowNext(GetSelectedPage(wizardControl), GetIsAgree(termsControl));
            }
        }

        /// <summary>
        /// Calls the `hRgj3EKhm9` handler with a null sender and null event arguments, so that
        /// handler must not rely on either value.
        /// </summary>
        void OnFinishRequested()
        {
            hRgj3EKhm9(null, null);
        }

        /// <summary>
        /// Next on the product page is enabled only when `CountInstructions` over the selected
        /// products is above zero. For example, a count of 0 disables it and a count of 2 enables
        /// it.
        /// </summary>
        void UpdateProductPageNext()
        {
            productPage.AllowNext = (CountInstructions(productListControl.ProductsSelected) > 0);
        }

        /// <summary>
        /// Updates the welcome page's buttons before deciding where to go. Because `CanProceed` is
        /// always true, Back is always enabled here, while Next stays disabled as long as the
        /// requirements control reports something missing.
        /// </summary>
        void NavigateToNextPage()
        {
            if (CanProceed())
            {
                SetAllowBack(welcomePage, true);
            }

            SetAllowNext(welcomePage, !requirementsControl.ContainsMissing);

            // When this requirements check returns true, the method stops here, so the page does
            // not change and no status line is written.
            if (CwvGtirrBfadXhbOql8(requirementsControl))
            {
                return;
            }

            // Goes straight to the final page when `hd2jjaTmaX` returns true, and otherwise goes
            // to the page returned by `WT3jrohSX9`.
            WizardPage nextPage = hd2jjaTmaX() ? finalPage : WT3jrohSX9();
            SetSelectedWizardPage(wizardControl, nextPage);

            // Runs the requirements check again to choose both the text appended to localized
            // string 17572 and the log status: Info when the check returns false, Error when it
            // returns true.
            WriteStatusLog(ConcatStrings(GetLocalizedText(17572), !CwvGtirrBfadXhbOql8(requirementsControl) ? TextResources.Strings.ITA6ZVEH4W(17656) : TextResources.Strings.ITA6ZVEH4W(17648)),
                !CwvGtirrBfadXhbOql8(requirementsControl) ? Logger.MessageStatus.Info : Logger.MessageStatus.Error);
        }

        /// <summary>
        /// Applies the same rule as `UpdateProductPageNext`, but writes the flag through the
        /// `SetAllowNext` helper.
        /// </summary>
        void ApplyProductPageNext()
        {
            SetAllowNext(productPage, (CountInstructions(productListControl.ProductsSelected) > 0));
        }

        /// <summary>
        /// Back is always allowed on the support page, while Next depends on the main support
        /// control having a product licence that is not null.
        /// </summary>
        void ConfigureSupportPage()
        {
            SetAllowBack(supportPage, true);
            SetAllowNext(supportPage, (GetProductLicense(mainSupportControl) != null));

            // `IsTestMode` is always false, so this block always runs. Outside a test system the
            // method returns here, and `WA2YCer5rjHrA2MtqAr` is never reached.
            if (!IsTestMode())
            {
                if (!IsTestSystem())
                {
                    return;
                }

                // On a test system the service's executed command is cleared to None before
                // `WA2YCer5rjHrA2MtqAr` is called with true.
                SetExecutedCommand(SupportLib.Services.InstallerService.Instance, SupportLib.Services.InstallerServiceCommand.None);
            }

            WA2YCer5rjHrA2MtqAr(GetInstallerService(), true);
        }

        /// <summary>
        /// Blocks the calling thread, checking the main support control every 200 ms. The wait has
        /// no upper bound and ends only once the check returns true. After that, the installer
        /// service's executed command is reset to None.
        /// </summary>
        void WaitForInstallerIdle()
        {
            while (!YdI0YNrcKTFwkP3fNwV(mainSupportControl))
            {
                SleepMilliseconds(200);
            }

            SetExecutedCommand(GetInstallerService(), InstallerServiceCommand.None);
        }

        /// <summary>
        /// Both helpers return constants, so every branch that tests them always goes the same way.
        /// </summary>
        internal static bool CanProceed() => true;
        internal static bool IsTestMode() => false;

        /// <summary>
        /// Forwards to `ServiceHost.Runtime2.khnHf7Mz2NffI` without arguments and without checking
        /// any result.
        /// </summary>
        internal static void InitializeBackend()
        {
            ServiceHost.Runtime2.khnHf7Mz2NffI();
        }

        /// <summary>
        /// The event helpers subscribe with `+=`, so calling one twice attaches the handler twice
        /// and it then runs twice per event.
        /// </summary>
        internal static void BindFinishClick(object instance, object handler) => ((WizardControl)instance).FinishClick += (CancelEventHandler)handler;
        internal static void BindCancelClick(object instance, object handler) => ((WizardControl)instance).CancelClick += (CancelEventHandler)handler;
        internal static void SetAllowBack(object page, bool value) => ((BaseWizardPage)page).AllowBack = value;
        internal static void SetAllowNext(object page, bool value) => ((BaseWizardPage)page).AllowNext = value;
        internal static void BindTestButtonClicked(object instance, object handler) => ((TestInstalledSoftwareControl)instance).TestButtonClicked += (EventHandler)handler;
        internal static void BindSkipButtonClicked(object instance, object handler) => ((TestInstalledSoftwareControl)instance).SkipButtonClicked += (EventHandler)handler;
        internal static void BindIsAgreeChanged(object instance, object handler) => ((TermsOfServicesControl)instance).IsAgreeChanged += (EventHandler)handler;
        /// <summary>
        /// Unlike the event helpers, this one assigns the property, so it replaces any instruction
        /// set before.
        /// </summary>
        internal static void SetProductLoaded(object instance, object handler) => ((ProductListControl)instance).ProductLoaded = (IProductInstallInstruction)handler;

        internal static object GetLocalizedText(int id) => TextResources.Strings.ITA6ZVEH4W(id);
        internal static InstallerServiceCommand GetServiceCommand(object args) => ((ServiceCommandArgs)args).Command;
        internal static object GetSelectedPage(object wizard) => ((WizardControl)wizard).SelectedPage;
        internal static int GetPageIndex(object pages, object page) => ((WizardPageCollection)pages).IndexOf((BaseWizardPage)page);
        /// <summary>
        /// `Control.Invoke` runs the delegate synchronously on the thread that owns the control's
        /// handle and returns the delegate's result.
        /// </summary>
        internal static object InvokeOnControl(object control, object method) => ((Control)control).Invoke((Delegate)method);
        internal static object FormatString(object format, object arg) => string.Format((string)format, arg);
        internal static object GetInstallerService() => InstallerService.Instance;
        internal static void SleepMilliseconds(int milliseconds) => Thread.Sleep(milliseconds);
        /// <summary>
        /// Gives false when `Site` is null, because the null-conditional result is compared with
        /// `== true`.
        /// </summary>
        internal static bool IsInDesignMode(object component) => ((Component)component).Site?.DesignMode == true;
        internal static object GetUserAreaFunctions() => SupportLib.UserAreaFunctions.Instance;
        internal static void SetNeedTraceRequests(object functions, bool value) => ((SupportLib.UserAreaFunctions)functions).NeedTraceRequests = value;
        internal static void RunProgramStartup() => Program.rUnMrITmSt();
        internal static void WriteLog(object message) => Logger.Write((string)message);
        internal static DialogResult ShowMessageBox(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon) => XtraMessageBox.Show((string)text, (string)caption, buttons, icon);
        internal static void CloseForm(object form) => ((Form)form).Close();
        internal static bool GetExtInstallFlag() => Program.ExtInstallInstruction;
        internal static object GetCurrentAppDomain() => AppDomain.CurrentDomain;
        internal static object GetBaseDirectory(object domain) => ((AppDomain)domain).BaseDirectory;
        /// <summary>
        /// `string.Concat` treats a null argument as an empty string.
        /// </summary>
        internal static object ConcatStrings(object first, object second) => string.Concat((string)first, (string)second);
        /// <summary>
        /// `Assembly.LoadFile` requires an absolute path.
        /// </summary>
        internal static object LoadAssemblyFromFile(object path) => Assembly.LoadFile((string)path);
        internal static void WriteStatusLog(object message, Logger.MessageStatus status) => Logger.Write((string)message, status);
        internal static Type LoadInstructionType() => Instructions.Loader.Init();
        /// <summary>
        /// The object overload of `string.Concat` uses each argument's `ToString()` and treats null
        /// as empty.
        /// </summary>
        internal static object ConcatObjects(object first, object second) => string.Concat(first, second);
        internal static object ConcatThreeStrings(object first, object second, object third) => string.Concat((string)first, (string)second, (string)third);
        /// <summary>
        /// `Activator.CreateInstance` needs a public parameterless constructor on the type and
        /// throws if there is none.
        /// </summary>
        internal static object CreateInstance(Type type) => Activator.CreateInstance(type);
        internal static object GetLocalization() => SupportLib.UserAreaFunctions.UserAreaLocalization.Localization;
        internal static bool IsNullOrEmptyString(object value) => string.IsNullOrEmpty((string)value);
        internal static object GetProductLocale(object product) => ((ProductDescription)product).Locale;
        internal static void SetLocalization(object locale) => SupportLib.UserAreaFunctions.UserAreaLocalization.Localization = (string)locale;
        internal static void SetInstructionProcessor(object instruction, object processor) => ((IProductInstallInstruction)instruction).InstructionProcessor = (IProductInstallInstructionProcessor)processor;
        internal static object GetProductDescription(object instruction) => ((IProductInstallInstruction)instruction).ProductDescription;
        internal static object GetProductName(object product) => ((ProductDescription)product).Name;
        internal static object GetProductVersion(object product) => ((ProductDescription)product).Version;
        internal static object GetAppSettings() => AppSettings.Instance;
        internal static bool GetUninstallFlag(object settings) => ((AppSettings)settings).Uninstall;
        internal static DateTime GetBuildDate(object product) => ((ProductDescription)product).BuildDate;
        internal static object FormatFourArguments(object format, object arg0, object arg1, object arg2) => string.Format((string)format, arg0, arg1, arg2);
        internal static void SetInstructionStatus(object instruction, ProductInstructionStatusEnum status) => ((IProductInstallInstruction)instruction).Status = status;
        internal static int GetProductCount(object products) => ((List<ProductDescription>)products).Count;
        /// <summary>
        /// Passes both strings, cast, to `x5Tj2V2RkH` and returns its integer result unchanged.
        /// </summary>
        internal static int CompareStrings(object first, object second) => x5Tj2V2RkH((string)first, (string)second);
        internal static bool AreDatesEqual(DateTime first, DateTime second) => first == second;
        internal static object GetInstallDir(object product) => ((ProductDescription)product).InstallDir;
        /// <summary>
        /// Splits on whole separator strings rather than single characters. With
        /// `StringSplitOptions.RemoveEmptyEntries`, empty pieces are dropped.
        /// </summary>
        internal static object SplitString(object value, object separators, StringSplitOptions options) => ((string)value).Split((string[])separators, options);
        internal static object GetInstructionProcessor(object instruction) => ((IProductInstallInstruction)instruction).InstructionProcessor;
        internal static void SetChosenPath(object processor, object path) => ((IProductInstallInstructionProcessor)processor).ChosenPath = (string)path;
        /// <summary>
        /// String `==` compares the characters ordinally, and two null values count as equal.
        /// </summary>
        internal static bool AreStringsEqual(object first, object second) => (string)first == (string)second;
        internal static bool StringContains(object value, object part) => ((string)value).Contains((string)part);
        /// <summary>
        /// `IndexOf(string)` is culture-sensitive. It returns -1 when the part is absent and 0 when
        /// the part is empty.
        /// </summary>
        internal static int IndexOfString(object value, object part) => ((string)value).IndexOf((string)part);
        /// <summary>
        /// Throws `ArgumentOutOfRangeException` when `startIndex` plus `length` runs past the end
        /// of the string.
        /// </summary>
        internal static object GetSubstring(object value, int startIndex, int length) => ((string)value).Substring(startIndex, length);
        /// <summary>
        /// `Version.Equals` returns false for a null second argument. `Version.CompareTo` treats
        /// null as smaller, so comparing any version with null gives 1.
        /// </summary>
        internal static bool AreVersionsEqual(object first, object second) => ((Version)first).Equals((Version)second);
        internal static int CompareVersions(object first, object second) => ((Version)first).CompareTo((Version)second);
        internal static bool AreStringsNotEqual(object first, object second) => (string)first != (string)second;
        /// <summary>
        /// `string.CompareTo` uses current-culture ordering, so it can differ from the ordinal `==`
        /// check above.
        /// </summary>
        internal static int CompareStringValues(object first, object second) => ((string)first).CompareTo((string)second);
        internal static void SetControlText(object control, object text) => ((Control)control).Text = (string)text;
        internal static object GetChangingPage(object args) => ((WizardPageChangingEventArgs)args).Page;
        internal static object GetControlText(object control) => ((Control)control).Text;
        internal static void RefreshFinalReport(object report) => ((FinalReportControl)report).RefreshResult();
        internal static void RefreshProductList(object list) => ((ProductListControl)list).RefreshList();
        internal static ProductInstructionStatusEnum GetInstructionStatus(object instruction) => ((IProductInstallInstruction)instruction).Status;
        internal static object GetUpdatedProduct(object instruction) => ((IProductInstallInstruction)instruction).UpdatedProduct;
        internal static bool HasOnlyOldInstallerUpdate(object list) => ((ProductListControl)list).OnlyOldInstallerStyleUpdate;
        internal static object GetOldInstallerProduct(object list) => ((ProductListControl)list).OldInstallerProduct;
        internal static void SetUpdatedProduct(object instruction, object product) => ((IProductInstallInstruction)instruction).UpdatedProduct = (ProductDescription)product;
        internal static bool GetIsAgree(object terms) => ((TermsOfServicesControl)terms).IsAgree;
        internal static bool IsTestSystem() => Program.TestSystem;
        internal static void SetExecutedCommand(object service, InstallerServiceCommand command) => ((InstallerService)service).ExecutedCommand = command;
        internal static object GetPrevPage(object args) => ((WizardPageChangedEventArgs)args).PrevPage;
        internal static Direction GetDirection(object args) => ((WizardPageChangedEventArgs)args).Direction;
        /// <summary>
        /// Replacing the page in the changing-event arguments sends the wizard to that page instead
        /// of the one it was heading to.
        /// </summary>
        internal static void SetChangingPage(object args, object page) => ((WizardPageChangingEventArgs)args).Page = (BaseWizardPage)page;
        internal static void DefineRequirements(object requirements) => ((RequirementsControl)requirements).Define();
        internal static object GetUserSelectedInstallPath(object control) => ((ChoosePathControl)control).UserSelectedInstallPath;
        internal static int GetStringLength(object value) => ((string)value).Length;
        /// <summary>
        /// `Regex.IsMatch` throws `ArgumentNullException` when the value is null.
        /// </summary>
        internal static bool IsRegexMatch(object regex, object value) => ((Regex)regex).IsMatch((string)value);
        /// <summary>
        /// Returns the free bytes that the current user can actually use on the drive, which takes
        /// disk quotas into account.
        /// </summary>
        internal static long GetAvailableFreeSpace(object drive) => ((DriveInfo)drive).AvailableFreeSpace;
        internal static long GetProductSize(object product) => ((ProductDescription)product).ProductSize;
        /// <summary>
        /// `ToUpper()` uses the current culture, so the result can depend on the system's language
        /// settings.
        /// </summary>
        internal static object ToUpperString(object value) => ((string)value).ToUpper();
        /// <summary>
        /// Like `ShowMessageBox`, but `defaultButton` chooses which button is focused when the
        /// dialog opens.
        /// </summary>
        internal static DialogResult ShowMessageBoxWithDefault(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) => XtraMessageBox.Show((string)text, (string)caption, buttons, icon, defaultButton);
    }
#pragma warning restore 1591
}
