/*
 * Shows the installed product's run-after process as one checkable item and reports its path while
 * the user leaves it checked. ShowList fills the list from InstalledProduct, so that property must
 * be set first. RunAfterProcessPath then reads the check state. A NotAllowToRun command from the
 * installer service clears every check, after which RunAfterProcessPath returns null.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using InstInterface;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils;
using System.Drawing;

namespace InstHost
{
    public class RunAfterControl : XtraUserControl
    {
        #region Private

        private IProductInstallInstruction _installedProduct = null;

        #endregion

        #region Public

        public IProductInstallInstruction InstalledProduct
        {
            get { return _installedProduct; }
            set { _installedProduct = value; }
        }

        public RunAfterControl()
        {
            InitializeComponent();
            SupportLib.Services.InstallerService.OnCommand += new EventHandler<SupportLib.Services.ServiceCommandArgs>(InstallerService_OnCommand);
        }

        /// <summary>
        /// Only NotAllowToRun is acted on. The checks are cleared through Invoke so the list is
        /// changed on the UI thread. The service's executed command is then reset to None. Any
        /// exception is logged rather than thrown.
        /// </summary>
        void InstallerService_OnCommand(object sender, SupportLib.Services.ServiceCommandArgs e)
        {
            switch (e.Command)
            {
                case SupportLib.Services.InstallerServiceCommand.NotAllowToRun:
                    try
                    {
                        this.Invoke(new MethodInvoker(UnCheckList));
                        SupportLib.Services.InstallerService.Instance.ExecutedCommand = SupportLib.Services.InstallerServiceCommand.None;
                    }
                    catch (Exception ex) { Logger.WriteE(String.Format(@"{0}", ex)); }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Clearing first keeps repeated calls from stacking items. A null description leaves the
        /// list empty; otherwise exactly one item is added, checked according to its Checked flag.
        /// </summary>
        public void ShowList()
        {
            checkedListItems.Items.Clear();
            RunAfterProcessDesc desc = InstalledProduct.GetRunAfterProcess();
            if (desc == null) return;
            checkedListItems.Items.Add(desc, desc.Name, desc.Checked ? CheckState.Checked : CheckState.Unchecked, true);
        }

        public string RunAfterProcessPath()
        {
            if (checkedListItems.CheckedItems.Count == 0) return null;
            try
            {
                // The loop keeps the last checked item. If its Value is not a RunAfterProcessDesc,
                // the resulting exception is swallowed and null is returned.
                CheckedListBoxItem item = null;
                foreach (CheckedListBoxItem i in checkedListItems.CheckedItems)
                    item = i;
                return (item.Value as RunAfterProcessDesc).Path;
            }
            catch { }
            return null;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkedListItems = new DevExpress.XtraEditors.CheckedListBoxControl();
            ((System.ComponentModel.ISupportInitialize)(checkedListItems)).BeginInit();
            this.SuspendLayout();
            // 
            // checkedListItems
            // 
            this.checkedListItems.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkedListItems.Appearance.Options.UseFont = true;
            this.checkedListItems.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.checkedListItems.CheckOnClick = true;
            this.checkedListItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkedListItems.HotTrackItems = true;
            this.checkedListItems.HotTrackSelectMode = DevExpress.XtraEditors.HotTrackSelectMode.SelectItemOnHotTrackEx;
            this.checkedListItems.ItemHeight = 24;
            this.checkedListItems.Location = new System.Drawing.Point(0, 0);
            this.checkedListItems.Name = "checkedListItems";
            this.checkedListItems.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.checkedListItems.Size = new System.Drawing.Size(476, 243);
            this.checkedListItems.TabIndex = 3;
            // 
            // RunAfterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkedListItems);
            this.Name = "RunAfterControl";
            this.Size = new System.Drawing.Size(476, 243);
            ((System.ComponentModel.ISupportInitialize)(checkedListItems)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Unchecks every item, so a later RunAfterProcessPath call returns null.
        /// </summary>
        private void UnCheckList()
        {
            for (int i = 0; i < this.checkedListItems.Items.Count; i++)
                this.checkedListItems.Items[i].CheckState = CheckState.Unchecked;
        }

        private System.ComponentModel.IContainer components = null;

        private CheckedListBoxControl checkedListItems;

    }
}
