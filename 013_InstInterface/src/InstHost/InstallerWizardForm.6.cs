/*
 * Wizard page handlers decide when the Back and Next buttons are enabled, based on licence
 * agreement, product selection, the presence of a product licence and a readiness flag. Below them
 * sit static helpers that each take plain object arguments, cast them to a concrete wizard,
 * control, product or string type, and forward to one property, method or library call. Because of
 * this, a wrong argument type surfaces as an InvalidCastException inside the helper, not at the
 * call site. The handlers themselves use these helpers to reach the wizard pages, the installer
 * service singleton and the logger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using InstInterface;
using SupportLib.Services;
using SupportLib;

namespace InstHost
{
	public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void documentationWizardPage_PageValidating(object sender, EventArgs e)
		{
			// GetSelectedPage is read once for the null check and again for the update, because
			// SetAllowNext would dereference a null page. The update enables Next only while
			// NFyx9TgghD reports IsAgree.
			if (GetSelectedPage(this.sEnaDdE5es) != null)
			{
				SetAllowNext(GetSelectedPage(this.sEnaDdE5es), this.NFyx9TgghD.IsAgree);
			}
		}

		/// <summary>
		/// Forwards to WWXajQlwJF with null for both sender and event data, so that method receives
		/// neither.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void wizardControl1_Cancel()
		{
			this.WWXajQlwJF(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void productListControl_ProductChosen()
		{
			// Next on eF9xFfswbO follows the count returned for ProductsSelected: zero keeps it
			// disabled, and one or more enables it.
			SetAllowNext(this.eF9xFfswbO, AVYnWu7rSUu0vTgm36K(this.fQcxTJQ1k9.ProductsSelected) > 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void chooseProduct_PageValidating()
		{
			// Back is re-enabled unconditionally, while Next depends on the negated result of
			// akOvEShRDgZNO23lWZ8 for D5Zx1ZlbV9.
			SetAllowBack(this.glnayMm95m, true);
			SetAllowNext(this.glnayMm95m, !akOvEShRDgZNO23lWZ8(this.D5Zx1ZlbV9));
			// When ContainsMissing is true, the method stops after updating the buttons, so no
			// page is chosen and nothing is logged.
			if (this.D5Zx1ZlbV9.ContainsMissing)
			{
				return;
			}
			// The page handed to ciSlMe7Y8RCNWkQGSMf together with sEnaDdE5es is HcPxaH95Qv when
			// KBVaau7uJi returns true, and otherwise the page returned by c7eauduE8D.
			ciSlMe7Y8RCNWkQGSMf(this.sEnaDdE5es, KBVaau7uJi() ? this.HcPxaH95Qv : c7eauduE8D());
			// The log text joins two stored strings, with the second picked by the same negated
			// akOvEShRDgZNO23lWZ8 result that drives Next. The log status is picked from a fresh
			// read of ContainsMissing.
			LogWriteWithStatus(ConcatTwo(GetProtectedString(11720), (!akOvEShRDgZNO23lWZ8(this.D5Zx1ZlbV9)) ? GetProtectedString(11754) : GetProtectedString(11748)), (!this.D5Zx1ZlbV9.ContainsMissing) ? Logger.MessageStatus.Info : Logger.MessageStatus.Error);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LicensingTermsControls_IsAgreeChanged()
		{
			// Recomputes Next for eF9xFfswbO from the selected-product count, the same way
			// productListControl_ProductChosen does; IsAgree itself is not read here.
			SetAllowNext(this.eF9xFfswbO, AVYnWu7rSUu0vTgm36K(this.fQcxTJQ1k9.ProductsSelected) > 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void licenseKeyWizardPage_PageValidating()
		{
			SetAllowBack(this.bOIxRe6anp, true);
			// Next stays disabled until nKNxQ3qDGh holds a non-null ProductLicense.
			SetAllowNext(this.bOIxRe6anp, this.nKNxQ3qDGh.ProductLicense != null);
			// Only under Program.TestSystem is the service command cleared and LicenseReceived set
			// on the InstallerService singleton, which is cast to its concrete type for that
			// property.
			if (GetTestSystem())
			{
				SetExecutedCommand(GetInstallerService(), InstallerServiceCommand.None);
				((InstallerService)GetInstallerService()).LicenseReceived = true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void prepareToUpdate_PageValidating()
		{
			// Polls Initialized every 200 ms on the calling thread with no time limit, so this
			// handler does not return until the flag turns true.
			while (!this.nKNxQ3qDGh.Initialized)
			{
				SleepMilliseconds(200);
			}
			// Runs only after the wait above, so the command reset never happens before nKNxQ3qDGh
			// reports Initialized.
			SetExecutedCommand(GetInstallerService(), InstallerServiceCommand.None);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReturnTrue()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReturnFalse()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeRuntimeInitializer()
		{
			kkF2D6YlL5QcKs564V.bAXgK38xc3P5XOMitY.surfyW9z3GIWl();
		}

		/// <summary>
		/// The += combines obj2 into the CancelClick invocation list; obj2 must be a
		/// CancelEventHandler or the cast throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddCancelClickHandler(object obj,object obj2)
		{
			((WizardControl)obj).CancelClick += (CancelEventHandler)obj2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAllowBack(object obj,bool flag)
		{
			((BaseWizardPage)obj).AllowBack = flag;
		}

		/// <summary>
		/// Setting AllowNext on a null page throws NullReferenceException, which is why callers
		/// check the selected page first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAllowNext(object obj,bool flag)
		{
			((BaseWizardPage)obj).AllowNext = flag;
		}

		/// <summary>
		/// obj2 must be a plain EventHandler delegate for the cast to succeed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddIsAgreeChangedHandler(object obj,object obj2)
		{
			((TermsOfServicesControl)obj).IsAgreeChanged += (EventHandler)obj2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAllowCancel(object obj,bool flag)
		{
			((BaseWizardPage)obj).AllowCancel = flag;
		}

		/// <summary>
		/// A null obj2 passes the interface cast and is stored as is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetProductLoaded(object obj,object obj2)
		{
			((ProductListControl)obj).ProductLoaded = (IProductInstallInstruction)obj2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogWrite(object obj)
		{
			Logger.Write((string)obj);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static InstallerServiceCommand GetServiceCommand(object obj)
		{
			return ((ServiceCommandArgs)obj).Command;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetWizardPages(object obj)
		{
			// Returned as object; GetPageIndex casts it back to WizardPageCollection to look up a
			// page's position.
			return ((WizardControl)obj).Pages;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectedPage(object obj)
		{
			return ((WizardControl)obj).SelectedPage;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetPageIndex(object obj,object obj2)
		{
			return ((WizardPageCollection)obj).IndexOf((BaseWizardPage)obj2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object InvokeOnControl(object obj,object obj2)
		{
			// Control.Invoke runs the delegate synchronously on the thread that owns the control's
			// handle and returns the delegate's return value.
			return ((Control)obj).Invoke((Delegate)obj2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProtectedString(int num)
		{
			// Looks a text up by its numeric key; chooseProduct_PageValidating builds its log
			// message from three such keys.
			return hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(num);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogWriteError(object obj)
		{
			Logger.WriteE((string)obj);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SleepMilliseconds(int num)
		{
			// Blocks the current thread; on the UI thread the window does not repaint during the
			// wait.
			Thread.Sleep(num);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsInDesignMode(object obj)
		{
			// DesignMode is true while the form is hosted by a designer rather than running.
			return ((InstallerWizardForm)obj).DesignMode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUserAreaFunctions()
		{
			return UserAreaFunctions.Instance;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetNeedTraceRequests()
		{
			return Program.NeedTraceRequests;
		}

		/// <summary>
		/// Together with GetNeedTraceRequests, this can copy the flag from Program onto the
		/// UserAreaFunctions instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetNeedTraceRequests(object obj,bool flag)
		{
			((UserAreaFunctions)obj).NeedTraceRequests = flag;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeProgramRoutine()
		{
			Program.gYDFuF9D87();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowMessageBox(object obj,object obj2,MessageBoxButtons messageBoxButtons,MessageBoxIcon messageBoxIcon)
		{
			// obj is the message text and obj2 the caption, in the order XtraMessageBox.Show
			// expects.
			return XtraMessageBox.Show((string)obj, (string)obj2, messageBoxButtons, messageBoxIcon);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetExtInstallInstruction()
		{
			return Program.ExtInstallInstruction;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBaseDirectory(object o)
		{
			return ((AppDomain)o).BaseDirectory;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatTwo(object obj,object obj2)
		{
			// Both arguments are cast to string first, so a non-string argument throws; a null
			// operand contributes nothing, for example "a" + null gives "a".
			return (string)obj + (string)obj2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogWriteWithStatus(object obj,Logger.MessageStatus messageStatus)
		{
			Logger.Write((string)obj, messageStatus);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type InitInstructionsLoader()
		{
			// Returns a Type, which GetAssemblyOfType or CreateInstanceOf can then consume.
			return Instructions.Loader.Init();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAssemblyOfType(Type type)
		{
			return Assembly.GetAssembly(type);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatObjects(object obj,object obj2)
		{
			// Unlike ConcatTwo, string.Concat accepts any objects and uses ToString, treating null
			// as empty; for example "v" and 3 give "v3".
			return string.Concat(obj, obj2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatThree(object obj,object obj2,object obj3)
		{
			return (string)obj + (string)obj2 + (string)obj3;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateInstanceOf(Type type)
		{
			// Activator.CreateInstance needs a public parameterless constructor on the type and
			// throws MissingMethodException without one.
			return Activator.CreateInstance(type);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLocalization()
		{
			return UserAreaFunctions.UserAreaLocalization.Localization;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsNullOrEmptyString(object o)
		{
			return string.IsNullOrEmpty((string)o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProductDescription(object o)
		{
			return ((IProductInstallInstruction)o).ProductDescription;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLocale(object o)
		{
			return ((ProductDescription)o).Locale;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLocalization(object o)
		{
			// Writes the static Localization setting that GetLocalization reads back.
			UserAreaFunctions.UserAreaLocalization.Localization = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProductName(object o)
		{
			return ((ProductDescription)o).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime GetBuildDate(object o)
		{
			return ((ProductDescription)o).BuildDate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatThree(object obj,object obj2,object obj3,object obj4)
		{
			// obj is the format string and may use the placeholders {0} to {2}; for example "{0}
			// {1}" with "A", "B" and any third value gives "A B", while a {3} placeholder throws
			// FormatException.
			return string.Format((string)obj, obj2, obj3, obj4);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProductVersion(object obj)
		{
			return ((ProductDescription)obj).Version;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAppSettings()
		{
			return AppSettings.Instance;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetInstructionStatus(object obj,ProductInstructionStatusEnum productInstructionStatusEnum)
		{
			((IProductInstallInstruction)obj).Status = productInstructionStatusEnum;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatOne(object obj,object obj2)
		{
			return string.Format((string)obj, obj2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CompareStrings(object obj,object obj2)
		{
			// Forwards the two strings to CViaUlWBr2 after casting them.
			return CViaUlWBr2((string)obj, (string)obj2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool DatesEqual(DateTime dateTime,DateTime dateTime2)
		{
			// DateTime equality compares ticks only and ignores Kind, so a local and a UTC value
			// with the same ticks count as equal.
			return dateTime == dateTime2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetInstallDir(object o)
		{
			return ((ProductDescription)o).InstallDir;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetInstructionProcessor(object o)
		{
			return ((IProductInstallInstruction)o).InstructionProcessor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetChosenPath(object o,object o2)
		{
			((IProductInstallInstructionProcessor)o).ChosenPath = (string)o2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringsEqual(object obj,object obj2)
		{
			// String == is an ordinal, null-tolerant comparison: two nulls are equal, and null
			// never equals a non-null string.
			return (string)obj == (string)obj2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringContains(object obj,object obj2)
		{
			// Contains is ordinal and throws ArgumentNullException if obj2 is null.
			return ((string)obj).Contains((string)obj2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int StringIndexOf(object obj,object obj2)
		{
			// IndexOf with a string argument uses the current culture and returns -1 when obj2 is
			// not found.
			return ((string)obj).IndexOf((string)obj2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object StringSubstring(object obj,int num,int num2)
		{
			// Takes num2 characters starting at num, so "abcdef" with 2 and 3 gives "cde"; a range
			// past the end throws ArgumentOutOfRangeException.
			return ((string)obj).Substring(num, num2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int StringLength(object obj)
		{
			return ((string)obj).Length;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool VersionsEqual(object obj,object obj2)
		{
			return ((Version)obj).Equals((Version)obj2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CompareVersions(object obj,object obj2)
		{
			// Version components are compared numerically, so 1.2 is less than 1.10; a null obj2
			// compares as smaller and gives 1.
			return ((Version)obj).CompareTo((Version)obj2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringsDiffer(object o,object o2)
		{
			return (string)o != (string)o2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int StringCompareTo(object obj,object obj2)
		{
			// CompareTo uses the current culture; a null obj2 sorts first, so the result is 1.
			return ((string)obj).CompareTo((string)obj2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetUninstall(object obj)
		{
			return ((AppSettings)obj).Uninstall;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlText(object obj,object obj2)
		{
			((Control)obj).Text = ((string)obj2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetChangingPage(object obj)
		{
			// Page is the page the wizard is about to show; SetChangingPage replaces it to send
			// the wizard elsewhere.
			return ((WizardPageChangingEventArgs)obj).Page;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetControlText(object obj)
		{
			return ((Control)obj).Text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RefreshFinalReport(object o)
		{
			((FinalReportControl)o).RefreshResult();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RefreshProductList(object o)
		{
			((ProductListControl)o).RefreshList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUpdatedProduct(object o)
		{
			return ((IProductInstallInstruction)o).UpdatedProduct;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetOnlyOldInstallerStyleUpdate(object o)
		{
			return ((ProductListControl)o).OnlyOldInstallerStyleUpdate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetImportOldSettings(object o)
		{
			return ((IProductInstallInstruction)o).ImportOldSettings;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowMessageBoxWithDefault(object obj,object obj2,MessageBoxButtons messageBoxButtons,MessageBoxIcon messageBoxIcon,MessageBoxDefaultButton messageBoxDefaultButton)
		{
			// Same as ShowMessageBox, plus which button has focus when the box opens.
			return XtraMessageBox.Show((string)obj, (string)obj2, messageBoxButtons, messageBoxIcon, messageBoxDefaultButton);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetOldInstallerProduct(object o)
		{
			return ((ProductListControl)o).OldInstallerProduct;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetUpdatedProduct(object obj,object obj2)
		{
			((IProductInstallInstruction)obj).UpdatedProduct = (ProductDescription)obj2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetIsAgree(object o)
		{
			return ((TermsOfServicesControl)o).IsAgree;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetTestSystem()
		{
			return Program.TestSystem;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetInstallerService()
		{
			return InstallerService.Instance;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetExecutedCommand(object obj,InstallerServiceCommand installerServiceCommand)
		{
			((InstallerService)obj).ExecutedCommand = installerServiceCommand;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Direction GetDirection(object obj)
		{
			// Direction reports whether the page change that just happened went forwards or
			// backwards.
			return ((WizardPageChangedEventArgs)obj).Direction;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetChangingPage(object obj,object obj2)
		{
			((WizardPageChangingEventArgs)obj).Page = (BaseWizardPage)obj2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearInstructions(object o)
		{
			((List<IProductInstallInstruction>)o).Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPrevPage(object obj)
		{
			return ((WizardPageChangedEventArgs)obj).PrevPage;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DefineRequirements(object obj)
		{
			((RequirementsControl)obj).Define();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUserSelectedInstallPath(object obj)
		{
			return ((ChoosePathControl)obj).UserSelectedInstallPath;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static char GetCharAt(object obj,int num)
		{
			// An index outside 0 to Length-1 throws IndexOutOfRangeException.
			return ((string)obj)[num];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool RegexIsMatch(object obj,object obj2)
		{
			// obj is the compiled pattern and obj2 the input text; a null input throws
			// ArgumentNullException.
			return ((System.Text.RegularExpressions.Regex)obj).IsMatch((string)obj2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long GetProductSize(object obj)
		{
			return ((ProductDescription)obj).ProductSize;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToUpperString(object obj)
		{
			// ToUpper uses the current culture's casing rules.
			return ((string)obj).ToUpper();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool DirectoryExists(object obj)
		{
			// Returns false rather than throwing for null, empty or inaccessible paths.
			return System.IO.Directory.Exists((string)obj);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateDirectoryAt(object obj)
		{
			// Creates any missing parent folders too, and succeeds without change when the
			// directory already exists.
			return System.IO.Directory.CreateDirectory((string)obj);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int NextRandom(object obj,int num,int num2)
		{
			// num is inclusive and num2 exclusive, so 1 and 4 give 1, 2 or 3; num greater than
			// num2 throws ArgumentOutOfRangeException.
			return ((Random)obj).Next(num, num2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatThreeObjects(object obj,object obj2,object obj3)
		{
			return string.Concat(obj, obj2, obj3);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DeleteFile(object o)
		{
			// A file that does not exist is not an error for File.Delete.
			System.IO.File.Delete((string)o);
		}
	}
}
