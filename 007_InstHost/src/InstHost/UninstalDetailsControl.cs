/*
 * Shows two uninstall options as DevExpress check boxes, each followed by a gray, wrapped hint
 * label, stacked in a one-column table that fills the control. The ProgramFiles and AppData
 * properties read and write the two check states, so a caller can set them before showing the
 * control and read the user's choices afterwards. The constructor makes two static calls and then
 * InitializeComponent, which creates the child controls, sets their layout and appearance, and
 * adds the table to the control. Almost every step of that setup goes through a small static
 * helper that casts an object argument to the expected WinForms or DevExpress type and sets or
 * reads one member.
 */
#pragma warning disable CS1591, CS3009, CS1634, CS1635, CS0108, CS0109, RECS0091, RECS0092, RECS0093, RECS0094, RECS0095, RECS0096, RECS0097, RECS0098, RECS0164, RECS0165, RECS01145
namespace InstHost
{
    public partial class UninstalDetailsControl
      : DevExpress.XtraEditors.XtraUserControl
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the four child controls in rows 0 to 3 of its single column, with a fifth row
        /// sized by percent below them.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        /// <summary>
        /// Sits in row 0, and its Checked state is the ProgramFiles property.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit programFilesCheckEdit;
        /// <summary>
        /// Sits in row 2, and its Checked state is the AppData property.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit appDataCheckEdit;
        /// <summary>
        /// Gray hint text in row 1, under programFilesCheckEdit.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl programFilesLabel;
        /// <summary>
        /// Gray hint text in row 3, under appDataCheckEdit.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl appDataLabel;

        /// <summary>
        /// The getter goes through GetChecked and the setter sets Checked directly, with the same
        /// effect as direct access both ways.
        /// </summary>
        public bool ProgramFiles
        {
            get
            {
                return GetChecked(this.programFilesCheckEdit);
            }
            set
            {
                this.programFilesCheckEdit.Checked = value;
            }
        }

        /// <summary>
        /// The getter reads Checked directly and the setter goes through SetChecked, with the same
        /// effect as direct access both ways.
        /// </summary>
        public bool AppData
        {
            get
            {
                return this.appDataCheckEdit.Checked;
            }
            set
            {
                SetChecked(this.appDataCheckEdit, value);
            }
        }

        public UninstalDetailsControl()
        {
            // Both static calls run before InitializeComponent, so no child control exists yet
            // while they run.
            InitializeRuntime();
            vl6s8WTbnJaSi7h0e5O(this);
            InitializeComponent();
        }

        /// <summary>
        /// Disposes components only on an explicit dispose (disposing true) and only if it was
        /// created, then hands off to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and check-box initialization are suspended first, so the many property changes
        /// take effect in one pass when the matching calls run at the end. Rows are 24, 40, 24 and
        /// 40 pixels plus a 100% row, so of the 182-pixel height the last row gets 182 - 128 = 54.
        /// Positions follow from row heights and top margins: programFilesLabel sits at y 24 + 3 =
        /// 27, appDataCheckEdit at 64 + 2 = 66, and appDataLabel at 88 + 3 = 91. The labels'
        /// 23-pixel left margin leaves them 424 - 23 - 3 = 398 pixels of width.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.appDataLabel = new DevExpress.XtraEditors.LabelControl();
            this.programFilesCheckEdit = new DevExpress.XtraEditors.CheckEdit();
            this.appDataCheckEdit = new DevExpress.XtraEditors.CheckEdit();
            this.programFilesLabel = new DevExpress.XtraEditors.LabelControl();
            SuspendControlLayout(this.tableLayoutPanel);
            BeginInit(GetProperties(this.programFilesCheckEdit));
            BeginInit(GetProperties(this.appDataCheckEdit));
            SuspendOwnLayout(this);

            this.tableLayoutPanel.ColumnCount = 1;
            ((System.Windows.Forms.TableLayoutColumnStyleCollection)GetColumnStyles(this.tableLayoutPanel)).Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
            AddToCell(GetTableControls(this.tableLayoutPanel), this.appDataLabel, 0, 3);
            ((System.Windows.Forms.TableLayoutControlCollection)GetTableControls(this.tableLayoutPanel)).Add(this.programFilesCheckEdit, 0, 0);
            AddToCell(GetTableControls(this.tableLayoutPanel), this.appDataCheckEdit, 0, 2);
            AddToCell(GetTableControls(this.tableLayoutPanel), this.programFilesLabel, 0, 1);
            SetDock(this.tableLayoutPanel, System.Windows.Forms.DockStyle.Fill);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            SetName(this.tableLayoutPanel, GetString(2792));
            this.tableLayoutPanel.RowCount = 5;
            AddRowStyle(GetRowStyles(this.tableLayoutPanel), new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24f));
            ((System.Windows.Forms.TableLayoutRowStyleCollection)GetRowStyles(this.tableLayoutPanel)).Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40f));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24f));
            ((System.Windows.Forms.TableLayoutRowStyleCollection)GetRowStyles(this.tableLayoutPanel)).Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40f));
            ((System.Windows.Forms.TableLayoutRowStyleCollection)GetRowStyles(this.tableLayoutPanel)).Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
            SetSize(this.tableLayoutPanel, new System.Drawing.Size(424, 182));
            SetTabIndex(this.tableLayoutPanel, 0);

            SetForeColor(this.appDataLabel.Appearance, GetHintColor());
            SetVAlignment(((DevExpress.Utils.AppearanceObject)GetLabelAppearance(this.appDataLabel)).TextOptions, DevExpress.Utils.VertAlignment.Top);
            SetWordWrap(GetTextOptions(GetLabelAppearance(this.appDataLabel)), DevExpress.Utils.WordWrap.Wrap);
            SetAutoSizeMode(this.appDataLabel, DevExpress.XtraEditors.LabelAutoSizeMode.Vertical);
            SetDock(this.appDataLabel, System.Windows.Forms.DockStyle.Fill);
            ((System.Windows.Forms.Control)this.appDataLabel).Location = new System.Drawing.Point(23, 91);
            SetMargin(this.appDataLabel, new System.Windows.Forms.Padding(23, 3, 3, 3));
            SetName(this.appDataLabel, GetString(3160));
            SetSize(this.appDataLabel, new System.Drawing.Size(398, 34));
            SetTabIndex(this.appDataLabel, 3);
            SetText(this.appDataLabel, GetString(3190));

            SetAnchor(this.programFilesCheckEdit, System.Windows.Forms.AnchorStyles.Left);
            SetLocation(this.programFilesCheckEdit, new System.Drawing.Point(1, 2));
            SetMargin(this.programFilesCheckEdit, new System.Windows.Forms.Padding(1, 2, 1, 3));
            SetName(this.programFilesCheckEdit, GetString(3418));
            SetAllowFocused(GetProperties(this.programFilesCheckEdit), false);
            SetFont(((DevExpress.XtraEditors.Repository.RepositoryItem)GetProperties(this.programFilesCheckEdit)).Appearance, new System.Drawing.Font((string)GetString(888), 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204));
            SetUseFont(((DevExpress.XtraEditors.Repository.RepositoryItem)this.programFilesCheckEdit.Properties).Appearance.Options, true);
            ((DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit)GetProperties(this.programFilesCheckEdit)).AutoWidth = true;
            SetCaption(GetProperties(this.programFilesCheckEdit), GetString(3450));
            SetSize(this.programFilesCheckEdit, new System.Drawing.Size(292, 19));
            SetTabIndex(this.programFilesCheckEdit, 0);

            ((System.Windows.Forms.Control)this.appDataCheckEdit).Anchor = System.Windows.Forms.AnchorStyles.Left;
            SetLocation(this.appDataCheckEdit, new System.Drawing.Point(1, 66));
            SetMargin(this.appDataCheckEdit, new System.Windows.Forms.Padding(1, 2, 1, 3));
            SetName(this.appDataCheckEdit, GetString(3536));
            SetAllowFocused(GetProperties(this.appDataCheckEdit), false);
            SetFont(GetItemAppearance(GetProperties(this.appDataCheckEdit)), new System.Drawing.Font((string)GetString(888), 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204));
            SetUseFont(GetOptions(GetItemAppearance(GetProperties(this.appDataCheckEdit))), true);
            ((DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit)GetProperties(this.appDataCheckEdit)).AutoWidth = true;
            SetCaption(this.appDataCheckEdit.Properties, GetString(3558));
            SetSize(this.appDataCheckEdit, new System.Drawing.Size(283, 19));
            SetTabIndex(this.appDataCheckEdit, 1);

            ((DevExpress.Utils.AppearanceObject)this.programFilesLabel.Appearance).ForeColor = GetHintColor();
            SetVAlignment(((DevExpress.Utils.AppearanceObject)GetLabelAppearance(this.programFilesLabel)).TextOptions, DevExpress.Utils.VertAlignment.Top);
            SetWordWrap(((DevExpress.Utils.AppearanceObject)this.programFilesLabel.Appearance).TextOptions, DevExpress.Utils.WordWrap.Wrap);
            SetAutoSizeMode(this.programFilesLabel, DevExpress.XtraEditors.LabelAutoSizeMode.Vertical);
            SetDock(this.programFilesLabel, System.Windows.Forms.DockStyle.Fill);
            SetLocation(this.programFilesLabel, new System.Drawing.Point(23, 27));
            ((System.Windows.Forms.Control)this.programFilesLabel).Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
            SetName(this.programFilesLabel, GetString(3644));
            SetSize(this.programFilesLabel, new System.Drawing.Size(398, 34));
            SetTabIndex(this.programFilesLabel, 2);
            ((System.Windows.Forms.Control)this.programFilesLabel).Text = (string)GetString(3674);

            ((DevExpress.Utils.AppearanceObject)GetControlAppearance(this)).BackColor = GetBackColor();
            ((DevExpress.Utils.AppearanceOptions)GetOptions(GetControlAppearance(this))).UseBackColor = true;
            SetAutoScaleDimensions(this, new System.Drawing.SizeF(6f, 13f));
            SetAutoScaleMode(this, System.Windows.Forms.AutoScaleMode.Font);
            AddControl(this.Controls, this.tableLayoutPanel);
            SetOwnName(this, GetString(3910));
            this.Size = new System.Drawing.Size(424, 182);
            ResumeControlLayout(this.tableLayoutPanel, false);
            PerformControlLayout(this.tableLayoutPanel);
            EndInit(GetProperties(this.programFilesCheckEdit));
            EndInit(this.appDataCheckEdit.Properties);
            ResumeOwnLayout(this, false);
        }

        /// <summary>
        /// Throws InvalidCastException if the argument is not a CheckEdit, and
        /// NullReferenceException if it is null.
        /// </summary>
        internal static bool GetChecked(object a)
        {
            return ((DevExpress.XtraEditors.CheckEdit)a).Checked;
        }

        /// <summary>
        /// Follows the same cast rules as GetChecked.
        /// </summary>
        internal static void SetChecked(object a, bool b)
        {
            ((DevExpress.XtraEditors.CheckEdit)a).Checked = b;
        }

        internal static void InitializeRuntime()
        {
            GR50EODVpTkJtmc5mc.QrerKrWjYQIwlBCSRJ.FwtDF6qzE5bBW();
        }

        internal static void SuspendControlLayout(object a)
        {
            ((System.Windows.Forms.Control)a).SuspendLayout();
        }

        /// <summary>
        /// Returns the check box's repository item, which InitializeComponent passes to BeginInit,
        /// EndInit and the caption, font and focus setters.
        /// </summary>
        internal static object GetProperties(object a)
        {
            return ((DevExpress.XtraEditors.CheckEdit)a).Properties;
        }

        /// <summary>
        /// Opens an initialization batch that needs a matching EndInit; InitializeComponent makes
        /// one for each check box.
        /// </summary>
        internal static void BeginInit(object a)
        {
            ((System.ComponentModel.ISupportInitialize)a).BeginInit();
        }

        internal static void SuspendOwnLayout(object a)
        {
            ((System.Windows.Forms.Control)a).SuspendLayout();
        }

        internal static object GetColumnStyles(object a)
        {
            return ((System.Windows.Forms.TableLayoutPanel)a).ColumnStyles;
        }

        internal static object GetTableControls(object a)
        {
            return ((System.Windows.Forms.TableLayoutPanel)a).Controls;
        }

        /// <summary>
        /// c is the column and d the row, so check boxes go to rows 0 and 2 and labels to rows 1
        /// and 3 of column 0.
        /// </summary>
        internal static void AddToCell(object a, object b, int c, int d)
        {
            ((System.Windows.Forms.TableLayoutControlCollection)a).Add((System.Windows.Forms.Control)b, c, d);
        }

        internal static void SetDock(object a, System.Windows.Forms.DockStyle b)
        {
            ((System.Windows.Forms.Control)a).Dock = b;
        }

        /// <summary>
        /// Returns the result for key a typed as object; each caller casts it to string.
        /// </summary>
        internal static object GetString(int a)
        {
            return (object)xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(a);
        }

        /// <summary>
        /// Has the same effect as SetOwnName.
        /// </summary>
        internal static void SetName(object a, object b)
        {
            ((System.Windows.Forms.Control)a).Name = (string)b;
        }

        internal static object GetRowStyles(object a)
        {
            return (object)((System.Windows.Forms.TableLayoutPanel)a).RowStyles;
        }

        /// <summary>
        /// Returns the index of the new style, which InitializeComponent ignores.
        /// </summary>
        internal static int AddRowStyle(object a, object b)
        {
            return ((System.Windows.Forms.TableLayoutRowStyleCollection)a).Add((System.Windows.Forms.RowStyle)b);
        }

        internal static void SetSize(object a, System.Drawing.Size b)
        {
            ((System.Windows.Forms.Control)a).Size = b;
        }

        internal static void SetTabIndex(object a, int b)
        {
            ((System.Windows.Forms.Control)a).TabIndex = b;
        }

        /// <summary>
        /// Gives both hint labels the same gray text.
        /// </summary>
        internal static System.Drawing.Color GetHintColor()
        {
            return System.Drawing.Color.Gray;
        }

        internal static void SetForeColor(object a, System.Drawing.Color b)
        {
            ((DevExpress.Utils.AppearanceObject)a).ForeColor = b;
        }

        internal static object GetLabelAppearance(object a)
        {
            return (object)((DevExpress.XtraEditors.LabelControl)a).Appearance;
        }

        internal static void SetVAlignment(object a, DevExpress.Utils.VertAlignment b)
        {
            ((DevExpress.Utils.TextOptions)a).VAlignment = b;
        }

        internal static object GetTextOptions(object a)
        {
            return (object)((DevExpress.Utils.AppearanceObject)a).TextOptions;
        }

        internal static void SetWordWrap(object a, DevExpress.Utils.WordWrap b)
        {
            ((DevExpress.Utils.TextOptions)a).WordWrap = b;
        }

        internal static void SetAutoSizeMode(object a, DevExpress.XtraEditors.LabelAutoSizeMode b)
        {
            ((DevExpress.XtraEditors.LabelControl)a).AutoSizeMode = b;
        }

        internal static void SetMargin(object a, System.Windows.Forms.Padding b)
        {
            ((System.Windows.Forms.Control)a).Margin = b;
        }

        internal static void SetText(object a, object b)
        {
            ((System.Windows.Forms.Control)a).Text = (string)b;
        }

        internal static void SetAnchor(object a, System.Windows.Forms.AnchorStyles b)
        {
            ((System.Windows.Forms.Control)a).Anchor = b;
        }

        internal static void SetLocation(object a, System.Drawing.Point b)
        {
            ((System.Windows.Forms.Control)a).Location = b;
        }

        internal static void SetAllowFocused(object a, bool b)
        {
            ((DevExpress.XtraEditors.Repository.RepositoryItem)a).AllowFocused = b;
        }

        internal static void SetFont(object a, object b)
        {
            ((DevExpress.Utils.AppearanceObject)a).Font = (System.Drawing.Font)b;
        }

        internal static void SetUseFont(object a, bool b)
        {
            ((DevExpress.Utils.AppearanceOptions)a).UseFont = b;
        }

        internal static void SetCaption(object a, object b)
        {
            ((DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit)a).Caption = (string)b;
        }

        internal static object GetItemAppearance(object a)
        {
            return (object)((DevExpress.XtraEditors.Repository.RepositoryItem)a).Appearance;
        }

        internal static object GetOptions(object a)
        {
            return (object)((DevExpress.Utils.AppearanceObject)a).Options;
        }

        internal static object GetControlAppearance(object a)
        {
            return (object)((DevExpress.XtraEditors.XtraUserControl)a).Appearance;
        }

        /// <summary>
        /// White background, which takes effect because InitializeComponent also sets UseBackColor
        /// to true.
        /// </summary>
        internal static System.Drawing.Color GetBackColor()
        {
            return System.Drawing.Color.White;
        }

        /// <summary>
        /// With AutoScaleMode.Font, WinForms compares these 6x13 design-time font dimensions with
        /// the runtime font to rescale the control.
        /// </summary>
        internal static void SetAutoScaleDimensions(object a, System.Drawing.SizeF b)
        {
            ((System.Windows.Forms.ContainerControl)a).AutoScaleDimensions = b;
        }

        internal static void SetAutoScaleMode(object a, System.Windows.Forms.AutoScaleMode b)
        {
            ((System.Windows.Forms.ContainerControl)a).AutoScaleMode = b;
        }

        internal static void AddControl(object a, object b)
        {
            ((System.Windows.Forms.Control.ControlCollection)a).Add((System.Windows.Forms.Control)b);
        }

        internal static void SetOwnName(object a, object b)
        {
            ((System.Windows.Forms.Control)a).Name = (string)b;
        }

        /// <summary>
        /// With b false, the layout is deferred; InitializeComponent then runs it with
        /// PerformControlLayout.
        /// </summary>
        internal static void ResumeControlLayout(object a, bool b)
        {
            ((System.Windows.Forms.Control)a).ResumeLayout(b);
        }

        internal static void PerformControlLayout(object a)
        {
            ((System.Windows.Forms.Control)a).PerformLayout();
        }

        /// <summary>
        /// Closes the batch opened by BeginInit.
        /// </summary>
        internal static void EndInit(object a)
        {
            ((System.ComponentModel.ISupportInitialize)a).EndInit();
        }

        /// <summary>
        /// This is the last setup step, and with b false no layout is forced here.
        /// </summary>
        internal static void ResumeOwnLayout(object a, bool b)
        {
            ((System.Windows.Forms.Control)a).ResumeLayout(b);
        }
    }
}
