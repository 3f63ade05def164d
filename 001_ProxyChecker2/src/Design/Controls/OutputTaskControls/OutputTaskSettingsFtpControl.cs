/*
 * Edits the settings of an FTP output task: the Task setter copies an OutputTaskFtp into the
 * editor controls, and ApplyChanges validates them and writes them back. The test button runs the
 * same checks and then tries to connect to the entered server without touching the task. Task must
 * be set before ApplyChanges does anything. The constructor builds the help tooltip listing the
 * format tokens and fills the rule list from the post-filter manager.
 */
#region

using System;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using Global.Ftp;
using CyneRex.InterfacesLibrary.Enums.Ftp;
using ProxyChecker2.Factorys;
using ProxyChecker2.Managers;
using ProxyChecker2.OutputTasks;
using ProxyChecker2.Properties;
using CyneRex.FTP;

#endregion

namespace ProxyChecker2.Design.Controls.OutputTaskControls
{
    /// <summary>
    /// The attribute ties this control to OutputTaskFtp by type, next to the
    /// IOutputTaskSettingsControl contract the class implements.
    /// </summary>
    [RegistryTaskControl(typeof (OutputTaskFtp))]
    public class OutputTaskSettingsFtpControl : XtraUserControl, IOutputTaskSettingsControl
    {
        /// <summary>
        /// The task being edited; it is null until Task is assigned, and ApplyChanges returns false
        /// while it is null.
        /// </summary>
        private OutputTaskFtp _task;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private LabelControl labelHelp;
        private LabelControl labelControl3;
        private LabelControl labelControl4;
        private LabelControl labelControl6;
        private TextEdit textEditFormat;
        private LabelControl labelControl5;
        private SpinEdit spinEditCount;
        private CheckEdit checkEditIsDel;
        private ComboBoxEdit textEditRule;
        private DXErrorProvider dxErrorProvider1;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private LabelControl labelControl1;
        private CheckEdit checkEditIsRandom;
        private LabelControl labelControl7;
        private LabelControl labelControl8;
        private LabelControl labelControl9;
        private LabelControl labelControl10;
        private LabelControl labelControl2;
        private TextEdit teServer;
        private TextEdit tePort;
        private TextEdit teLogin;
        private TextEdit tePass;
        private LabelControl labelControl11;
        private LabelControl labelControl12;
        private TextEdit tePath;
        private ImageComboBoxEdit cbProtocol;
        private SimpleButton simpleButton1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private LabelControl labelControl13;
        private LabelControl labelControl14;
        private TextEdit textEditName;
        private SpinEdit timeEditInterval;

        /// <summary>
        /// Runs the designer setup first so that labelHelp and textEditRule exist before the
        /// tooltip and rule names are attached to them.
        /// </summary>
        public OutputTaskSettingsFtpControl()
        {
            InitializeComponent();
            var superTip = new DevExpress.Utils.SuperToolTip();
            superTip.Items.AddTitle(ProxyChecker2StringResources.справка58bad6c5_720c_4d3e_870a_18a725ac64d6);
            // Each of the 13 lines pairs a localized description with its bracketed token, such as
            // [ip] or [auth], and the lines are joined with CRLF into one tooltip body.
            string strTips = string.Format(
                "{0}\r\n{1}\r\n{2}\r\n{3}\r\n{4}\r\n{5}\r\n{6}\r\n{7}\r\n{8}\r\n{9}\r\n{10}\r\n{11}\r\n{12}",
                string.Format(ProxyChecker2StringResources._0__ipадрес, "[ip]"),
                string.Format(ProxyChecker2StringResources._0__порт, "[port]"),
                string.Format(ProxyChecker2StringResources._0__реальный_ip, "[real_ip]"),
                string.Format(ProxyChecker2StringResources._0__тип_прокси, "[type]"),
                string.Format(ProxyChecker2StringResources._0__содержание_в_чрных_списках_tr, "[white_list]"),
                string.Format(ProxyChecker2StringResources._0__время_проверки, "[time_check]"),
                string.Format(ProxyChecker2StringResources._0__задержка_прокси, "[latency]"),
                string.Format(ProxyChecker2StringResources._0__текущее_время, "[time_now]"),
                string.Format(ProxyChecker2StringResources._0__страна, "[country]"),
                string.Format(ProxyChecker2StringResources._0__код_страны, "[country_code]"),
                string.Format(ProxyChecker2StringResources._0__логин, "[login]"),
                string.Format(ProxyChecker2StringResources._0__пароль, "[password]"),
                string.Format(ProxyChecker2StringResources._0__авторизация_loginpass_если_не, "[auth]"));

            superTip.Items.Add(strTips);

            // labelHelp sits in the same table row as textEditFormat, so the token list appears
            // beside the field it explains.
            labelHelp.SuperTip = superTip;

            // Rule names are copied once, when the control is built; filters added to the manager
            // later show up only in a control created after that.
            textEditRule.Properties.Items.AddRange(
                GlobalManager.PostFilterManager.Filters.ConvertAll<string>(
                    rule => rule.Name));
        }

        /// <summary>
        /// Stored for callers; none of the code here reads it.
        /// </summary>
        public bool IsNew { get; set; }

        public OutputTask Task
        {
            get { return _task; }
            set
            {
                // A task of any other OutputTask type makes this cast throw before any control is
                // filled.
                _task = (OutputTaskFtp)value;
                textEditName.Text = _task.Name;
                textEditRule.Text = _task.RuleName;
                spinEditCount.Value = _task.CountOfProxies;
                textEditFormat.Text = _task.ProxyFormat;
                checkEditIsDel.Checked = _task.IsRemoveAfterGet;
                checkEditIsRandom.Checked = _task.IsRandom;
                // The cast drops fractions of a minute, so an interval of 90.5 minutes shows as
                // 90.
                timeEditInterval.Value = (int)_task.Interval.TotalMinutes;
                teServer.Text = _task.Server;
                // Invariant culture keeps the digits free of group separators, so int.TryParse in
                // ApplyChanges reads the same number back.
                tePort.Text = _task.Port.ToString(System.Globalization.CultureInfo.InvariantCulture);
                teLogin.Text = _task.Login;
                tePass.Text = _task.Pass;
                tePath.Text = _task.Path;
                // The stored protocol text must match an item value, "FTP" or "FTP_SSL"; other text
                // leaves SelectedIndex at -1 and saving fails until one is chosen.
                cbProtocol.EditValue = _task.Protocol;
            }
        }

        /// <summary>
        /// Returns true only when every check passes; the task fields are written only in that
        /// case.
        /// </summary>
        public bool ApplyChanges()
        {
            if (_task == null)
                return false;
            // Clearing first keeps error marks from an earlier failed attempt from staying on
            // fields that are now valid.
            dxErrorProvider1.ClearErrors();
            bool isError = false;
            if (textEditFormat.Text == "")
            {
                dxErrorProvider1.SetError(textEditFormat, ProxyChecker2StringResources.формат_не_должен_быть_пустым);
                isError = true;
            }
            if (teServer.Text == "")
            {
                dxErrorProvider1.SetError(teServer, ProxyChecker2StringResources.сервер_не_должен_быть_пустым);
                isError = true;
            }
            if (tePort.Text == "")
            {
                dxErrorProvider1.SetError(tePort, ProxyChecker2StringResources.порт_не_должен_быть_пустым);
                isError = true;
            }
            int port;
            // Empty port text fails both this check and the one above, so tePort gets two SetError
            // calls and the numeric message is set second.
            if (!int.TryParse(tePort.Text, out port))
            {
                dxErrorProvider1.SetError(tePort, ProxyChecker2StringResources.порт_должен_быть_числовым_значени);
                isError = true;
            }
            if (cbProtocol.SelectedIndex == -1)
            {
                dxErrorProvider1.SetError(cbProtocol, ProxyChecker2StringResources.протокол_не_должен_быть_пустым);
                isError = true;
            }
            // On any error nothing is written, so a failed apply leaves the task exactly as it
            // was.
            if (!isError)
            {
                _task.Name = textEditName.Text;
                _task.RuleName = textEditRule.Text;
                _task.CountOfProxies = (int)spinEditCount.Value;
                _task.IsRemoveAfterGet = checkEditIsDel.Checked;
                _task.ProxyFormat = textEditFormat.Text;
                _task.IsRandom = checkEditIsRandom.Checked;
                _task.Server = teServer.Text;
                _task.Port = port;
                _task.Login = teLogin.Text;
                _task.Pass = tePass.Text;
                // The minute count becomes a TimeSpan as the difference of two DateTimes; for
                // example, 90 gives 01:30:00. The spin editor keeps the count between 1 and
                // 9999999.
                _task.Interval = new DateTime().AddMinutes((int)timeEditInterval.Value) - new DateTime();
                _task.Path = tePath.Text;
                // SelectedIndex was checked above, so EditValue is one of the designer items,
                // "FTP" or "FTP_SSL", stored as plain text.
                _task.Protocol = cbProtocol.EditValue.ToString();
            }
            return !isError;
        }

        #region dispose

        /// <summary>
        /// The components container owns dxErrorProvider1 and toolTipController1, so disposing it
        /// releases both.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Test-connection handler: it repeats the ApplyChanges checks on the current field values
        /// but never writes to the task, so a test can run before saving.
        /// </summary>
        private void SimpleButton1_Click(object sender, EventArgs e)
        {
            try
            {
                dxErrorProvider1.ClearErrors();
                bool isError = false;
                if (textEditFormat.Text == "")
                {
                    dxErrorProvider1.SetError(textEditFormat, ProxyChecker2StringResources.формат_не_должен_быть_пустым);
                    isError = true;
                }
                if (teServer.Text == "")
                {
                    dxErrorProvider1.SetError(teServer, ProxyChecker2StringResources.сервер_не_должен_быть_пустым);
                    isError = true;
                }
                if (tePort.Text == "")
                {
                    dxErrorProvider1.SetError(tePort, ProxyChecker2StringResources.порт_не_должен_быть_пустым);
                    isError = true;
                }
                int port;
                if (!int.TryParse(tePort.Text, out port))
                {
                    dxErrorProvider1.SetError(tePort, ProxyChecker2StringResources.порт_должен_быть_числовым_значени);
                    isError = true;
                }
                if (cbProtocol.SelectedIndex == -1)
                {
                    dxErrorProvider1.SetError(cbProtocol, ProxyChecker2StringResources.протокол_не_должен_быть_пустым);
                    isError = true;
                }
                if (!isError)
                {
                    // Enum.Parse matches case, so the combo values "FTP" and "FTP_SSL" must equal
                    // FileTransferProtocolTypeV4 member names; a mismatch throws and reaches the
                    // catch below.
                    FileTransferProtocolTypeV4 protocol =
                        (FileTransferProtocolTypeV4) Enum.Parse(typeof (FileTransferProtocolTypeV4),
                            cbProtocol.EditValue.ToString());
                    // int.Parse cannot fail here, because the TryParse check above passed for the
                    // same text. The result of the attempt is read from ErrorDetected after the
                    // call, not from a return value.
                    FtpExecutor.ConnectTo(teServer.Text, int.Parse(tePort.Text), protocol, new FtpAuthorization(teLogin.Text, tePass.Text),
                        new FtpProxies(), false);
                    if (!FtpExecutor.ErrorDetected)
                    {
                        XtraMessageBox.Show(ProxyChecker2StringResources.ftpcоединение_успешно, "ProxyChecker");
                    }
                    else
                    {
                        XtraMessageBox.Show(ProxyChecker2StringResources.ошибка_ftpсоединения, "ProxyChecker");
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception from parsing or connecting ends here and is shown with its
                // message, so a failed test does not escape the click handler.
                XtraMessageBox.Show("Error: " + exception.Message, "ProxyChecker");
            }
        }

        #region designer

        /// <summary>
        /// Builds three nested tables: the first holds the task fields with the help label, a
        /// heading row follows, and the second holds the server fields with the test button. It
        /// also wires the button click, limits the count editor to one to four digits, sets the
        /// interval range to 1 to 9999999, and gives the protocol combo the display texts FTP and
        /// FTPs with the values FTP and FTP_SSL.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            textEditName = new TextEdit();
            labelControl14 = new LabelControl();
            labelHelp = new LabelControl();
            labelControl6 = new LabelControl();
            textEditFormat = new TextEdit();
            labelControl5 = new LabelControl();
            textEditRule = new ComboBoxEdit();
            labelControl7 = new LabelControl();
            labelControl4 = new LabelControl();
            spinEditCount = new SpinEdit();
            labelControl3 = new LabelControl();
            checkEditIsDel = new CheckEdit();
            labelControl1 = new LabelControl();
            checkEditIsRandom = new CheckEdit();
            timeEditInterval = new SpinEdit();
            labelControl8 = new LabelControl();
            labelControl9 = new LabelControl();
            teServer = new TextEdit();
            tePort = new TextEdit();
            labelControl2 = new LabelControl();
            labelControl10 = new LabelControl();
            tePass = new TextEdit();
            teLogin = new TextEdit();
            labelControl11 = new LabelControl();
            labelControl12 = new LabelControl();
            tePath = new TextEdit();
            cbProtocol = new ImageComboBoxEdit();
            simpleButton1 = new SimpleButton();
            dxErrorProvider1 = new DXErrorProvider(components);
            toolTipController1 = new DevExpress.Utils.ToolTipController(components);
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            labelControl13 = new LabelControl();
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(textEditName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(textEditFormat.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(textEditRule.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spinEditCount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(checkEditIsDel.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(checkEditIsRandom.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(timeEditInterval.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(teServer.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(tePort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(tePass.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(teLogin.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(tePath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cbProtocol.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(dxErrorProvider1)).BeginInit();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                                       | System.Windows.Forms.AnchorStyles.Right;
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanel1.Controls.Add(textEditName, 1, 0);
            tableLayoutPanel1.Controls.Add(labelControl14, 0, 0);
            tableLayoutPanel1.Controls.Add(labelHelp, 2, 2);
            tableLayoutPanel1.Controls.Add(labelControl6, 0, 2);
            tableLayoutPanel1.Controls.Add(textEditFormat, 1, 2);
            tableLayoutPanel1.Controls.Add(labelControl5, 0, 1);
            tableLayoutPanel1.Controls.Add(textEditRule, 1, 1);
            tableLayoutPanel1.Controls.Add(labelControl7, 0, 3);
            tableLayoutPanel1.Controls.Add(labelControl4, 0, 4);
            tableLayoutPanel1.Controls.Add(spinEditCount, 1, 4);
            tableLayoutPanel1.Controls.Add(labelControl3, 0, 5);
            tableLayoutPanel1.Controls.Add(checkEditIsDel, 1, 5);
            tableLayoutPanel1.Controls.Add(labelControl1, 0, 6);
            tableLayoutPanel1.Controls.Add(checkEditIsRandom, 1, 6);
            tableLayoutPanel1.Controls.Add(timeEditInterval, 1, 3);
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 7;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanel1.Size = new System.Drawing.Size(383, 175);
            tableLayoutPanel1.TabIndex = 16;
            // 
            // textEditName
            // 
            textEditName.Dock = System.Windows.Forms.DockStyle.Top;
            textEditName.Location = new System.Drawing.Point(84, 3);
            textEditName.Name = "textEditName";
            textEditName.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            textEditName.Properties.Appearance.Options.UseBackColor = true;
            textEditName.Size = new System.Drawing.Size(276, 20);
            textEditName.TabIndex = 19;
            // 
            // labelControl14
            // 
            labelControl14.Dock = System.Windows.Forms.DockStyle.Fill;
            labelControl14.Location = new System.Drawing.Point(3, 5);
            labelControl14.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl14.Name = "labelControl14";
            labelControl14.Size = new System.Drawing.Size(75, 17);
            labelControl14.TabIndex = 19;
            labelControl14.Text = ProxyChecker2StringResources.название04fe9b30_5969_4ba4_8399_b66d00f6037e;
            labelControl14.ToolTip = ProxyChecker2StringResources.название_правила;
            labelControl14.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // labelHelp
            // 
            labelHelp.Appearance.BackColor = System.Drawing.Color.Transparent;
            labelHelp.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            labelHelp.Appearance.Image = Resources.OutputControl_TaskEditDialog_Help;
            labelHelp.Appearance.Options.UseBackColor = true;
            labelHelp.Appearance.Options.UseFont = true;
            labelHelp.Appearance.Options.UseImage = true;
            labelHelp.AutoSizeMode = LabelAutoSizeMode.None;
            labelHelp.Location = new System.Drawing.Point(366, 53);
            labelHelp.Name = "labelHelp";
            labelHelp.Size = new System.Drawing.Size(14, 19);
            labelHelp.TabIndex = 12;
            labelHelp.Text = " ";
            // 
            // labelControl6
            // 
            labelControl6.Dock = System.Windows.Forms.DockStyle.Fill;
            labelControl6.Location = new System.Drawing.Point(3, 55);
            labelControl6.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl6.Name = "labelControl6";
            labelControl6.Size = new System.Drawing.Size(75, 17);
            labelControl6.TabIndex = 10;
            labelControl6.Text = ProxyChecker2StringResources.формат_записи;
            labelControl6.ToolTip = ProxyChecker2StringResources.формат_записи_прокси;
            labelControl6.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // textEditFormat
            // 
            textEditFormat.Dock = System.Windows.Forms.DockStyle.Top;
            textEditFormat.Location = new System.Drawing.Point(84, 53);
            textEditFormat.Name = "textEditFormat";
            textEditFormat.Size = new System.Drawing.Size(276, 20);
            textEditFormat.TabIndex = 2;
            // 
            // labelControl5
            // 
            labelControl5.Location = new System.Drawing.Point(3, 30);
            labelControl5.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl5.Name = "labelControl5";
            labelControl5.Size = new System.Drawing.Size(43, 13);
            labelControl5.TabIndex = 8;
            labelControl5.Text = ProxyChecker2StringResources.правило;
            labelControl5.ToolTip = ProxyChecker2StringResources.правило_для_выбора_проксей_если_п;
            labelControl5.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // textEditRule
            // 
            textEditRule.Dock = System.Windows.Forms.DockStyle.Top;
            textEditRule.Location = new System.Drawing.Point(84, 28);
            textEditRule.Name = "textEditRule";
            textEditRule.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
            {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
            });
            textEditRule.Properties.ImmediatePopup = true;
            textEditRule.Properties.Sorted = true;
            textEditRule.Size = new System.Drawing.Size(276, 20);
            textEditRule.TabIndex = 0;
            // 
            // labelControl7
            // 
            labelControl7.Location = new System.Drawing.Point(3, 80);
            labelControl7.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl7.Name = "labelControl7";
            labelControl7.Size = new System.Drawing.Size(49, 13);
            labelControl7.TabIndex = 19;
            labelControl7.Text = ProxyChecker2StringResources.интервал;
            labelControl7.ToolTip = ProxyChecker2StringResources.интервал_периода_выполнения_задач;
            labelControl7.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // labelControl4
            // 
            labelControl4.Location = new System.Drawing.Point(3, 105);
            labelControl4.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl4.Name = "labelControl4";
            labelControl4.Size = new System.Drawing.Size(60, 13);
            labelControl4.TabIndex = 6;
            labelControl4.Text = ProxyChecker2StringResources.количествоe5b8a4bc_f52b_42d2_ae9a_174c8518ad6e;
            labelControl4.ToolTip = ProxyChecker2StringResources.количество_проксей_0__неограничен;
            labelControl4.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // spinEditCount
            // 
            spinEditCount.EditValue = new decimal(new int[] {0, 0, 0, 0});
            spinEditCount.Location = new System.Drawing.Point(84, 103);
            spinEditCount.Name = "spinEditCount";
            spinEditCount.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
            {
                new DevExpress.XtraEditors.Controls.EditorButton()
            });
            spinEditCount.Properties.Mask.EditMask = "\\d{1,4}";
            spinEditCount.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            spinEditCount.Size = new System.Drawing.Size(69, 20);
            spinEditCount.TabIndex = 3;
            // 
            // labelControl3
            // 
            labelControl3.Location = new System.Drawing.Point(3, 130);
            labelControl3.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl3.Name = "labelControl3";
            labelControl3.Size = new System.Drawing.Size(65, 13);
            labelControl3.TabIndex = 5;
            labelControl3.Text = ProxyChecker2StringResources.с_удалением;
            labelControl3.ToolTip = ProxyChecker2StringResources.надо_ли_убирать_прокси_из_списка_;
            labelControl3.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // checkEditIsDel
            // 
            checkEditIsDel.Location = new System.Drawing.Point(84, 128);
            checkEditIsDel.Name = "checkEditIsDel";
            checkEditIsDel.Properties.Caption = "";
            checkEditIsDel.Size = new System.Drawing.Size(32, 19);
            checkEditIsDel.TabIndex = 4;
            // 
            // labelControl1
            // 
            labelControl1.Location = new System.Drawing.Point(3, 155);
            labelControl1.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new System.Drawing.Size(74, 13);
            labelControl1.TabIndex = 16;
            labelControl1.Text = ProxyChecker2StringResources.произвольные;
            labelControl1.ToolTip = ProxyChecker2StringResources.если_выбрано_то_берется_произволь;
            labelControl1.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // checkEditIsRandom
            // 
            checkEditIsRandom.Location = new System.Drawing.Point(84, 153);
            checkEditIsRandom.Name = "checkEditIsRandom";
            checkEditIsRandom.Properties.Caption = "";
            checkEditIsRandom.Size = new System.Drawing.Size(32, 19);
            checkEditIsRandom.TabIndex = 15;
            // 
            // timeEditInterval
            // 
            timeEditInterval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            timeEditInterval.EditValue = new decimal(new int[] {1, 0, 0, 0});
            timeEditInterval.Location = new System.Drawing.Point(84, 78);
            timeEditInterval.Name = "timeEditInterval";
            timeEditInterval.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
            {
                new DevExpress.XtraEditors.Controls.EditorButton()
            });
            timeEditInterval.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.None;
            timeEditInterval.Properties.MaxValue = new decimal(new int[] {9999999, 0, 0, 0});
            timeEditInterval.Properties.MinValue = new decimal(new int[] {1, 0, 0, 0});
            timeEditInterval.Size = new System.Drawing.Size(69, 20);
            timeEditInterval.TabIndex = 18;
            // 
            // labelControl8
            // 
            labelControl8.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            labelControl8.Appearance.Options.UseFont = true;
            labelControl8.Location = new System.Drawing.Point(3, 5);
            labelControl8.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl8.Name = "labelControl8";
            labelControl8.Size = new System.Drawing.Size(37, 13);
            labelControl8.TabIndex = 20;
            labelControl8.Text = ProxyChecker2StringResources.сервер;
            labelControl8.ToolTip = ProxyChecker2StringResources.адрес_сервера;
            labelControl8.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // labelControl9
            // 
            labelControl9.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            labelControl9.Appearance.Options.UseFont = true;
            labelControl9.Location = new System.Drawing.Point(3, 30);
            labelControl9.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl9.Name = "labelControl9";
            labelControl9.Size = new System.Drawing.Size(25, 13);
            labelControl9.TabIndex = 21;
            labelControl9.Text = ProxyChecker2StringResources.порт;
            labelControl9.ToolTip = ProxyChecker2StringResources.порт_сервера;
            labelControl9.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // teServer
            // 
            teServer.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            teServer.Location = new System.Drawing.Point(58, 3);
            teServer.Name = "teServer";
            teServer.Size = new System.Drawing.Size(322, 20);
            teServer.TabIndex = 24;
            // 
            // tePort
            // 
            tePort.Anchor = System.Windows.Forms.AnchorStyles.Left;
            tePort.Location = new System.Drawing.Point(58, 28);
            tePort.Name = "tePort";
            tePort.Size = new System.Drawing.Size(80, 20);
            tePort.TabIndex = 25;
            // 
            // labelControl2
            // 
            labelControl2.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            labelControl2.Appearance.Options.UseFont = true;
            labelControl2.Location = new System.Drawing.Point(3, 130);
            labelControl2.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new System.Drawing.Size(37, 13);
            labelControl2.TabIndex = 23;
            labelControl2.Text = ProxyChecker2StringResources.пароль;
            labelControl2.ToolTip = ProxyChecker2StringResources.пароль_сервера;
            labelControl2.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // labelControl10
            // 
            labelControl10.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            labelControl10.Appearance.Options.UseFont = true;
            labelControl10.Location = new System.Drawing.Point(3, 105);
            labelControl10.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl10.Name = "labelControl10";
            labelControl10.Size = new System.Drawing.Size(30, 13);
            labelControl10.TabIndex = 22;
            labelControl10.Text = ProxyChecker2StringResources.логин;
            labelControl10.ToolTip = ProxyChecker2StringResources.логин_сервера;
            labelControl10.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // tePass
            // 
            tePass.Anchor = System.Windows.Forms.AnchorStyles.Left;
            tePass.Location = new System.Drawing.Point(58, 128);
            tePass.Name = "tePass";
            tePass.Size = new System.Drawing.Size(136, 20);
            tePass.TabIndex = 27;
            // 
            // teLogin
            // 
            teLogin.Anchor = System.Windows.Forms.AnchorStyles.Left;
            teLogin.Location = new System.Drawing.Point(58, 103);
            teLogin.Name = "teLogin";
            teLogin.Size = new System.Drawing.Size(136, 20);
            teLogin.TabIndex = 26;
            // 
            // labelControl11
            // 
            labelControl11.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            labelControl11.Appearance.Options.UseFont = true;
            labelControl11.Location = new System.Drawing.Point(3, 55);
            labelControl11.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl11.Name = "labelControl11";
            labelControl11.Size = new System.Drawing.Size(49, 13);
            labelControl11.TabIndex = 28;
            labelControl11.Text = ProxyChecker2StringResources.протоколa7a7f0d8_9c74_400b_9dc4_772df29d6e7e;
            labelControl11.ToolTip = ProxyChecker2StringResources.протокол_сервера;
            labelControl11.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // labelControl12
            // 
            labelControl12.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            labelControl12.Appearance.Options.UseFont = true;
            labelControl12.Location = new System.Drawing.Point(3, 80);
            labelControl12.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl12.Name = "labelControl12";
            labelControl12.Size = new System.Drawing.Size(25, 13);
            labelControl12.TabIndex = 29;
            labelControl12.Text = ProxyChecker2StringResources.путь;
            labelControl12.ToolTip = ProxyChecker2StringResources.путь_к_файлу_на_сервере;
            labelControl12.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // tePath
            // 
            tePath.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tePath.Location = new System.Drawing.Point(58, 78);
            tePath.Name = "tePath";
            tePath.Size = new System.Drawing.Size(322, 20);
            tePath.TabIndex = 30;
            // 
            // cbProtocol
            // 
            cbProtocol.Anchor = System.Windows.Forms.AnchorStyles.Left;
            cbProtocol.Location = new System.Drawing.Point(58, 53);
            cbProtocol.Name = "cbProtocol";
            cbProtocol.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
            {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
            });
            cbProtocol.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[]
            {
                new DevExpress.XtraEditors.Controls.ImageComboBoxItem("FTP", "FTP", -1),
                new DevExpress.XtraEditors.Controls.ImageComboBoxItem("FTPs", "FTP_SSL", -1)
            });
            cbProtocol.Size = new System.Drawing.Size(80, 20);
            cbProtocol.TabIndex = 31;
            // 
            // simpleButton1
            // 
            simpleButton1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            simpleButton1.Location = new System.Drawing.Point(58, 165);
            simpleButton1.Name = "simpleButton1";
            simpleButton1.Size = new System.Drawing.Size(120, 24);
            simpleButton1.TabIndex = 32;
            simpleButton1.Text = ProxyChecker2StringResources.тест_соединения;
            simpleButton1.Click += SimpleButton1_Click;
            // 
            // dxErrorProvider1
            // 
            dxErrorProvider1.ContainerControl = this;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel2.Controls.Add(labelControl8, 0, 0);
            tableLayoutPanel2.Controls.Add(labelControl9, 0, 1);
            tableLayoutPanel2.Controls.Add(labelControl11, 0, 2);
            tableLayoutPanel2.Controls.Add(labelControl12, 0, 3);
            tableLayoutPanel2.Controls.Add(labelControl10, 0, 4);
            tableLayoutPanel2.Controls.Add(teServer, 1, 0);
            tableLayoutPanel2.Controls.Add(labelControl2, 0, 5);
            tableLayoutPanel2.Controls.Add(tePort, 1, 1);
            tableLayoutPanel2.Controls.Add(simpleButton1, 1, 6);
            tableLayoutPanel2.Controls.Add(cbProtocol, 1, 2);
            tableLayoutPanel2.Controls.Add(tePath, 1, 3);
            tableLayoutPanel2.Controls.Add(teLogin, 1, 4);
            tableLayoutPanel2.Controls.Add(tePass, 1, 5);
            tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel2.Location = new System.Drawing.Point(0, 205);
            tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 7;
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel2.Size = new System.Drawing.Size(383, 204);
            tableLayoutPanel2.TabIndex = 17;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.ColumnCount = 1;
            tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel3.Controls.Add(labelControl13, 0, 1);
            tableLayoutPanel3.Controls.Add(tableLayoutPanel1, 0, 0);
            tableLayoutPanel3.Controls.Add(tableLayoutPanel2, 0, 2);
            tableLayoutPanel3.Location = new System.Drawing.Point(10, 10);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 3;
            tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 175F));
            tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel3.Size = new System.Drawing.Size(383, 409);
            tableLayoutPanel3.TabIndex = 18;
            // 
            // labelControl13
            // 
            labelControl13.Anchor = System.Windows.Forms.AnchorStyles.Left;
            labelControl13.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Underline,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            labelControl13.Appearance.Options.UseFont = true;
            labelControl13.Location = new System.Drawing.Point(3, 184);
            labelControl13.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            labelControl13.Name = "labelControl13";
            labelControl13.Size = new System.Drawing.Size(119, 13);
            labelControl13.TabIndex = 21;
            labelControl13.Text = ProxyChecker2StringResources.настройки_ftp_cервера;
            labelControl13.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // OutputTaskSettingsFtpControl
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            Controls.Add(tableLayoutPanel3);
            Name = "OutputTaskSettingsFtpControl";
            Padding = new System.Windows.Forms.Padding(10);
            Size = new System.Drawing.Size(403, 432);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(textEditName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(textEditFormat.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(textEditRule.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spinEditCount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(checkEditIsDel.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(checkEditIsRandom.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(timeEditInterval.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(teServer.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(tePort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(tePass.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(teLogin.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(tePath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cbProtocol.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(dxErrorProvider1)).EndInit();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
