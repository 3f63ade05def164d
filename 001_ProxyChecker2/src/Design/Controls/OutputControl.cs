/*
 * Shows one selectable tile per output task in GlobalManager.ProxiesProvider.Tasks inside a
 * scrolling flow panel, and lets the user pick a new task type, edit a task or delete one.
 * RefreshList reconciles the tiles with that collection while locking it, and DeleteSelected takes
 * the same lock when it removes a task. Mouse handlers attached in AddToView track hover state and
 * keep a single selection, and a double-click opens the edit dialog. Deleting changes only the
 * task collection, so the tile disappears on the next RefreshList.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using ProxyChecker2.Design.Controls.OutputTaskControls;
using ProxyChecker2.Interfaces;
using ProxyChecker2.Managers;
using ProxyChecker2.OutputTasks;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Controls
{
    public class OutputControl : XtraUserControl
    {
        private IContainer components;
        private FlowLayoutPanel panelViewTasks;

        public OutputControl()
        {
            InitializeComponent();

            // Uses the skin's "Paint High" palette colour as background when the lookup yields a
            // palette containing it; otherwise the default BackColor stays, and the transparent
            // panel lets the chosen colour show through.
            SvgPalette svgPalette = CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default)?.CustomSvgPalettes[DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveSvgPaletteName];
            if (svgPalette?["Paint High"] != null)
                BackColor = svgPalette["Paint High"].Value;

            // Clicking empty panel space outside any tile clears the selection.
            panelViewTasks.Click += OutputControl_Click;
        }

        private void OutputControl_Click(object sender, EventArgs e)
        {
            // The cast in this foreach, and in the other loops over panelViewTasks.Controls,
            // relies on the panel holding only OutputTaskViewControl tiles, which is all AddToView
            // puts there.
            foreach (OutputTaskViewControl viewControl in panelViewTasks.Controls)
            {
                viewControl.IsSelected = false;
            }
        }

        /// <summary>
        /// Changes panel children, so it must run on the UI thread. The first pass adds a tile for
        /// each task that has none, matching by reference. The second removes tiles whose task has
        /// left the collection, and every tile is then invalidated so changed task state is
        /// redrawn. Example: tasks {A, B} with tiles {B, C} become {B, C, A} and then {B, A}, since
        /// new tiles are appended.
        /// </summary>
        public void RefreshList()
        {
            IProxyProvider proxyProvider = GlobalManager.ProxiesProvider;
            lock (proxyProvider.Tasks)
            {
                foreach (OutputTask task in proxyProvider.Tasks)
                {
                    if (IsTaskEntryInView(task))
                        continue;
                    AddToView(new OutputTaskViewControl(task));
                }
            }

            if (panelViewTasks.Controls.Count > 0)
            {
                lock (proxyProvider.Tasks)
                {
                    // Walking backwards keeps the remaining indices valid while tiles are removed.
                    for (int i = panelViewTasks.Controls.Count - 1; i >= 0; i--)
                    {
                        OutputTaskViewControl viewControl = (OutputTaskViewControl)panelViewTasks.Controls[i];
                        if (!IsTaskViewEntryInTasks(viewControl))
                            RemoveFromView(viewControl);
                    }
                }
            }

            foreach (Control viewControl in panelViewTasks.Controls)
            {
                viewControl.Invalidate();
            }
        }

        private bool IsTaskEntryInView(OutputTask task)
        {
            foreach (OutputTaskViewControl viewControl in panelViewTasks.Controls)
            {
                if (task == viewControl.Task)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Enumerates the shared task collection without taking the lock itself; its only caller
        /// invokes it inside RefreshList's lock.
        /// </summary>
        private static bool IsTaskViewEntryInTasks(OutputTaskViewControl taskViewControl)
        {
            foreach (OutputTask task in GlobalManager.ProxiesProvider.Tasks)
            {
                if (task == taskViewControl.Task)
                    return true;
            }
            return false;
        }

        private void AddToView(OutputTaskViewControl control)
        {
            panelViewTasks.Controls.Add(control);

            control.MouseEnter += Control_MouseEnter;
            control.MouseLeave += Control_MouseLeave;
            control.MouseClick += Control_MouseClick;
            control.MouseDoubleClick += Control_MouseDoubleClick;
            
        }
        /// <summary>
        /// Detaches the same four handlers that AddToView attaches, so a removed tile no longer
        /// drives hover, selection or editing.
        /// </summary>
        private void RemoveFromView(OutputTaskViewControl control)
        {
            panelViewTasks.Controls.Remove(control);

            control.MouseEnter -= Control_MouseEnter;
            control.MouseLeave -= Control_MouseLeave;
            control.MouseClick -= Control_MouseClick;
            control.MouseDoubleClick -= Control_MouseDoubleClick;
        }

        /// <summary>
        /// Keeps at most one tile selected: selecting a tile clears all the others, while
        /// deselecting changes only that tile.
        /// </summary>
        private void SelectViewControl(OutputTaskViewControl viewControl, bool isSelect)
        {
            viewControl.IsSelected = isSelect;
            if (viewControl.IsSelected)
                foreach (OutputTaskViewControl control in panelViewTasks.Controls)
                {
                    if (control != viewControl)
                        control.IsSelected = false;
                }
        }

        private void Control_MouseEnter(object sender, EventArgs e)
        {
            if (!(sender is OutputTaskViewControl viewControl))
                return;
            viewControl.IsHover = true;
        }
        private void Control_MouseLeave(object sender, EventArgs e)
        {
            if (!(sender is OutputTaskViewControl viewControl))
                return;
            viewControl.IsHover = false;
        }
        /// <summary>
        /// A single click toggles the tile's selection.
        /// </summary>
        private void Control_MouseClick(object sender, EventArgs e)
        {
            if (!(sender is OutputTaskViewControl control))
                return;
            SelectViewControl(control, !control.IsSelected);
        }
        /// <summary>
        /// Double-click forces the tile selected, which deselects the rest, so EditSelected opens
        /// this tile's task.
        /// </summary>
        private void Control_MouseDoubleClick(object sender, EventArgs e)
        {
            if (!(sender is OutputTaskViewControl control))
                return;
            SelectViewControl(control, true);
            EditSelected();
        }

        /// <summary>
        /// Shows the type selector modally and acts on the choice afterwards. Closing with no
        /// choice returns at once. HDD, Localhost and FTP each show the same Yes/No message box,
        /// pass Program.URLPRODUCTPAGE to Process.Start on Yes, and return without creating a task.
        /// </summary>
        public void AddNewTask()
        {
            OutputTaskSelectorDialog dialog = new OutputTaskSelectorDialog();
            dialog.ShowDialog();

            if(dialog.SelectedType == OutputTaskSelectorDialog.SelectedTypeEnum.None) return;

            if (dialog.SelectedType == OutputTaskSelectorDialog.SelectedTypeEnum.HDD)
            {
                var result = XtraMessageBox.Show("Эта функция недоступна в Demo-версии. Перейти на страницу продукта для покупки?", 
                    ProxyChecker2StringResources.ошибка,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes)
                    Process.Start(Program.URLPRODUCTPAGE);
                return;
            }
            if (dialog.SelectedType == OutputTaskSelectorDialog.SelectedTypeEnum.Localhost)
            {
                var result = XtraMessageBox.Show("Эта функция недоступна в Demo-версии. Перейти на страницу продукта для покупки?", 
                    ProxyChecker2StringResources.ошибка,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes)
                    Process.Start(Program.URLPRODUCTPAGE);
                return;
            }
            if (dialog.SelectedType == OutputTaskSelectorDialog.SelectedTypeEnum.FTP)
            {
                var result = XtraMessageBox.Show("Эта функция недоступна в Demo-версии. Перейти на страницу продукта для покупки?", 
                    ProxyChecker2StringResources.ошибка,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes)
                    Process.Start(Program.URLPRODUCTPAGE);
                return;
            }
        }

        /// <summary>
        /// Acts only on the first selected tile. Its task is removed from the shared collection
        /// under the same lock RefreshList uses, and a localhost task is also unbound by its
        /// RuleName.
        /// </summary>
        public void DeleteSelected()
        {
            for (int i = 0; i < panelViewTasks.Controls.Count; i++)
            {
                OutputTaskViewControl control = (OutputTaskViewControl)panelViewTasks.Controls[i];
                if (!control.IsSelected)
                    continue;

                lock (GlobalManager.ProxiesProvider.Tasks)
                {
                    GlobalManager.ProxiesProvider.Tasks.Remove(control.Task);
                }

                if (!(control.Task is OutputTaskLocalhost localhost))
                    break;
                localhost.Unbind(control.Task.RuleName);

                break;
            }
        }
        /// <summary>
        /// Opens the edit dialog for the first selected tile's task; with nothing selected it does
        /// nothing.
        /// </summary>
        public void EditSelected()
        {
            for (int i = 0; i < panelViewTasks.Controls.Count; i++)
            {
                OutputTaskViewControl control = (OutputTaskViewControl)panelViewTasks.Controls[i];
                if (!control.IsSelected)
                    continue;
                OutputTaskEditDialog editDialog = new OutputTaskEditDialog();
                editDialog.ShowForm(false, control.Task);
                break;
            }
        }

        private void OutputControl_Load(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The panel auto-scrolls and fills the control, and tiles flow into it in the order they
        /// are added.
        /// </summary>
        private void InitializeComponent()
        {
            panelViewTasks = new FlowLayoutPanel();
            SuspendLayout();

            panelViewTasks.AutoScroll = true;
            panelViewTasks.BackColor = Color.Transparent;
            panelViewTasks.Dock = DockStyle.Fill;
            panelViewTasks.Location = new Point(0, 0);
            panelViewTasks.Name = "panelViewTasks";
            panelViewTasks.Size = new Size(544, 402);
            panelViewTasks.TabIndex = 0;

            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(panelViewTasks);
            Name = "OutputControl";
            Size = new Size(544, 402);
            Load += OutputControl_Load;
            ResumeLayout(false);
        }
    }
}
