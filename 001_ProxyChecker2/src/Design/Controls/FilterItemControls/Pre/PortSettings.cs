/*
 * Edits a PortFilterItem's port list and its true/false Rule through a masked text box and a radio
 * group. On Load, the item's PortDiapasons are shown as single ports and ranges.
 * SaveSettingsToItem splits the text on ';' and parses the pieces into the _diapasons buffer. It
 * copies the buffer and the rule into the item only when every entry is valid. Invalid input puts
 * a DXErrorProvider error on the text box and leaves the item unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonTypes;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Mask;
using ProxyChecker2.Filters;
using ProxyChecker2.Filters.Pre;
using ProxyChecker2.Properties;
using static ProxyChecker2.Filters.Pre.PortFilterItem;

namespace ProxyChecker2.Design.Controls.FilterItemControls.Pre
{
    public class PortSettings : XtraUserControl, IFilterItemSettings
    {
        private PortFilterItem _parentItem;

        private IContainer components;
        private LabelControl labelControl1;
        private TextEdit textEdit1;
        private RadioGroup radioGroup1;
        private DXErrorProvider dxErrorProvider1;
        private LabelControl labelControl2;

        public PortSettings()
        {
            InitializeComponent();
            Load += PortSettings_Load;
        }

        private void PortSettings_Load(object sender, EventArgs e)
        {
            LoadSettingsFromItem();
        }

        public FilterItem ParentFilterItem
        {
            get => _parentItem;
            set
            {
                // Values of any other type, and null, are ignored.
                if (value is PortFilterItem item)
                {
                    _parentItem = item;
                }
            }
        }

        public void LoadSettingsFromItem()
        {
            radioGroup1.EditValue = _parentItem.Rule;
            var ports = new List<string>();
            foreach (var item in _parentItem.PortDiapasons)
            {
                // A range whose bounds are equal is shown as a single port: {80,80} becomes 80,
                // while {8000,8080} becomes 8000-8080, the same forms SaveSettingsToItem accepts.
                if (item.Min == item.Max)
                {
                    ports.Add(item.Min.ToString());
                }
                else
                {
                    ports.Add($"{item.Min}-{item.Max}");
                }
            }

            textEdit1.Text = ports.JoinToString(";");
        }

        /// <summary>
        /// Scratch buffer reused across saves. It is cleared at the start of each call and holds
        /// results only until they are copied into the item.
        /// </summary>
        private readonly List<PortDiapason> _diapasons = new List<PortDiapason>();

        public bool SaveSettingsToItem()
        {
            _diapasons.Clear();
            dxErrorProvider1.ClearErrors();
            var fail = false;

            try
            {
                var text = textEdit1.Text.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);

                // Empty text, or text made only of semicolons, yields no entries and is rejected.
                if (text.Length == 0)
                {
                    fail = true;
                }
                
                foreach (var item in text)
                {
                    var pd = new PortDiapason();
                    // Text without '-' is a single port; otherwise the first two parts are the
                    // bounds. Ports must lie in 1..65535 (0xFFFF), with Min not above Max. So
                    // 80;8000-8080 gives {80,80} and {8000,8080}, while 0 or 9000-8000 fails.
                    var parts = item.Split('-');

                    if (parts.Length == 1)
                    {
                        pd.Min = pd.Max = int.Parse(parts[0]);
                        if (pd.Min <= 0 || pd.Min > 0xFFFF)
                        {
                            fail = true;
                            break;
                        }
                    }
                    else
                    {
                        pd.Min = int.Parse(parts[0]);
                        pd.Max = int.Parse(parts[1]);
                        if (pd.Min <= 0 || pd.Min > 0xFFFF || pd.Max <= 0 || pd.Max > 0xFFFF || pd.Min > pd.Max)
                        {
                            fail = true;
                            break;
                        }
                    }

                    _diapasons.Add(pd);
                }
            }
            catch (Exception)
            {
                // When int.Parse throws on an empty or non-numeric part, such as the empty left
                // side of -5, the input counts as a validation failure.
                fail = true;
            }

            if (fail)
            {
                dxErrorProvider1.SetError(textEdit1, ProxyChecker2StringResources.некорректное_значение);
                return false;
            }

            // The item's list is cleared and refilled in place only after all entries have passed,
            // and then the rule is written.
            _parentItem.PortDiapasons.Clear();
            _parentItem.PortDiapasons.AddRange(_diapasons);
            _parentItem.Rule = (bool) radioGroup1.EditValue;

            return true;
        }

        public void ClearErrors()
        {
            dxErrorProvider1.ClearErrors();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            labelControl1 = new LabelControl();
            textEdit1 = new TextEdit();
            radioGroup1 = new RadioGroup();
            dxErrorProvider1 = new DXErrorProvider();
            labelControl2 = new LabelControl();
            ((ISupportInitialize) textEdit1.Properties).BeginInit();
            ((ISupportInitialize) radioGroup1.Properties).BeginInit();
            ((ISupportInitialize) dxErrorProvider1).BeginInit();
            SuspendLayout();

            labelControl1.Location = new Point(3, 35);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new Size(33, 13);
            labelControl1.TabIndex = 0;
            labelControl1.Text = ProxyChecker2StringResources.порты;

            textEdit1.Location = new Point(42, 32);
            textEdit1.Name = "textEdit1";
            textEdit1.Properties.Mask.EditMask = "(\\d{0,5}|\\d{0,5}-\\d{0,5})(;\\d{0,5}|;\\d{0,5}-\\d{0,5})*";
            textEdit1.Properties.Mask.MaskType = MaskType.RegEx;
            textEdit1.Properties.Mask.ShowPlaceHolders = false;
            textEdit1.Size = new Size(169, 20);
            textEdit1.TabIndex = 1;

            radioGroup1.EditValue = true;
            radioGroup1.Location = new Point(3, 3);
            radioGroup1.Name = "radioGroup1";
            radioGroup1.Properties.Appearance.BackColor = Color.Transparent;
            radioGroup1.Properties.Appearance.Options.UseBackColor = true;
            radioGroup1.Properties.BorderStyle = BorderStyles.NoBorder;
            radioGroup1.Properties.Columns = 2;
            radioGroup1.Properties.Items.AddRange(new[]
            {
                new RadioGroupItem(true, ProxyChecker2StringResources.разрешить),
                new RadioGroupItem(false, ProxyChecker2StringResources.запретить)
            });
            radioGroup1.Size = new Size(192, 19);
            radioGroup1.TabIndex = 0;
            radioGroup1.ToolTip = ProxyChecker2StringResources.разрешить_или_запретить_нижепереч;

            dxErrorProvider1.ContainerControl = this;

            labelControl2.Appearance.BackColor = Color.Transparent;
            labelControl2.Appearance.ForeColor = Color.FromArgb(64, 64, 64);
            labelControl2.Appearance.Options.UseBackColor = true;
            labelControl2.Appearance.Options.UseForeColor = true;
            labelControl2.Location = new Point(3, 58);
            labelControl2.Name = "labelControl2";
            labelControl2.Padding = new Padding(3);
            labelControl2.Size = new Size(222, 45);
            labelControl2.TabIndex = 8;
            labelControl2.Text = ProxyChecker2StringResources.введите_номера_портов_или_их_диап;

            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(labelControl2);
            Controls.Add(radioGroup1);
            Controls.Add(textEdit1);
            Controls.Add(labelControl1);
            Name = "PortSettings";
            Size = new Size(319, 167);
            ((ISupportInitialize) textEdit1.Properties).EndInit();
            ((ISupportInitialize) radioGroup1.Properties).EndInit();
            ((ISupportInitialize) dxErrorProvider1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
