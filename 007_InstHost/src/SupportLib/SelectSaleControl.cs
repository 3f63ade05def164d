/*
 * Shows a list of sale hardware accesses, lets the user or the installer service pick one, and
 * passes the pick to the AccessibilitySelected callback. The list box is bound to the single
 * _accesses list, which the Accessibilities setter refills in place. Picking an item stores it in
 * SelectedAccessibility. The select button, or a SelectLicenceComplete command from
 * InstallerService, then hands that value to the callback. A SelectLicenceAutomaticaly command or
 * the help button preselects the cheapest entry through Inits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using InstInterface;
using SupportLib.Services;

namespace SupportLib
{
    public class SelectSaleControl : XtraUserControl
    {
        /// <summary>
        /// The same instance is the list box DataSource and is what Accessibilities returns, so it
        /// is refilled rather than replaced.
        /// </summary>
        private readonly List<SaleHardwareAccessibility> _accesses = new List<SaleHardwareAccessibility>();
        private Action<SaleHardwareAccessibility> _accessibilitySelected;
        /// <summary>
        /// Holds the last non-null list selection and stays null until the user or Inits selects an
        /// item.
        /// </summary>
        private SaleHardwareAccessibility _selectedAccessibility;
        private System.ComponentModel.IContainer components = null;

        public SelectSaleControl()
        {
            InitializeComponent();
            _listAccesses.DataSource = _accesses;
            _listAccesses.SelectedValueChanged += SelectedValueChanged;
            // The handler reaches the controls only through Invoke, which needs this control's
            // window handle to exist.
            InstallerService.OnCommand += InstallerServiceOnOnCommand;
        }

        private void InstallerServiceOnOnCommand(object sender, ServiceCommandArgs e)
        {
            if (e.Command == InstallerServiceCommand.SelectLicenceAutomaticaly)
            {
                try
                {
                    // Polls every 50 ms until the handle exists, because Invoke cannot run without
                    // one. If a licence arrives meanwhile, automatic selection is dropped and the
                    // command is cleared.
                    while (!this.IsHandleCreated)
                    {
                        if (InstallerService.Instance.LicenseReceived)
                        {
                            InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                            return;
                        }
                        System.Threading.Thread.Sleep(50);
                    }

                    this.Invoke(new MethodInvoker(Inits));

                    InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                }
                catch (Exception exc)
                {
                    Logger.WriteE(string.Format(Lang.T[23394], exc));
                }
                return;
            }

            //либо пришла комада выбора аккаунта
            if (e.Command != InstallerServiceCommand.SelectLicenceComplete) return;

            try
            {
                // Without a handle the command is cleared and no callback is raised.
                if (!IsHandleCreated)
                {
                    InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                    return;
                }

                Invoke(new MethodInvoker(RaiseAccessibilitySelected));
            }
            catch (Exception exc)
            {
                Logger.WriteE(string.Format(Lang.T[23550], exc));
            }
        }

        private void SelectedValueChanged(object sender, EventArgs e)
        {
            // A null selection is ignored, so SelectedAccessibility keeps the previous item.
            if (_listAccesses.SelectedItem == null)
                return;
            SelectedAccessibility = (SaleHardwareAccessibility) _listAccesses.SelectedItem;
            _btnSelect.Enabled = _listAccesses.SelectedItem != null;
        }

        public void UpdateList()
        {
            _listAccesses.Refresh();
            _btnSelect.Enabled = _listAccesses.SelectedItem != null;
        }

        /// <summary>
        /// Список доступных ключей
        /// </summary>
        public List<SaleHardwareAccessibility> Accessibilities
        {
            get { return _accesses; }
            set
            {
                // Null leaves the current entries unchanged.
                if (value == null)
                    return;
                _accesses.Clear();
                _accesses.AddRange(value);
                UpdateList();
            }
        }

        /// <summary>
        /// Вызвать функцию получения лицензии
        /// </summary>
        public Action<SaleHardwareAccessibility> AccessibilitySelected
        {
            get { return _accessibilitySelected; }
            set { _accessibilitySelected = value; }
        }

        /// <summary>
        /// Выбранный доступ
        /// </summary>
        public SaleHardwareAccessibility SelectedAccessibility
        {
            get { return _selectedAccessibility; }
            private set { _selectedAccessibility = value; }
        }

        private void _BtnHelp_Click(object sender, EventArgs e)
        {
            Inits();
            DevExpress.XtraEditors.XtraMessageBox.Show(Lang.T[23698], MainSupportControl.ControlName,
                                     MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void Inits()
        {
            // Sorts a copy so the displayed order stays untouched. With costs 300, 100 and 200,
            // the entry costing 100 is selected. For equal costs either may win, since List.Sort
            // is not stable.
            var accesses = new List<SaleHardwareAccessibility>(_accesses);

            if (accesses.Count == 0)
                return;
            accesses.Sort((item1, item2) => item1.Cost - item2.Cost);
            _listAccesses.SelectedItem = accesses[0];
        }

        private void _btnSelect_Click(object sender, EventArgs e)
        {
            // SelectedAccessibility is passed as is, so it is null if nothing was ever selected.
            if (AccessibilitySelected != null)
                AccessibilitySelected(SelectedAccessibility);
        }

        private void RaiseAccessibilitySelected()
        {
            // Reuses the select-button path, so automatic and manual completion reach the callback
            // the same way.
            _btnSelect_Click(null, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._btnHelp = new DevExpress.XtraEditors.SimpleButton();
            this._listAccesses = new DevExpress.XtraEditors.ListBoxControl();
            this._btnSelect = new DevExpress.XtraEditors.SimpleButton();
            this._tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._listAccesses)).BeginInit();
            this.SuspendLayout();
            // 
            // _tableLayoutPanel
            // 
            this._tableLayoutPanel.ColumnCount = 1;
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.Controls.Add(this._listAccesses, 0, 1);
            this._tableLayoutPanel.Controls.Add(this._btnHelp, 0, 0);
            this._tableLayoutPanel.Controls.Add(this._btnSelect, 0, 2);
            this._tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            this._tableLayoutPanel.RowCount = 3;
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this._tableLayoutPanel.Size = new System.Drawing.Size(483, 254);
            this._tableLayoutPanel.TabIndex = 1;
            // 
            // _btnHelp
            // 
            this._btnHelp.Location = new System.Drawing.Point(0, 5);
            this._btnHelp.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this._btnHelp.Name = "_btnHelp";
            this._btnHelp.Size = new System.Drawing.Size(161, 23);
            this._btnHelp.TabIndex = 2;
            this._btnHelp.Text = "Я не знаю какой ключ выбрать";
            this._btnHelp.Click += new System.EventHandler(this._BtnHelp_Click);
            // 
            // _listAccesses
            // 
            this._listAccesses.Dock = System.Windows.Forms.DockStyle.Fill;
            this._listAccesses.Location = new System.Drawing.Point(3, 38);
            this._listAccesses.Name = "_listAccesses";
            this._listAccesses.Size = new System.Drawing.Size(477, 178);
            this._listAccesses.TabIndex = 0;
            // 
            // _btnSelect
            // 
            this._btnSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btnSelect.Location = new System.Drawing.Point(408, 224);
            this._btnSelect.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this._btnSelect.Name = "_btnSelect";
            this._btnSelect.Size = new System.Drawing.Size(75, 23);
            this._btnSelect.TabIndex = 3;
            this._btnSelect.Text = "Выбрать";
            this._btnSelect.Click += new System.EventHandler(this._btnSelect_Click);
            // 
            // SelectSaleControl
            // 
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tableLayoutPanel);
            this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "SelectSaleControl";
            this.Size = new System.Drawing.Size(483, 254);
            ((System.ComponentModel.ISupportInitialize)(this._listAccesses)).EndInit();
            this._tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region Controls

        private ListBoxControl _listAccesses;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
        private SimpleButton _btnHelp;
        private SimpleButton _btnSelect;


        #endregion
    }
}
