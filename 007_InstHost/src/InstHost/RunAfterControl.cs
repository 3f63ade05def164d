/*
 * Shows at most one post-install process as a checkable item and reports its path when checked.
 * The constructor subscribes to the static InstallerService command event, and a NotAllowToRun
 * command unchecks every item on the UI thread. InstalledProduct must be set before ShowList is
 * called, because ShowList dereferences it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using InstInterface;
using SupportLib.Services;
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;

namespace InstHost
{
    public class RunAfterControl : XtraUserControl
    {
        public InstInterface.IProductInstallInstruction InstalledProduct { get; set; }

        IContainer components;

        CheckedListBoxControl checkedListBoxControl1;

        public RunAfterControl()
        {
            InitializeComponent();

            InstallerService.OnCommand += OnInstallerCommand;
        }

        void OnInstallerCommand(object sender, ServiceCommandArgs e)
        {
            switch (e.Command)
            {
                case InstallerServiceCommand.NotAllowToRun:
                    try
                    {
                        // Invoke runs the uncheck on the control's UI thread, so the command may
                        // be raised from any thread.
                        this.Invoke(new MethodInvoker(UncheckAllItems));

                        // The shared command is reset only after the list is updated; if Invoke
                        // throws, control jumps to the catch and the reset is skipped.
                        InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteE(String.Format("Error when trying to update RunAfter list : {0}", ex));
                    }
                    break;
                default:
                    break;
            }
        }

        public void ShowList()
        {

            RunAfterProcessDesc pp;

            // Clearing first means a null descriptor leaves an empty list, so RunAfterProcessPath
            // then returns null.
            checkedListBoxControl1.Items.Clear();
            pp = InstalledProduct.GetRunAfterProcess();
            if (pp == null)
            {
                return;
            }
            // The descriptor itself is stored as the item value, which RunAfterProcessPath casts
            // back to read Path.
            checkedListBoxControl1.Items.Add(pp, pp.Name, (pp.Checked == true) ? CheckState.Checked :
                    CheckState.Unchecked, true);
        }

        /// <summary>
        /// Если включена одна
        /// </summary>
        public string RunAfterProcessPath()
        {
            if (checkedListBoxControl1.CheckedItems.Count == 0) return null;
            try
            {
                CheckedListBoxItem mark = null;
                // If several items were checked, the loop keeps the last one.
                foreach (CheckedListBoxItem item in checkedListBoxControl1.CheckedItems)
                    mark = item;
                // A value that is not a RunAfterProcessDesc casts to null, and the resulting
                // exception is swallowed so the method returns null.
                return (mark.Value as RunAfterProcessDesc).Path;
            }
            catch
            {
            }
            return null;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.checkedListBoxControl1 = new DevExpress.XtraEditors.CheckedListBoxControl();
            ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // checkedListBoxControl1
            // 
            this.checkedListBoxControl1.Appearance.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.checkedListBoxControl1.Appearance.Options.UseFont = true;
            this.checkedListBoxControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.checkedListBoxControl1.CheckOnClick = true;
            this.checkedListBoxControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkedListBoxControl1.HotTrackItems = true;
            this.checkedListBoxControl1.HotTrackSelectMode = DevExpress.XtraEditors.HotTrackSelectMode.SelectItemOnHotTrackEx;
            this.checkedListBoxControl1.ItemHeight = 24;
            this.checkedListBoxControl1.Location = new Point(0, 0);
            this.checkedListBoxControl1.Name = "checkedListBoxControl1";
            this.checkedListBoxControl1.SelectionMode = SelectionMode.None;
            this.checkedListBoxControl1.Size = new Size(476, 243);
            this.checkedListBoxControl1.TabIndex = 3;
            // 
            // RunAfterControl
            // 
            this.AutoScaleDimensions = new SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkedListBoxControl1);
            this.Name = "RunAfterControl";
            this.Size = new Size(476, 243);
            ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl1)).EndInit();
            this.ResumeLayout(false);
        }
        void UncheckAllItems()
        {
            for (int i = 0; i < checkedListBoxControl1.Items.Count; i++)
            {
                this.checkedListBoxControl1.Items[i].CheckState = System.Windows.Forms.CheckState.Unchecked;
            }
        }
    }
}
