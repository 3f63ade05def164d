/*
 * Keeps the installer wizard's pages in step with what the user has done, and supplies small
 * static helpers that each perform one operation. The page updaters set AllowNext and AllowBack
 * from the current control state: terms agreement, selected products, requirement checks and the
 * support step. The static helpers take object parameters and cast them to the concrete type
 * before forwarding to one framework, DevExpress or application call. A wrong argument type
 * therefore fails with InvalidCastException at the call. Some helpers share process-wide state
 * through singletons such as InstallerService.Instance, AppSettings.Instance and the static
 * localization property.
 */
#define CONTRACTS_FULL
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraWizard;
using InstInterface;
using System.Reflection;
using System.Diagnostics.Contracts;
using SupportLib;
using SupportLib.Services;
using System.Text.RegularExpressions;


namespace InstHost
{
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        /// <summary>
        /// Runs whenever the agreement state changes, so Next is enabled and disabled again each
        /// time the box is toggled. The null check covers the moment when no page is selected yet.
        /// </summary>
        private void TermsOfServicesAgreeChanged(object sender, EventArgs e)
        {
            if (LCr2cQFn6P.SelectedPage != null)
            {
                LCr2cQFn6P.SelectedPage.AllowNext = lEVEoPVAdI.IsAgree;
            }
        }

        /// <summary>
        /// Passes null for both sender and arguments, so it reruns YUR2sPDuLK as if the handler
        /// were raised with no source.
        /// </summary>
        private void RevalidateProducts()
        {
            YUR2sPDuLK(null, null);
        }

        /// <summary>
        /// Next stays disabled while V151if2mDDsEmsFeceV returns 0 or less for the selected
        /// products; for example, a result of 0 keeps it off and 1 turns it on.
        /// </summary>
        private void UpdateProductsPage()
        {
            m5tEwFT4tB.AllowNext = V151if2mDDsEmsFeceV(NPCEk8wHu6.ProductsSelected) > 0;
        }

        private void UpdateRequirementsPage()
        {
            // Target page for HLBTq625QtPbRgRp8Bp. It stays null only when the method returns
            // early, and then it is never used.
            WizardPage at = null;
            e1y2AFd8lR.AllowBack = true;
            // Back is always allowed, but Next is allowed only when gn8YZbGvTm03qXZXx5y reports
            // false for yZ7E3iwkEB.
            e1y2AFd8lR.AllowNext = !gn8YZbGvTm03qXZXx5y(this.yZ7E3iwkEB);
            // When that check is true, the method stops here and neither picks a target page nor
            // writes the log entry.
            if (gn8YZbGvTm03qXZXx5y(this.yZ7E3iwkEB))
            {
                return;
            }
            // eGT22UAyvH chooses between the fixed page eDQE2XKMeo and whatever page Apo2HZUQvp
            // returns.
            if (eGT22UAyvH())
            {
                at = this.eDQE2XKMeo;
            }
            else
            {
                at = Apo2HZUQvp();
            }
            HLBTq625QtPbRgRp8Bp(this.LCr2cQFn6P, at);
            // The message suffix and the status are chosen by the same check: Info when
            // gn8YZbGvTm03qXZXx5y returns false, Error otherwise.
            Logger.Write(
                xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(18276) + (!gn8YZbGvTm03qXZXx5y(this.yZ7E3iwkEB) ? xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(18404) : xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(18394)),
                !gn8YZbGvTm03qXZXx5y(this.yZ7E3iwkEB) ? Logger.MessageStatus.Info : Logger.MessageStatus.Error);
        }

        private void RefreshProductsNext()
        {
            m5tEwFT4tB.AllowNext = V151if2mDDsEmsFeceV(NPCEk8wHu6.ProductsSelected) > 0;
        }

        private void UpdateSupportPage()
        {
            V4ZEdj3BWN.AllowBack = true;
            // Next is enabled only when oYEdFSGZtp5C47I6E8j returns a non-null result for
            // YFREbSyeNf.
            V4ZEdj3BWN.AllowNext = oYEdFSGZtp5C47I6E8j(this.YFREbSyeNf) != null;
            if (!PPApXe278gFbbUQsuMm())
            {
                return;
            }
            // Resets the shared service command to None before d2Iw22GQSbnMfBgXr7F runs with the
            // flag true. This step is reached only when PPApXe278gFbbUQsuMm returns true.
            InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
            d2Iw22GQSbnMfBgXr7F(InstallerService.Instance, true);
        }

        /// <summary>
        /// Polls GYZLN7GjyWoWdYO6dWy every 200 ms with no timeout. The calling thread is blocked
        /// until the check returns true, and the shared command is then cleared to None.
        /// </summary>
        private void WaitForSoftwareTest()
        {
            while (!GYZLN7GjyWoWdYO6dWy(this.YFREbSyeNf))
            {
                InstallerWizardForm.Sleep(200);
            }
            InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
        }

        internal static bool AlwaysTrue()
        {
            return true;
        }

        internal static bool AlwaysFalse()
        {
            return false;
        }

        /// <summary>
        /// Handlers attached here can set Cancel on the CancelEventArgs to stop the form from
        /// closing, including a close started through CloseForm.
        /// </summary>
        internal static void AddFormClosingHandler(object form, object handler)
        {
            ((Form)form).Closing += (CancelEventHandler)handler;
        }

        /// <summary>
        /// The handler receives CancelEventArgs, so it can veto the wizard's Cancel button.
        /// </summary>
        internal static void AddCancelClickHandler(object wizard, object handler)
        {
            ((WizardControl)wizard).CancelClick += (CancelEventHandler)handler;
        }

        internal static void SetAllowBack(object page, bool value)
        {
            ((BaseWizardPage)page).AllowBack = value;
        }

        internal static void SetAllowNext(object page, bool value)
        {
            ((BaseWizardPage)page).AllowNext = value;
        }

        internal static void AddTestButtonClickedHandler(object control, object handler)
        {
            ((TestInstalledSoftwareControl)control).TestButtonClicked += (EventHandler)handler;
        }

        internal static void AddSkipButtonClickedHandler(object control, object handler)
        {
            ((TestInstalledSoftwareControl)control).SkipButtonClicked += (EventHandler)handler;
        }

        internal static void SetAllowCancel(object page, bool value)
        {
            ((BaseWizardPage)page).AllowCancel = value;
        }

        internal static void SetProductLoaded(object control, object instruction)
        {
            ((ProductListControl)control).ProductLoaded = (IProductInstallInstruction)instruction;
        }

        /// <summary>
        /// Returns the string that xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp produces for
        /// the numeric id.
        /// </summary>
        internal static object GetString(int id)
        {
            return xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(id);
        }

        internal static void WriteLog(object message)
        {
            Logger.Write((string)message);
        }

        internal static object GetSelectedPage(object wizard)
        {
            return ((WizardControl)wizard).SelectedPage;
        }

        internal static int IndexOfPage(object pages, object page)
        {
            return ((WizardPageCollection)pages).IndexOf((BaseWizardPage)page);
        }

        /// <summary>
        /// The argument must derive from System.Collections.CollectionBase, otherwise the cast
        /// throws.
        /// </summary>
        internal static int GetCollectionCount(object collection)
        {
            return ((System.Collections.CollectionBase)collection).Count;
        }

        internal static void WriteErrorLog(object message)
        {
            Logger.WriteE((string)message);
        }

        internal static InstallerServiceCommand GetCommand(object args)
        {
            return ((ServiceCommandArgs)args).Command;
        }

        internal static object GetInstallerService()
        {
            return InstallerService.Instance;
        }

        internal static void SetExecutedCommand(object service, InstallerServiceCommand command)
        {
            ((InstallerService)service).ExecutedCommand = command;
        }

        internal static void Sleep(int milliseconds)
        {
            System.Threading.Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Control.Invoke runs the delegate synchronously on the thread that owns the control,
        /// blocks the caller until it finishes and returns the delegate's result.
        /// </summary>
        internal static object InvokeOnControl(object control, object method)
        {
            return ((Control)control).Invoke((Delegate)method);
        }

        internal static object GetUserAreaFunctions()
        {
            return UserAreaFunctions.Instance;
        }

        internal static void SetNeedTraceRequests(object functions, bool value)
        {
            ((UserAreaFunctions)functions).NeedTraceRequests = value;
        }

        internal static void InvokeProgramHandler()
        {
            Program.CtfwHGFLcL();
        }

        /// <summary>
        /// Shows a modal DevExpress message box and returns the DialogResult of the button the user
        /// pressed.
        /// </summary>
        internal static DialogResult ShowMessage(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return XtraMessageBox.Show((string)text, (string)caption, buttons, icon);
        }

        internal static void CloseForm(object form)
        {
            ((Form)form).Close();
        }

        internal static bool IsExtInstallInstruction()
        {
            return Program.ExtInstallInstruction;
        }

        internal static object GetCurrentDomain()
        {
            return AppDomain.CurrentDomain;
        }

        internal static object GetBaseDirectory(object domain)
        {
            return ((AppDomain)domain).BaseDirectory;
        }

        /// <summary>
        /// The string + operator treats null as empty, so a null and "x" give "x".
        /// </summary>
        internal static object ConcatStrings(object first, object second)
        {
            return (string)first + (string)second;
        }

        /// <summary>
        /// Assembly.LoadFile needs an absolute path, so callers combine the base directory with a
        /// file name, for example through ConcatStrings.
        /// </summary>
        internal static object LoadAssemblyFile(object path)
        {
            return Assembly.LoadFile((string)path);
        }

        internal static void WriteLogWithStatus(object message, Logger.MessageStatus status)
        {
            Logger.Write((string)message, status);
        }

        internal static Type InitLoader()
        {
            return Instructions.Loader.Init();
        }

        internal static object GetAssemblyOfType(Type type)
        {
            return Assembly.GetAssembly(type);
        }

        /// <summary>
        /// string.Concat(object, object) calls ToString on each argument and treats null as empty,
        /// so non-string values such as numbers can be joined.
        /// </summary>
        internal static object ConcatObjects(object first, object second)
        {
            return string.Concat(first, second);
        }

        /// <summary>
        /// Because both values are cast to string, the comparison is by value and not by reference.
        /// The same holds for StringsEqual.
        /// </summary>
        internal static bool StringsDiffer(object first, object second)
        {
            return (string)first != (string)second;
        }

        /// <summary>
        /// Activator.CreateInstance(Type) needs a public parameterless constructor on the type, for
        /// example the type returned by InitLoader.
        /// </summary>
        internal static object CreateInstance(Type type)
        {
            return Activator.CreateInstance(type);
        }

        internal static object GetLocalization()
        {
            return UserAreaFunctions.UserAreaLocalization.Localization;
        }

        internal static bool IsNullOrEmpty(object value)
        {
            return string.IsNullOrEmpty((string)value);
        }

        internal static object GetLocale(object description)
        {
            return ((ProductDescription)description).Locale;
        }

        /// <summary>
        /// Writes a static property, so the new localization is seen by every later reader in the
        /// process.
        /// </summary>
        internal static void SetLocalization(object localization)
        {
            UserAreaFunctions.UserAreaLocalization.Localization = (string)localization;
        }

        internal static object GetProductDescription(object instruction)
        {
            return ((IProductInstallInstruction)instruction).ProductDescription;
        }

        internal static object GetProductName(object description)
        {
            return ((ProductDescription)description).Name;
        }

        internal static DateTime GetBuildDate(object description)
        {
            return ((ProductDescription)description).BuildDate;
        }

        internal static object GetManufacturer(object description)
        {
            return ((ProductDescription)description).Manufacturer;
        }

        internal static object GetAppSettings()
        {
            return AppSettings.Instance;
        }

        internal static bool IsUninstall(object settings)
        {
            return ((AppSettings)settings).Uninstall;
        }

        /// <summary>
        /// string.Format throws FormatException if the format refers to a placeholder beyond {2},
        /// such as {3}. FormatOne allows only {0} in the same way.
        /// </summary>
        internal static object FormatThree(object format, object arg0, object arg1, object arg2)
        {
            return string.Format((string)format, arg0, arg1, arg2);
        }

        internal static void SetInstructionStatus(object instruction, ProductInstructionStatusEnum status)
        {
            ((IProductInstallInstruction)instruction).Status = status;
        }

        internal static object FormatOne(object format, object arg0)
        {
            return string.Format((string)format, arg0);
        }

        internal static int GetDescriptionCount(object descriptions)
        {
            return ((List<ProductDescription>)descriptions).Count;
        }

        internal static object GetProductVersion(object description)
        {
            return ((ProductDescription)description).Version;
        }

        /// <summary>
        /// The comparison itself is done by f7o2iT3GxW on the two strings.
        /// </summary>
        internal static int CompareVersionStrings(object first, object second)
        {
            return InstallerWizardForm.f7o2iT3GxW((string)first, (string)second);
        }

        /// <summary>
        /// DateTime equality compares only Ticks, so two build dates with the same ticks but
        /// different Kind values count as equal.
        /// </summary>
        internal static bool DatesEqual(DateTime first, DateTime second)
        {
            return first == second;
        }

        internal static object GetInstructionProcessor(object instruction)
        {
            return ((IProductInstallInstruction)instruction).InstructionProcessor;
        }

        /// <summary>
        /// The processor object must be an InstallerWizardForm, as returned by
        /// GetInstructionProcessor for instructions handled by this form; any other processor type
        /// throws on the cast.
        /// </summary>
        internal static void SetChosenPath(object processor, object path)
        {
            ((InstallerWizardForm)processor).ChosenPath = (string)path;
        }

        internal static bool StringsEqual(object first, object second)
        {
            return (string)first == (string)second;
        }

        internal static bool StringContains(object text, object value)
        {
            return ((string)text).Contains((string)value);
        }

        /// <summary>
        /// Returns -1 when the value is absent and 0 when the value is empty.
        /// string.IndexOf(string) compares using the current culture.
        /// </summary>
        internal static int StringIndexOf(object text, object value)
        {
            return ((string)text).IndexOf((string)value);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when startIndex plus length passes the end; for
        /// example, "abcdef" with 2 and 3 gives "cde", but 2 and 5 throws.
        /// </summary>
        internal static object Substring(object text, int startIndex, int length)
        {
            return ((string)text).Substring(startIndex, length);
        }

        internal static int StringLength(object text)
        {
            return ((string)text).Length;
        }

        /// <summary>
        /// Version.Equals compares all four components, so 1.0 and 1.0.0 are not equal, because
        /// their Build values are -1 and 0.
        /// </summary>
        internal static bool VersionsEqual(object first, object second)
        {
            return ((Version)first).Equals((Version)second);
        }

        /// <summary>
        /// Compares Version components numerically, so 1.2 is less than 1.10, because the minor
        /// value 2 is less than 10.
        /// </summary>
        internal static int CompareVersions(object first, object second)
        {
            return ((Version)first).CompareTo((Version)second);
        }

        /// <summary>
        /// String.CompareTo is culture-sensitive and character-based, so "1.10" sorts before "1.2".
        /// Use CompareVersions when numeric order is wanted.
        /// </summary>
        internal static int CompareStrings(object first, object second)
        {
            return ((string)first).CompareTo((string)second);
        }

        internal static void SetControlText(object control, object text)
        {
            ((Control)control).Text = (string)text;
        }

        internal static object GetChangingPage(object args)
        {
            return ((WizardPageChangingEventArgs)args).Page;
        }

        internal static object GetControlText(object control)
        {
            return ((Control)control).Text;
        }

        internal static void RefreshFinalReport(object control)
        {
            ((FinalReportControl)control).RefreshResult();
        }

        internal static object GetUpdatedProduct(object instruction)
        {
            return ((IProductInstallInstruction)instruction).UpdatedProduct;
        }

        internal static bool IsOnlyOldInstallerStyleUpdate(object control)
        {
            return ((ProductListControl)control).OnlyOldInstallerStyleUpdate;
        }

        internal static bool IsImportOldSettings(object instruction)
        {
            return ((IProductInstallInstruction)instruction).ImportOldSettings;
        }

        internal static bool IsTermsAgreed(object control)
        {
            return ((TermsOfServicesControl)control).IsAgree;
        }

        internal static object GetPrevPage(object args)
        {
            return ((WizardPageChangedEventArgs)args).PrevPage;
        }

        /// <summary>
        /// Replacing Page in a page-changing handler sends the wizard to a different page than the
        /// one it was heading for. SetChangingCancel stops the move instead.
        /// </summary>
        internal static void SetChangingPage(object args, object page)
        {
            ((WizardPageChangingEventArgs)args).Page = (BaseWizardPage)page;
        }

        internal static void ClearInstructions(object instructions)
        {
            ((List<IProductInstallInstruction>)instructions).Clear();
        }

        internal static void DefineRequirements(object control)
        {
            ((RequirementsControl)control).Define();
        }

        internal static DevExpress.XtraWizard.Direction GetDirection(object args)
        {
            return ((WizardPageChangedEventArgs)args).Direction;
        }

        internal static object GetUserSelectedInstallPath(object control)
        {
            return ((ChoosePathControl)control).UserSelectedInstallPath;
        }

        /// <summary>
        /// Throws IndexOutOfRangeException when the index is negative or at least the string
        /// length.
        /// </summary>
        internal static char GetCharAt(object text, int index)
        {
            return ((string)text)[index];
        }

        internal static bool RegexIsMatch(object regex, object input)
        {
            return ((Regex)regex).IsMatch((string)input);
        }

        /// <summary>
        /// With StringSplitOptions.RemoveEmptyEntries, adjacent separators produce no empty items;
        /// for example, "a;;b" split on ";" gives "a" and "b".
        /// </summary>
        internal static object SplitString(object text, object separators, StringSplitOptions options)
        {
            return ((string)text).Split((string[])separators, options);
        }

        /// <summary>
        /// Returns the free bytes available to the current user, which can be less than the drive's
        /// total free space when quotas apply.
        /// </summary>
        internal static long GetAvailableFreeSpace(object drive)
        {
            return ((DriveInfo)drive).AvailableFreeSpace;
        }

        internal static long GetProductSize(object description)
        {
            return ((ProductDescription)description).ProductSize;
        }

        /// <summary>
        /// Uppercases using the current culture, so the result can depend on the user's locale.
        /// </summary>
        internal static object ToUpper(object text)
        {
            return ((string)text).ToUpper();
        }

        internal static void SetChangingCancel(object args, bool cancel)
        {
            ((WizardPageChangingEventArgs)args).Cancel = cancel;
        }

        /// <summary>
        /// Directory.Exists returns false, rather than throwing, for a null or invalid path or when
        /// access is denied.
        /// </summary>
        internal static bool DirectoryExists(object path)
        {
            return Directory.Exists((string)path);
        }

        /// <summary>
        /// Returns a DirectoryInfo. If the directory already exists, it is left as is, and missing
        /// parent directories are created too.
        /// </summary>
        internal static object CreateDirectory(object path)
        {
            return Directory.CreateDirectory((string)path);
        }

        /// <summary>
        /// maxValue is exclusive, so (1, 10) yields values from 1 to 9. A minValue greater than
        /// maxValue throws ArgumentOutOfRangeException.
        /// </summary>
        internal static int NextRandom(object random, int minValue, int maxValue)
        {
            return ((Random)random).Next(minValue, maxValue);
        }
    }
}
