/*
 * Provides the settings editor for an output task of type OutputTaskHDD, whose fields include a
 * file path, a proxy format, an interval, a count and append, remove and random flags. Assigning
 * Task copies the task's fields into the editors, and ApplyChanges validates the editors and
 * writes their values back into that same task object. ApplyChanges depends on Task having been
 * set first. The constructor adds a help tooltip that lists the placeholder tokens usable in the
 * format field, and fills the rule drop-down from the global post-filter list.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using ProxyChecker2.Managers;
using ProxyChecker2.OutputTasks;
using ProxyChecker2.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ProxyChecker2.Design.Controls.OutputTaskControls
{
    public class OutputTaskSettingsHDDControl : XtraUserControl, IOutputTaskSettingsControl
    {
        /// <summary>
        /// The task being edited, which stays null until Task is assigned. ApplyChanges changes
        /// this object in place, so the caller sees the new values without reading Task again.
        /// </summary>
        private OutputTaskHDD _task;
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.ButtonEdit buttonEditPath;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.CheckEdit checkEditIsDel;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.SpinEdit spinEditCount;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider dxErrorProvider1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private DevExpress.XtraEditors.TextEdit textEditFormat;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private DevExpress.XtraEditors.LabelControl labelHelp;
        private DevExpress.XtraEditors.LabelControl labelControl8;
        private DevExpress.XtraEditors.CheckEdit checkEditIsAppend;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.ComboBoxEdit textEditRule;
        private DevExpress.XtraEditors.LabelControl labelControl7;
        private DevExpress.XtraEditors.CheckEdit checkEditIsRandom;
        private DevExpress.XtraEditors.LabelControl labelControl9;
        private DevExpress.XtraEditors.TextEdit textEditName;
        private DevExpress.XtraEditors.SpinEdit timeEditInterval;
        public bool IsNew { get; set; }

        public OutputTask Task
        {
            set
            {
                // A value that is not an OutputTaskHDD makes the cast throw. A null value passes
                // the cast but then fails on the first member access.
                _task = (OutputTaskHDD)value;
                textEditName.Text = _task.Name;
                buttonEditPath.Text = _task.Path;
                textEditRule.Text = _task.RuleName;
                // Whole minutes only: an interval of 90 seconds has TotalMinutes 1.5, which shows
                // as 1, so seconds are lost if ApplyChanges later saves the value back.
                timeEditInterval.Value = (int)_task.Interval.TotalMinutes;
                spinEditCount.Value = _task.CountOfProxies;
                textEditFormat.Text = _task.ProxyFormat;
                checkEditIsDel.Checked = _task.IsRemoveAfterGet;
                checkEditIsAppend.Checked = _task.IsAppend;
                checkEditIsRandom.Checked = _task.IsRandom;
            }
            get
            {
                return _task;
            }
        }

        public OutputTaskSettingsHDDControl()
        {
            InitializeComponent();
            var toolTipTitle = new SuperToolTip();
            toolTipTitle.Items.AddTitle(ProxyChecker2StringResources.справка58bad6c5_720c_4d3e_870a_18a725ac64d6);
            // Each of the thirteen tokens, from [ip] through [auth], is formatted into its own
            // resource line, and the lines are joined with CRLF. The help label sits beside the
            // format editor in the layout.
            var text = string.Format("{0}\r\n{1}\r\n{2}\r\n{3}\r\n{4}\r\n{5}\r\n{6}\r\n{7}\r\n{8}\r\n{9}\r\n{10}\r\n{11}\r\n{12}", string.Format(ProxyChecker2StringResources._0__ipадрес, "[ip]"), string.Format(ProxyChecker2StringResources._0__порт, "[port]"), string.Format(ProxyChecker2StringResources._0__реальный_ip, "[real_ip]"), string.Format(ProxyChecker2StringResources._0__тип_прокси, "[type]"), string.Format(ProxyChecker2StringResources._0__содержание_в_чрных_списках_tr, "[white_list]"), string.Format(ProxyChecker2StringResources._0__время_проверки, "[time_check]"), string.Format(ProxyChecker2StringResources._0__задержка_прокси, "[latency]"), string.Format(ProxyChecker2StringResources._0__текущее_время, "[time_now]"), string.Format(ProxyChecker2StringResources._0__страна, "[country]"), string.Format(ProxyChecker2StringResources._0__код_страны, "[country_code]"), string.Format(ProxyChecker2StringResources._0__логин, "[login]"), string.Format(ProxyChecker2StringResources._0__пароль, "[password]"), string.Format(ProxyChecker2StringResources._0__авторизация_loginpass_если_не, "[auth]"));
            toolTipTitle.Items.Add(text);
            labelHelp.SuperTip = toolTipTitle;
            // The rule names are read once, at construction, so filters added later will not
            // appear in this control's list.
            textEditRule.Properties.Items.AddRange(GlobalManager.PostFilterManager.Filters.ConvertAll((rule) => rule.Name));
            buttonEditPath.ButtonClick += ButtonEditPath_ButtonClick;
        }

        private void ButtonEditPath_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // The path changes only when the dialog returns OK, and cancelling keeps the current
            // text.
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                buttonEditPath.Text = saveFileDialog.FileName;
            }
        }

        public bool ApplyChanges()
        {
            // Without a task there is nothing to write to, so validation is skipped and the
            // editors are left unmarked.
            if (_task == null)
            {
                return false;
            }
            // Clearing first stops error markers from an earlier call from lingering on fields
            // that are now valid.
            dxErrorProvider1.ClearErrors();
            var isError = false;
            if (buttonEditPath.Text == "")
            {
                dxErrorProvider1.SetError(buttonEditPath, ProxyChecker2StringResources.путь_не_должен_быть_пустым);
                isError = true;
            }
            // Only the path, the interval and the format are checked, so an empty name or an empty
            // rule is accepted.
            if ((int)timeEditInterval.Value < 1)
            {
                dxErrorProvider1.SetError(timeEditInterval, ProxyChecker2StringResources.интервал_не_должен_быть_меньше_1_);
                isError = true;
            }
            if (textEditFormat.Text == "")
            {
                dxErrorProvider1.SetError(textEditFormat, ProxyChecker2StringResources.формат_не_должен_быть_пустым);
                isError = true;
            }
            // Every check runs before any write, so all errors show together and the task is
            // either fully updated or left untouched.
            if (!isError)
            {
                _task.Name = textEditName.Text;
                _task.Path = buttonEditPath.Text;
                _task.RuleName = textEditRule.Text;
                // Subtracting two DateTimes yields a TimeSpan of exactly N minutes, so 15 gives
                // 00:15:00. The editor's maximum of 9999999 minutes, about 19 years, stays within
                // the range of DateTime.
                _task.Interval = new DateTime().AddMinutes((int)timeEditInterval.Value) - new DateTime();
                _task.CountOfProxies = (int)spinEditCount.Value;
                _task.IsRemoveAfterGet = checkEditIsDel.Checked;
                _task.ProxyFormat = textEditFormat.Text;
                _task.IsAppend = checkEditIsAppend.Checked;
                _task.IsRandom = checkEditIsRandom.Checked;
            }
            return !isError;
        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns the tooltip controller and the error provider created
            // in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.buttonEditPath = new DevExpress.XtraEditors.ButtonEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.checkEditIsDel = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.spinEditCount = new DevExpress.XtraEditors.SpinEdit();
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.dxErrorProvider1 = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider(this.components);
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.textEditFormat = new DevExpress.XtraEditors.TextEdit();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.labelHelp = new DevExpress.XtraEditors.LabelControl();
            this.labelControl8 = new DevExpress.XtraEditors.LabelControl();
            this.checkEditIsAppend = new DevExpress.XtraEditors.CheckEdit();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.textEditName = new DevExpress.XtraEditors.TextEdit();
            this.labelControl9 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl7 = new DevExpress.XtraEditors.LabelControl();
            this.checkEditIsRandom = new DevExpress.XtraEditors.CheckEdit();
            this.textEditRule = new DevExpress.XtraEditors.ComboBoxEdit();
            this.timeEditInterval = new DevExpress.XtraEditors.SpinEdit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonEditPath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditIsDel.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditCount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dxErrorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditFormat.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditIsAppend.Properties)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditIsRandom.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditRule.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeEditInterval.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = ((AnchorStyles)(AnchorStyles.Left));
            this.labelControl1.Location = new System.Drawing.Point(3, 53);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(69, 13);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = ProxyChecker2StringResources.путь_к_файлу;
            this.labelControl1.ToolTip = ProxyChecker2StringResources.путь_куда_класть_список_прокси;
            this.labelControl1.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // buttonEditPath
            // 
            this.buttonEditPath.Dock = System.Windows.Forms.DockStyle.Top;
            this.buttonEditPath.Location = new System.Drawing.Point(91, 51);
            this.buttonEditPath.Name = "buttonEditPath";
            this.buttonEditPath.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.buttonEditPath.Size = new System.Drawing.Size(306, 20);
            this.buttonEditPath.TabIndex = 1;
            // 
            // labelControl2
            // 
            this.labelControl2.Anchor = ((AnchorStyles)(AnchorStyles.Left));
            this.labelControl2.Location = new System.Drawing.Point(3, 125);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(82, 13);
            this.labelControl2.TabIndex = 2;
            this.labelControl2.Text = ProxyChecker2StringResources.интервал_мин;
            this.labelControl2.ToolTip = ProxyChecker2StringResources.как_часто_будут_выгружаться_прокс;
            this.labelControl2.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // checkEditIsDel
            // 
            this.checkEditIsDel.Dock = System.Windows.Forms.DockStyle.Left;
            this.checkEditIsDel.Location = new System.Drawing.Point(91, 171);
            this.checkEditIsDel.Name = "checkEditIsDel";
            this.checkEditIsDel.Properties.Caption = "";
            this.checkEditIsDel.Size = new System.Drawing.Size(32, 19);
            this.checkEditIsDel.TabIndex = 6;
            // 
            // labelControl3
            // 
            this.labelControl3.Anchor = ((AnchorStyles)(AnchorStyles.Left));
            this.labelControl3.Location = new System.Drawing.Point(3, 173);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(65, 13);
            this.labelControl3.TabIndex = 5;
            this.labelControl3.Text = ProxyChecker2StringResources.с_удалением;
            this.labelControl3.ToolTip = ProxyChecker2StringResources.надо_ли_убирать_прокси_из_списка_;
            this.labelControl3.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // labelControl4
            // 
            this.labelControl4.Anchor = ((AnchorStyles)(AnchorStyles.Left));
            this.labelControl4.Location = new System.Drawing.Point(3, 149);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(60, 13);
            this.labelControl4.TabIndex = 6;
            this.labelControl4.Text = ProxyChecker2StringResources.количествоe5b8a4bc_f52b_42d2_ae9a_174c8518ad6e;
            this.labelControl4.ToolTip = ProxyChecker2StringResources.количество_проксей_0__неограничен;
            this.labelControl4.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // spinEditCount
            // 
            this.spinEditCount.Dock = System.Windows.Forms.DockStyle.Left;
            this.spinEditCount.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinEditCount.Location = new System.Drawing.Point(91, 147);
            this.spinEditCount.Name = "spinEditCount";
            this.spinEditCount.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinEditCount.Properties.Mask.EditMask = "\\d{1,4}";
            this.spinEditCount.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.spinEditCount.Size = new System.Drawing.Size(69, 20);
            this.spinEditCount.TabIndex = 5;
            // 
            // labelControl5
            // 
            this.labelControl5.Anchor = ((AnchorStyles)(AnchorStyles.Left));
            this.labelControl5.Location = new System.Drawing.Point(3, 29);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(43, 13);
            this.labelControl5.TabIndex = 8;
            this.labelControl5.Text = ProxyChecker2StringResources.правило;
            this.labelControl5.ToolTip = ProxyChecker2StringResources.правило_для_выбора_проксей_если_п;
            this.labelControl5.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // dxErrorProvider1
            // 
            this.dxErrorProvider1.ContainerControl = this;
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.FileName = "proxy_list";
            this.saveFileDialog.Filter = ProxyChecker2StringResources.тесктовые_файлыtxtвсе_файлы;
            // 
            // textEditFormat
            // 
            this.textEditFormat.Dock = System.Windows.Forms.DockStyle.Top;
            this.textEditFormat.Location = new System.Drawing.Point(91, 99);
            this.textEditFormat.Name = "textEditFormat";
            this.textEditFormat.Size = new System.Drawing.Size(306, 20);
            this.textEditFormat.TabIndex = 3;
            // 
            // labelControl6
            // 
            this.labelControl6.Anchor = ((AnchorStyles)(AnchorStyles.Left));
            this.labelControl6.Location = new System.Drawing.Point(3, 101);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(75, 13);
            this.labelControl6.TabIndex = 10;
            this.labelControl6.Text = ProxyChecker2StringResources.формат_записи;
            this.labelControl6.ToolTip = ProxyChecker2StringResources.формат_записи_прокси;
            this.labelControl6.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // labelHelp
            // 
            this.labelHelp.Appearance.BackColor = Color.Transparent;
            this.labelHelp.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.labelHelp.Appearance.Image = Resources.OutputControl_TaskEditDialog_Help;
            this.labelHelp.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelHelp.Location = new System.Drawing.Point(403, 99);
            this.labelHelp.Name = "labelHelp";
            this.labelHelp.Size = new System.Drawing.Size(14, 18);
            this.labelHelp.TabIndex = 12;
            this.labelHelp.Text = " ";
            // 
            // labelControl8
            // 
            this.labelControl8.Anchor = ((AnchorStyles)(AnchorStyles.Left));
            this.labelControl8.Location = new System.Drawing.Point(3, 77);
            this.labelControl8.Name = "labelControl8";
            this.labelControl8.Size = new System.Drawing.Size(63, 13);
            this.labelControl8.TabIndex = 14;
            this.labelControl8.Text = ProxyChecker2StringResources.дописывать;
            this.labelControl8.ToolTip = ProxyChecker2StringResources.надо_ли_дописывать_файл_если_откл;
            this.labelControl8.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // checkEditIsAppend
            // 
            this.checkEditIsAppend.Dock = System.Windows.Forms.DockStyle.Left;
            this.checkEditIsAppend.Location = new System.Drawing.Point(91, 75);
            this.checkEditIsAppend.Name = "checkEditIsAppend";
            this.checkEditIsAppend.Properties.Caption = "";
            this.checkEditIsAppend.Size = new System.Drawing.Size(32, 19);
            this.checkEditIsAppend.TabIndex = 2;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.textEditName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelControl9, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelHelp, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.labelControl8, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelControl3, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.labelControl4, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.labelControl6, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.buttonEditPath, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelControl2, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.checkEditIsAppend, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.textEditFormat, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.labelControl5, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.spinEditCount, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.labelControl1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.checkEditIsDel, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.textEditRule, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.timeEditInterval, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.checkEditIsRandom, 1, 8);
            this.tableLayoutPanel1.Controls.Add(this.labelControl7, 0, 8);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(10, 10);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 10;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(420, 219);
            this.tableLayoutPanel1.TabIndex = 15;
            // 
            // textEditName
            // 
            this.textEditName.Dock = System.Windows.Forms.DockStyle.Top;
            this.textEditName.Location = new System.Drawing.Point(91, 3);
            this.textEditName.Name = "textEditName";
            this.textEditName.Properties.Appearance.BackColor = Color.Transparent;
            this.textEditName.Properties.Appearance.Options.UseBackColor = true;
            this.textEditName.Size = new System.Drawing.Size(306, 20);
            this.textEditName.TabIndex = 18;
            // 
            // labelControl9
            // 
            this.labelControl9.Anchor = ((AnchorStyles)(AnchorStyles.Left));
            this.labelControl9.Location = new System.Drawing.Point(3, 5);
            this.labelControl9.Name = "labelControl9";
            this.labelControl9.Size = new System.Drawing.Size(48, 13);
            this.labelControl9.TabIndex = 18;
            this.labelControl9.Text = ProxyChecker2StringResources.название04fe9b30_5969_4ba4_8399_b66d00f6037e;
            this.labelControl9.ToolTip = ProxyChecker2StringResources.название_правила;
            this.labelControl9.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // labelControl7
            // 
            this.labelControl7.Anchor = ((AnchorStyles)(AnchorStyles.Left));
            this.labelControl7.Location = new System.Drawing.Point(3, 197);
            this.labelControl7.Name = "labelControl7";
            this.labelControl7.Size = new System.Drawing.Size(74, 13);
            this.labelControl7.TabIndex = 16;
            this.labelControl7.Text = ProxyChecker2StringResources.произвольные;
            this.labelControl7.ToolTip = ProxyChecker2StringResources.если_выбрано_то_берется_произволь;
            this.labelControl7.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // checkEditIsRandom
            // 
            this.checkEditIsRandom.Dock = System.Windows.Forms.DockStyle.Left;
            this.checkEditIsRandom.Location = new System.Drawing.Point(91, 195);
            this.checkEditIsRandom.Name = "checkEditIsRandom";
            this.checkEditIsRandom.Properties.Caption = "";
            this.checkEditIsRandom.Size = new System.Drawing.Size(32, 19);
            this.checkEditIsRandom.TabIndex = 15;
            // 
            // textEditRule
            // 
            this.textEditRule.Dock = System.Windows.Forms.DockStyle.Top;
            this.textEditRule.Location = new System.Drawing.Point(91, 27);
            this.textEditRule.Name = "textEditRule";
            this.textEditRule.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.textEditRule.Properties.ImmediatePopup = true;
            this.textEditRule.Properties.Sorted = true;
            this.textEditRule.Size = new System.Drawing.Size(306, 20);
            this.textEditRule.TabIndex = 0;
            // 
            // timeEditInterval
            // 
            this.timeEditInterval.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.timeEditInterval.Location = new System.Drawing.Point(91, 123);
            this.timeEditInterval.Name = "timeEditInterval";
            this.timeEditInterval.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.timeEditInterval.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.None;
            this.timeEditInterval.Properties.MaxValue = new decimal(new int[] {
            9999999,
            0,
            0,
            0});
            this.timeEditInterval.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.timeEditInterval.Size = new System.Drawing.Size(69, 20);
            this.timeEditInterval.TabIndex = 4;
            this.timeEditInterval.ToolTip = ProxyChecker2StringResources.как_часто_будут_выгружаться_прокс;
            // 
            // OutputTaskSettingsHDDControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "OutputTaskSettingsHDDControl";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Size = new System.Drawing.Size(440, 239);
            ((System.ComponentModel.ISupportInitialize)(this.buttonEditPath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditIsDel.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditCount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dxErrorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditFormat.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditIsAppend.Properties)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditIsRandom.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditRule.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeEditInterval.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        
        #endregion
    }
}
