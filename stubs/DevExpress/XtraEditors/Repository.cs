// Stands in for the commercial DevExpress WinForms library: the editors' settings (repository items,
// the Properties of each editor and the in-cell editors of grid columns).
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    public enum ExportMode { Default, Value }

    /// <summary>Settings of one editor. The editor that owns it re-applies them on every change.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool _readOnly;
        private BorderStyles _borderStyle;
        private string _nullText = "";

        public RepositoryItem()
        {
            Appearance.Changed += (s, e) => OnPropertiesChanged();
        }

        /// <summary>Raised when a setting changes; the owning editor applies the settings.</summary>
        internal event EventHandler PropertiesChanged;

        protected internal void OnPropertiesChanged() => PropertiesChanged?.Invoke(this, EventArgs.Empty);

        public string Name { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceReadOnly { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public bool AllowFocused { get; set; } = true;
        public bool AutoHeight { get; set; } = true;
        public ExportMode ExportMode { get; set; }
        public bool ReadOnly { get => _readOnly; set { _readOnly = value; OnPropertiesChanged(); } }
        public BorderStyles BorderStyle { get => _borderStyle; set { _borderStyle = value; OnPropertiesChanged(); } }
        public string NullText { get => _nullText; set { _nullText = value; OnPropertiesChanged(); } }
        public FormatInfo EditFormat { get; } = new FormatInfo();

        public void BeginInit() { }
        public void EndInit() => OnPropertiesChanged();
    }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private char _passwordChar;
        public MaskProperties Mask { get; } = new MaskProperties();
        public char PasswordChar { get => _passwordChar; set { _passwordChar = value; OnPropertiesChanged(); } }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private TextEditStyles _textEditStyle;
        public RepositoryItemButtonEdit()
        {
            Buttons.Changed += (s, e) => OnPropertiesChanged();
        }
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get => _textEditStyle; set { _textEditStyle = value; OnPropertiesChanged(); } }
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit
    {
        public bool SingleClick { get; set; }
        public Color LinkColor { get; set; } = Color.Blue;
        public bool StartLinkOnClickingEmptySpace { get; set; } = true;
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        private decimal _minValue, _maxValue;
        private bool _isFloatValue = true;
        public decimal MinValue { get => _minValue; set { _minValue = value; OnPropertiesChanged(); } }
        public decimal MaxValue { get => _maxValue; set { _maxValue = value; OnPropertiesChanged(); } }
        public bool IsFloatValue { get => _isFloatValue; set { _isFloatValue = value; OnPropertiesChanged(); } }
        public string EditMask { get => Mask.EditMask; set { Mask.EditMask = value; OnPropertiesChanged(); } }
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        private bool _sorted;
        public RepositoryItemComboBox() : this(new ComboBoxItemCollection()) { }
        internal RepositoryItemComboBox(ComboBoxItemCollection items)
        {
            Items = items;
            items.Changed += (s, e) => OnPropertiesChanged();
        }
        public ComboBoxItemCollection Items { get; }
        public AppearanceObject AppearanceDropDown { get; } = new AppearanceObject();
        public bool Sorted { get => _sorted; set { _sorted = value; OnPropertiesChanged(); } }
        public bool ImmediatePopup { get; set; }
    }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        public RepositoryItemImageComboBox() : base(new ImageComboBoxItemCollection()) { }
        public new ImageComboBoxItemCollection Items => (ImageComboBoxItemCollection)base.Items;
        /// <summary>An ImageList, ImageCollection or SvgImageCollection.</summary>
        public object SmallImages { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }
        public ShowDropDown ShowDropDown { get; set; } = ShowDropDown.SingleClick;
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string _caption = "";
        private bool _autoWidth, _allowGrayed;
        public string Caption { get => _caption; set { _caption = value; OnPropertiesChanged(); } }
        public bool AutoWidth { get => _autoWidth; set { _autoWidth = value; OnPropertiesChanged(); } }
        public bool AllowGrayed { get => _allowGrayed; set { _allowGrayed = value; OnPropertiesChanged(); } }
        public event EventHandler CheckedChanged;
        public event EventHandler CheckStateChanged;
        internal void RaiseCheckedChanged(object editor)
        {
            CheckedChanged?.Invoke(editor, EventArgs.Empty);
            CheckStateChanged?.Invoke(editor, EventArgs.Empty);
        }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public bool ShowMenu { get; set; } = true;
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        private int _maximum = 100, _step = 10;
        public int Maximum { get => _maximum; set { _maximum = value; OnPropertiesChanged(); } }
        public int Step { get => _step; set { _step = value; OnPropertiesChanged(); } }
        public ProgressViewStyle ProgressViewStyle { get; set; }
        public Color StartColor { get; set; }
        public bool ShowTitle { get; set; }
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        private int _columns;
        public RepositoryItemRadioGroup()
        {
            Items.Changed += (s, e) => OnPropertiesChanged();
        }
        public RadioGroupItemCollection Items { get; } = new RadioGroupItemCollection();
        public int Columns { get => _columns; set { _columns = value; OnPropertiesChanged(); } }
    }

    public class RepositoryItemCollection : System.Collections.ObjectModel.Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items) { foreach (var i in items) Add(i); }
    }
}
