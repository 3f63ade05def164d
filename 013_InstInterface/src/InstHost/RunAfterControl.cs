/*
 * Shows one optional process to run after an installed product's installation as a checkable item,
 * and reports the path of that process if it is checked. ShowList must run after InstalledProduct
 * is set. RunAfterProcessPath reads whatever the user left checked. The constructor listens to
 * installer-service commands and clears every check on NotAllowToRun.
 */
using System;
using InstInterface;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace InstHost
{
    public partial class RunAfterControl : XtraUserControl
    {
        public IProductInstallInstruction InstalledProduct { get; set; }

        public RunAfterControl()
        {
            InitializeComponent();
            SupportLib.Services.InstallerService.OnCommand += (sender, e) =>
            {
                if (e.Command == SupportLib.Services.InstallerServiceCommand.NotAllowToRun)
                    try
                    {
                        // The event may be raised off the UI thread, so the list is changed
                        // through Invoke.
                        Invoke(new MethodInvoker(() =>
                        {
                            for (int i = 0; i < clbRunAfter.Items.Count; i++)
                            {
                                clbRunAfter.Items[i].CheckState = CheckState.Unchecked;
                            }
                        }));

                        // Setting the command back to None after the checks are cleared marks it
                        // as handled.
                        SupportLib.Services.InstallerService.Instance.ExecutedCommand =
                            SupportLib.Services.InstallerServiceCommand.None;

                    }
                    catch (Exception x)
                    {
                        Logger.WriteE(string.Format("RunAfterControl.HandleCommand(): не выполнено: {0}", x));
                    }
            };
        }

        public void ShowList()
        {
            clbRunAfter.Items.Clear();

            RunAfterProcessDesc item = InstalledProduct.GetRunAfterProcess();
            // When the product has no such process, the list stays empty.
            if (item == null)
                return;

            clbRunAfter.Items.Add(item, item.Name, item.Checked ? CheckState.Checked : CheckState.Unchecked, true);
        }

        public string RunAfterProcessPath()
        {
            if (clbRunAfter.CheckedItems.Count == 0)
            {
                return null;
            }
            try
            {
                DevExpress.XtraEditors.Controls.CheckedListBoxItem selectedItem = null;
                // The loop keeps the last checked item. ShowList adds at most one item, so that is
                // the only one.
                foreach (DevExpress.XtraEditors.Controls.CheckedListBoxItem item in clbRunAfter.CheckedItems)
                {
                    selectedItem = item;
                }
                return ((RunAfterProcessDesc)selectedItem.Value).Path;
            }
            catch
            {

            }
            // Reached when the cast or the Path read throws, giving the same null as when nothing
            // is checked.
            return null;
        }
    }
}
