/*
 * Static helpers each cast an object argument to a Windows Forms, DevExpress or installer type,
 * then set or read one member of it, and each is marked NoInlining so every call stays a separate
 * method. Nested closure classes pair captured values with a back-reference to the form. Their
 * methods push those values onto the form's members when invoked: a page index, progress with
 * operation text, an error message that leads into rollback, and a success or failure outcome.
 * PredicateLambdas holds tests for install instructions and processes, plus static Predicate
 * fields that start out null.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Management;
using System.Threading;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraWizard;
using InstInterface;
using SupportLib;
using SupportLib.Services;
using SD=System.Drawing;
using SWF=System.Windows.Forms;

namespace InstHost
{
  public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
  {
    /// <summary>
    /// A wrong argument type makes the cast throw InvalidCastException, and this holds for every
    /// helper in this group.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetClientSize(object a, SD.Size b)
    {
      ((SWF.Form)a).ClientSize = b;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetFormBorderStyle(object a, SWF.FormBorderStyle b)
    {
      ((SWF.Form)a).FormBorderStyle = b;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetResourceObject(object a, object b)
    {
      // b must be a string or null, and the resource comes back as object, so the caller has to
      // cast it again.
      return ((System.Resources.ResourceManager)a).GetObject((string)b);
    }

    /// <summary>
    /// b must be an Icon or null, because the cast passes null through unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetIcon(object a, object b)
    {
      ((SWF.Form)a).Icon = (SD.Icon)b;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetMaximizeBox(object a, bool b)
    {
      ((SWF.Form)a).MaximizeBox = b;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetName(object a, object b)
    {
      ((SWF.Control)a).Name = (string)b;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetStartPosition(object a, SWF.FormStartPosition b)
    {
      ((SWF.Form)a).StartPosition = b;
    }

    /// <summary>
    /// b must be an EventHandler delegate, and each call adds one more subscription, so calling
    /// this twice makes the handler run twice per Load.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void AddLoadHandler(object a, object b)
    {
      ((SWF.Form)a).Load += (EventHandler)b;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void ResumeControlLayout(object a, bool b)
    {
      ((SWF.Control)a).ResumeLayout(b);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void EndInit(object a)
    {
      ((ISupportInitialize)a).EndInit();
    }

    /// <summary>
    /// This differs from ResumeControlLayout only in casting to XtraForm rather than Control.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void ResumeFormLayout(object a, bool b)
    {
      ((XtraForm)a).ResumeLayout(b);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static bool ContainsMissingRequirements(object a)
    {
      return ((RequirementsControl)a).ContainsMissing;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetLicenseReceived(object a, bool b)
    {
      ((InstallerService)a).LicenseReceived = b;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static bool IsSupportControlInitialized(object a)
    {
      return ((MainSupportControl)a).Initialized;
    }

    [Serializable]
    private sealed class PredicateLambdas
    {
      /// <summary>
      /// Instance is one shared object whose methods can back the static predicate fields below,
      /// which stay null until assigned.
      /// </summary>
      public static readonly PredicateLambdas Instance = new PredicateLambdas();

      public static Predicate<IProductInstallInstruction> FullProductPredicate;

      public static Predicate<IProductInstallInstruction> InstallStatusPredicate;

      public static Predicate<Process> ProcessPredicate;

      internal bool IsFullProduct(IProductInstallInstruction s)
      {
        // A null ProductDescription throws NullReferenceException rather than returning false.
        return s.ProductDescription.ProductType == ProductTypeEnum.Full;
      }

      internal bool IsInstallStatus(IProductInstallInstruction p)
      {
        return p.Status == ProductInstructionStatusEnum.Install;
      }

      internal bool IsMatchingProcess(Process item)
      {
        // Null or empty names are rejected before ToLowerInvariant runs, so the comparison is
        // case-insensitive only on the process-name side.
        return !string.IsNullOrEmpty(item.ProcessName) && item.ProcessName.ToLowerInvariant() == GetString(19352);
      }

      internal static string GetString(int id)
      {
        return jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(id);
      }
    }

    private sealed class PageSelectClosure
    {
      public int index;

      public InstallerWizardForm form;

      internal void SelectNextPage()
      {
        // This selects the page after the captured one, so an index of 2 selects page index 3.
        form.Rx1jHoI4Ig.SelectedPageIndex = index + 1;
      }
    }

    private sealed class ProgressClosure
    {
      public int progressState;

      public string operationName;

      public bool writeToLog;

      public InstallerWizardForm form;

      internal void UpdateProgress()
      {
        form.Kd4gLEJfhc.Progress = progressState;
        form.Kd4gLEJfhc.OperationText = operationName;
        // When writeToLog is set, the log line joins two resource strings with progressState and
        // operationName, for example a state of 40 with a name placed between them.
        if (writeToLog)
        {
          Logger.Write(string.Concat(new object[]
          {
            jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(12292),
            progressState,
            jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(12350),
            operationName
          }));
        }
      }
    }

    private sealed class ErrorClosure
    {
      public string errorMessage;

      public InstallerWizardForm form;

      internal void ShowError()
      {
        // The steps run in order: log the error, show a modal box that blocks until OK, log again,
        // then start the rollback.
        Logger.Write(GetString(12360) + errorMessage, Logger.MessageStatus.Error);
        XtraMessageBox.Show(errorMessage, GetString(1136), SWF.MessageBoxButtons.OK, SWF.MessageBoxIcon.Hand);
        Logger.Write(GetString(12430));
        // RollbackActions runs on a new thread, so it starts only after the dialog closes and does
        // not run on the calling thread.
        new Thread(new ThreadStart(form.Vgwjfuiq1t.RollbackActions)).Start();
      }

      internal static string GetString(int id)
      {
        return jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(id);
      }
    }

    private sealed class CompletionClosure
    {
      public bool isSuccess;

      public InstallerWizardForm form;

      internal void Complete()
      {
        // On success, progress goes to 100 and KuPjProS3l is cleared before the page switch.
        // Uninstall mode adds Vgwjfuiq1t to MsVjWrl7jj and selects the page from FAfj63bsv3, while
        // install mode uses HmZjBnXYbn and FLfjL8Gi8s.
        if (isSuccess)
        {
          Logger.Write(GetString(12504));
          form.Kd4gLEJfhc.Progress = 100;
          form.KuPjProS3l = false;
          if (AppSettings.Instance.Uninstall)
          {
            form.Kd4gLEJfhc.OperationText = GetString(12626);
            form.MsVjWrl7jj.Add(form.Vgwjfuiq1t);
            form.Rx1jHoI4Ig.SelectedPage = form.FAfj63bsv3();
          }
          else
          {
            form.Kd4gLEJfhc.OperationText = GetString(12578);
            form.HmZjBnXYbn.Add(form.Vgwjfuiq1t);
            form.Rx1jHoI4Ig.SelectedPage = form.FLfjL8Gi8s();
          }

          if (Program.TestSystem)
          {
            // In test-system mode the executed command is reset to None after success.
            InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
          }
        }
        else
        {
          // On failure, progress resets to 0 and xwsjnOx5C9 is selected. The operation text
          // depends on the same Uninstall setting as the success path.
          form.KuPjProS3l = false;
          Logger.Write(GetString(12666), Logger.MessageStatus.Error);
          form.Kd4gLEJfhc.Progress = 0;
          form.Kd4gLEJfhc.OperationText = AppSettings.Instance.Uninstall ? GetString(12734) : GetString(4086);
          form.Rx1jHoI4Ig.SelectedPage = (BaseWizardPage)form.xwsjnOx5C9;
        }
      }

      internal static string GetString(int id)
      {
        return jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(id);
      }
    }

    private sealed class ProgressValueClosure
    {
      public int progress;

      public InstallerWizardForm form;

      internal void SetProgress()
      {
        // progress is clamped into 0..100 and the clamped value is written back to the field, so
        // 130 becomes 100 and -5 becomes 0.
        if (progress < 0)
        {
          progress = 0;
        }

        if (progress > 100)
        {
          progress = 100;
        }

        form.lhkgm8bgeC.Progress = progress;
      }
    }

    private sealed partial class TextClosure
    {
      public string text;

      /// <summary>
      /// isDone and errorText stay false and null until something assigns them.
      /// </summary>
      public bool isDone;

      public string errorText;

      public InstallerWizardForm form;
    }
  }
}
