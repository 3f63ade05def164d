// Stands in for the commercial DevExpress WinForms library: value editors on the nearest WinForms
// control. Each keeps its settings in Properties (applied on every change) and its value in
// EditValue.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class TextEdit : TextBox
    {
        private object _editValue;
        private bool _settingValue;
        private string _lastValid = "";

        public TextEdit() : this(new RepositoryItemTextEdit()) { }

        internal TextEdit(RepositoryItemTextEdit properties)
        {
            Properties = properties;
            properties.PropertiesChanged += (s, e) =>
            {
                ApplyProperties();
                PropertiesChanged?.Invoke(this, EventArgs.Empty);
            };
        }

        public RepositoryItemTextEdit Properties { get; }
        public new BorderStyles BorderStyle { get => Properties.BorderStyle; set => Properties.BorderStyle = value; }

        public event EventHandler EditValueChanged;
        public event EventHandler PropertiesChanged;

        public object EditValue
        {
            get => _editValue;
            set
            {
                _editValue = value;
                _settingValue = true;
                Text = value?.ToString() ?? "";
                _lastValid = Text;
                _settingValue = false;
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void ApplyProperties()
        {
            ReadOnly = Properties.ReadOnly;
            PasswordChar = Properties.PasswordChar;
            base.BorderStyle = BorderStyleMap.ToWinForms(Properties.BorderStyle, System.Windows.Forms.BorderStyle.Fixed3D);
            Properties.Appearance.ApplyTo(this);
            var h = Properties.Appearance.TextOptions.HAlignment;
            TextAlign = h == HorzAlignment.Center ? HorizontalAlignment.Center : h == HorzAlignment.Far ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (Properties.Mask.Accepts(Text)) _lastValid = Text;
            if (_settingValue) return;
            _editValue = Text;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A RegEx mask keeps the last text that matched it whole.</summary>
        protected override void OnValidating(CancelEventArgs e)
        {
            if (!Properties.Mask.Accepts(Text)) Text = _lastValid;
            base.OnValidating(e);
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() : base(new RepositoryItemMemoEdit())
        {
            Multiline = true;
            AcceptsReturn = true;
            ScrollBars = ScrollBars.Vertical;
        }

        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
    }

    /// <summary>A text box with buttons at its right edge (Properties.Buttons); a click raises ButtonClick.</summary>
    public class ButtonEdit : TextEdit
    {
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty };

        public ButtonEdit() : this(new RepositoryItemButtonEdit()) { }

        internal ButtonEdit(RepositoryItemButtonEdit properties) : base(properties)
        {
            Controls.Add(_buttons);
        }

        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;

        public event ButtonPressedEventHandler ButtonClick;

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            if (Properties.TextEditStyle != TextEditStyles.Standard) ReadOnly = true;
            _buttons.Controls.Clear();
            foreach (var b in Properties.Buttons)
            {
                var button = new Button { Text = b.DisplayText, Width = 22, Height = Math.Max(16, ClientSize.Height), Margin = Padding.Empty, Cursor = Cursors.Default };
                button.Click += (s, e) => ButtonClick?.Invoke(this, new ButtonPressedEventArgs());
                _buttons.Controls.Add(button);
            }
        }
    }

    /// <summary>A text box whose text is a link, opened on a click.</summary>
    public class HyperLinkEdit : TextEdit
    {
        public HyperLinkEdit() : base(new RepositoryItemHyperLinkEdit())
        {
            Cursor = Cursors.Hand;
            ForeColor = Color.Blue;
        }

        public new RepositoryItemHyperLinkEdit Properties => (RepositoryItemHyperLinkEdit)base.Properties;

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            ForeColor = Properties.LinkColor;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (Properties.SingleClick) OpenLink();
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (!Properties.SingleClick) OpenLink();
        }

        private void OpenLink()
        {
            if (!string.IsNullOrWhiteSpace(Text)) Process.Start(Text);
        }
    }

    public class CheckEdit : CheckBox
    {
        private string _toolTip;

        public CheckEdit()
        {
            Properties.PropertiesChanged += (s, e) => ApplyProperties();
        }

        public RepositoryItemCheckEdit Properties { get; } = new RepositoryItemCheckEdit();
        public object MenuManager { get; set; }
        public string ToolTip { get => _toolTip; set { _toolTip = value; ToolTipController.SetShared(this, value); } }

        /// <summary>The check state as a bool, or null when grayed.</summary>
        public object EditValue
        {
            get => ThreeState && CheckState == CheckState.Indeterminate ? null : (object)Checked;
            set
            {
                if (value == null || value is DBNull) CheckState = ThreeState ? CheckState.Indeterminate : CheckState.Unchecked;
                else Checked = Convert.ToBoolean(value);
            }
        }

        private void ApplyProperties()
        {
            Text = Properties.Caption;
            AutoSize = Properties.AutoWidth;
            ThreeState = Properties.AllowGrayed;
            AutoCheck = !Properties.ReadOnly;
            SetStyle(ControlStyles.Selectable, Properties.AllowFocused);
            Properties.Appearance.ApplyTo(this);
        }

        protected override void OnCheckStateChanged(EventArgs e)
        {
            base.OnCheckStateChanged(e);
            Properties.RaiseCheckedChanged(this);
        }
    }

    public class SpinEdit : NumericUpDown
    {
        private string _toolTip;

        public SpinEdit()
        {
            Minimum = int.MinValue;
            Maximum = int.MaxValue;
            Properties.PropertiesChanged += (s, e) => ApplyProperties();
        }

        public RepositoryItemSpinEdit Properties { get; } = new RepositoryItemSpinEdit();
        public string ToolTip { get => _toolTip; set { _toolTip = value; ToolTipController.SetShared(this, value); } }

        public object EditValue
        {
            get => Value;
            set => Value = Math.Max(Minimum, Math.Min(Maximum, value == null ? 0m : Convert.ToDecimal(value)));
        }

        /// <summary>MinValue and MaxValue both 0 leave the value unlimited.</summary>
        private void ApplyProperties()
        {
            bool limited = Properties.MinValue != 0 || Properties.MaxValue != 0;
            Minimum = limited ? Properties.MinValue : int.MinValue;
            Maximum = limited ? Math.Max(Properties.MinValue, Properties.MaxValue) : int.MaxValue;
            var mask = Properties.Mask.EditMask ?? "";
            DecimalPlaces = mask.Length > 1 && "nNfF".IndexOf(mask[0]) >= 0 && int.TryParse(mask.Substring(1), out var places) ? places :
                Properties.IsFloatValue ? 2 : 0;
            ReadOnly = Properties.ReadOnly;
            Properties.Appearance.ApplyTo(this);
        }
    }

    public class ComboBoxEdit : ComboBox
    {
        private object _editValue;
        private bool _syncing;
        private string _toolTip;

        public ComboBoxEdit() : this(new RepositoryItemComboBox()) { }

        internal ComboBoxEdit(RepositoryItemComboBox properties)
        {
            Properties = properties;
            properties.PropertiesChanged += (s, e) => ApplyProperties();
        }

        public RepositoryItemComboBox Properties { get; }
        public string ToolTip { get => _toolTip; set { _toolTip = value; ToolTipController.SetShared(this, value); } }

        /// <summary>The chosen item's value, or the typed text.</summary>
        public object EditValue
        {
            get => _editValue;
            set
            {
                _editValue = value;
                ShowValue();
            }
        }

        internal virtual object ItemValue(object item) => item;

        private void ShowValue()
        {
            _syncing = true;
            int index = -1;
            for (int i = 0; i < Items.Count && index < 0; i++)
                if (Equals(ItemValue(Items[i]), _editValue)) index = i;
            SelectedIndex = index;
            if (index < 0 && DropDownStyle == ComboBoxStyle.DropDown) Text = _editValue?.ToString() ?? "";
            _syncing = false;
        }

        private void ApplyProperties()
        {
            _syncing = true;
            DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            Sorted = Properties.Sorted;
            Items.Clear();
            Items.AddRange(Properties.Items.ToArray());
            Enabled = !Properties.ReadOnly;
            Properties.Appearance.ApplyTo(this);
            _syncing = false;
            ShowValue();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (_syncing || SelectedIndex < 0) return;
            _editValue = ItemValue(SelectedItem);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (_syncing || SelectedIndex >= 0 || DropDownStyle != ComboBoxStyle.DropDown) return;
            _editValue = Text;
        }
    }

    /// <summary>A combo box of ImageComboBoxItem: shows descriptions, its value is the item's Value.</summary>
    public class ImageComboBoxEdit : ComboBoxEdit
    {
        public ImageComboBoxEdit() : base(new RepositoryItemImageComboBox()) { }
        public new RepositoryItemImageComboBox Properties => (RepositoryItemImageComboBox)base.Properties;
        internal override object ItemValue(object item) => (item as ImageComboBoxItem)?.Value;
    }

    public class PictureEdit : PictureBox
    {
        public PictureEdit()
        {
            SizeMode = PictureBoxSizeMode.CenterImage;
            Properties.PropertiesChanged += (s, e) => ApplyProperties();
        }

        public RepositoryItemPictureEdit Properties { get; } = new RepositoryItemPictureEdit();

        /// <summary>The picture: an Image, or the bytes of one.</summary>
        public object EditValue
        {
            get => Image;
            set => Image = value as Image ?? (value is byte[] bytes && bytes.Length > 0 ? Image.FromStream(new MemoryStream(bytes)) : null);
        }

        private void ApplyProperties()
        {
            base.BorderStyle = BorderStyleMap.ToWinForms(Properties.BorderStyle, System.Windows.Forms.BorderStyle.None);
            Properties.Appearance.ApplyTo(this);
        }

        public new BorderStyles BorderStyle { get => Properties.BorderStyle; set => Properties.BorderStyle = value; }
    }

    public class ProgressBarControl : ProgressBar
    {
        public ProgressBarControl()
        {
            Properties.PropertiesChanged += (s, e) => ApplyProperties();
        }

        public RepositoryItemProgressBar Properties { get; } = new RepositoryItemProgressBar();
        public object MenuManager { get; set; }

        public int Position
        {
            get => Value;
            set => Value = Math.Max(Minimum, Math.Min(Maximum, value));
        }

        public object EditValue
        {
            get => Position;
            set => Position = value == null ? Minimum : Convert.ToInt32(value);
        }

        private void ApplyProperties()
        {
            Maximum = Properties.Maximum;
            Step = Properties.Step;
            Properties.Appearance.ApplyTo(this);
        }
    }

    /// <summary>Radio buttons for Properties.Items, laid out in Properties.Columns columns.</summary>
    public class RadioGroup : Panel
    {
        private RadioButton[] _buttons = new RadioButton[0];
        private bool _syncing;
        private string _toolTip;

        public RadioGroup()
        {
            Properties.PropertiesChanged += (s, e) => ApplyProperties();
        }

        public RepositoryItemRadioGroup Properties { get; } = new RepositoryItemRadioGroup();
        public string ToolTip { get => _toolTip; set { _toolTip = value; ToolTipController.SetShared(this, value); } }

        private object _editValue;

        /// <summary>The checked item's value.</summary>
        public object EditValue
        {
            get => _editValue;
            set { _editValue = value; ShowValue(); }
        }

        private void ShowValue()
        {
            _syncing = true;
            for (int i = 0; i < _buttons.Length; i++)
                _buttons[i].Checked = Equals(Properties.Items[i].Value, _editValue);
            _syncing = false;
        }

        private void ApplyProperties()
        {
            BorderStyle = BorderStyleMap.ToWinForms(Properties.BorderStyle, BorderStyle.FixedSingle);
            Properties.Appearance.ApplyTo(this);
            if (_buttons.Length != Properties.Items.Count || _buttons.Where((b, i) => b.Text != Properties.Items[i].Description).Any())
            {
                Controls.Clear();
                _buttons = Properties.Items.Select(item => new RadioButton { Text = item.Description, AutoCheck = true }).ToArray();
                foreach (var b in _buttons)
                {
                    b.CheckedChanged += Button_CheckedChanged;
                    Controls.Add(b);
                }
                LayoutButtons();
                ShowValue();
            }
            foreach (var b in _buttons) b.Enabled = !Properties.ReadOnly;
        }

        private void Button_CheckedChanged(object sender, EventArgs e)
        {
            var button = (RadioButton)sender;
            if (_syncing || !button.Checked) return;
            _editValue = Properties.Items[Array.IndexOf(_buttons, button)].Value;
        }

        private void LayoutButtons()
        {
            if (_buttons.Length == 0) return;
            int columns = Properties.Columns > 0 ? Properties.Columns : _buttons.Length;
            int rows = (_buttons.Length + columns - 1) / columns;
            int w = ClientSize.Width / columns, h = ClientSize.Height / rows;
            for (int i = 0; i < _buttons.Length; i++)
                _buttons[i].Bounds = new Rectangle(i % columns * w, i / columns * h, w, h);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            LayoutButtons();
        }
    }
}
