// Stands in for the commercial DevExpress WinForms library: DevExpress.XtraEditors.Controls (editor
// buttons, list items, editor events), .Mask and .DXErrorProvider, on plain System.Windows.Forms.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, Style3D }
    public enum ButtonPredefines { Ellipsis, Combo }
    public enum TextEditStyles { Standard, DisableTextEditor }
    public enum ShowDropDown { SingleClick, Never }
    public enum ExceptionMode { DisplayError }
    public enum ProgressViewStyle { Solid }

    internal static class BorderStyleMap
    {
        /// <summary>The WinForms border for a DevExpress one; Default gives <paramref name="defaultStyle"/>.</summary>
        public static BorderStyle ToWinForms(BorderStyles style, BorderStyle defaultStyle) =>
            style == BorderStyles.Default ? defaultStyle :
            style == BorderStyles.NoBorder ? BorderStyle.None :
            style == BorderStyles.Style3D ? BorderStyle.Fixed3D : BorderStyle.FixedSingle;
    }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; set; }

        /// <summary>The text a plain button shows for this kind.</summary>
        internal string DisplayText =>
            Kind == ButtonPredefines.Combo ? "\u25BE" : "...";
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        internal event EventHandler Changed;
        public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) Add(b); }
        protected override void InsertItem(int index, EditorButton item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>A list item shown as its description, with a value and an image.</summary>
    public class ImageComboBoxItem
    {
        public ImageComboBoxItem() { }
        public ImageComboBoxItem(string description, object value, int imageIndex)
        {
            Description = description;
            Value = value;
            ImageIndex = imageIndex;
        }
        public string Description { get; set; }
        public object Value { get; set; }
        public int ImageIndex { get; set; }
        public override string ToString() => Description ?? Value?.ToString() ?? "";
    }

    public class ImageListBoxItem
    {
        public ImageListBoxItem(object value, int imageIndex)
        {
            Value = value;
            ImageIndex = imageIndex;
        }
        public object Value { get; set; }
        public int ImageIndex { get; set; }
        public override string ToString() => Value?.ToString() ?? "";
    }

    public class CheckedListBoxItem
    {
        private CheckState _checkState;
        internal Action<CheckedListBoxItem> CheckStateSet;

        public CheckedListBoxItem(object value, string description, CheckState checkState, bool enabled)
        {
            Value = value;
            Description = description;
            _checkState = checkState;
        }
        public object Value { get; set; }
        public string Description { get; set; }
        public CheckState CheckState
        {
            get => _checkState;
            set { _checkState = value; CheckStateSet?.Invoke(this); }
        }
        public override string ToString() => Description ?? Value?.ToString() ?? "";
    }

    public class RadioGroupItem
    {
        public RadioGroupItem() { }
        public RadioGroupItem(object value, string description)
        {
            Value = value;
            Description = description;
        }
        public object Value { get; set; }
        public string Description { get; set; }
    }

    public class RadioGroupItemCollection : Collection<RadioGroupItem>
    {
        internal event EventHandler Changed;
        public void AddRange(RadioGroupItem[] items) { foreach (var i in items) Add(i); }
        protected override void InsertItem(int index, RadioGroupItem item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>Items of a combo box; the editor that shows them follows every change.</summary>
    public class ComboBoxItemCollection : Collection<object>
    {
        internal event EventHandler Changed;
        public void AddRange(System.Collections.ICollection items) { foreach (var i in items) Items.Add(i); OnChanged(); }
        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); OnChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); OnChanged(); }
        protected override void SetItem(int index, object item) { base.SetItem(index, item); OnChanged(); }
        protected override void ClearItems() { base.ClearItems(); OnChanged(); }
    }

    public class ImageComboBoxItemCollection : ComboBoxItemCollection
    {
        public new ImageComboBoxItem this[int index] => (ImageComboBoxItem)base[index];

        /// <summary>The item whose value equals <paramref name="value"/>, or null.</summary>
        public ImageComboBoxItem GetItem(object value)
        {
            foreach (ImageComboBoxItem item in this)
                if (Equals(item.Value, value) || (item.Value != null && value != null && item.Value.ToString() == value.ToString()))
                    return item;
            return null;
        }
    }

    public class BaseContainerValidateEditorEventArgs : EventArgs
    {
        public BaseContainerValidateEditorEventArgs(object value) { Value = value; }
        public object Value { get; set; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
    }

    public class InvalidValueExceptionEventArgs : EventArgs
    {
        public InvalidValueExceptionEventArgs(string errorText) { ErrorText = errorText; }
        public string ErrorText { get; set; }
        public ExceptionMode ExceptionMode { get; set; } = ExceptionMode.DisplayError;
        public string WindowCaption { get; set; } = "";
    }

    public class ButtonPressedEventArgs : EventArgs
    {
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ItemCheckEventArgs : EventArgs
    {
    }

    public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);

    public class CheckedListBoxItemCollection : Collection<CheckedListBoxItem>
    {
        internal event EventHandler Changed;
        internal Action<CheckedListBoxItem> CheckStateSet;

        public void Add(object value, string description) => Add(new CheckedListBoxItem(value, description, CheckState.Unchecked, true));
        public void Add(object value, string description, CheckState checkState, bool enabled) => Add(new CheckedListBoxItem(value, description, checkState, enabled));

        protected override void InsertItem(int index, CheckedListBoxItem item)
        {
            item.CheckStateSet = i => CheckStateSet?.Invoke(i);
            base.InsertItem(index, item);
            Changed?.Invoke(this, EventArgs.Empty);
        }
        protected override void RemoveItem(int index) { this[index].CheckStateSet = null; base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { foreach (var i in this) i.CheckStateSet = null; base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, RegEx }

    public class MaskProperties
    {
        public MaskType MaskType { get; set; }
        public string EditMask { get; set; } = "";
        public bool ShowPlaceHolders { get; set; } = true;

        /// <summary>Whether <paramref name="text"/> is a whole match of a RegEx mask (other kinds accept all).</summary>
        internal bool Accepts(string text) =>
            MaskType != MaskType.RegEx || string.IsNullOrEmpty(EditMask) || text.Length == 0 ||
            System.Text.RegularExpressions.Regex.IsMatch(text, "^(?:" + EditMask + ")$");
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType { Critical }

    /// <summary>Error marks beside controls, over a WinForms ErrorProvider.</summary>
    public class DXErrorProvider : ErrorProvider
    {
        private readonly HashSet<Control> _controls = new HashSet<Control>();
        public DXErrorProvider() { }
        public DXErrorProvider(IContainer container) : base(container) { }

        public void SetError(Control control, string text, ErrorType type)
        {
            base.SetError(control, text);
            if (string.IsNullOrEmpty(text)) _controls.Remove(control); else _controls.Add(control);
        }

        public new void SetError(Control control, string text) => SetError(control, text, ErrorType.Critical);

        public void ClearErrors()
        {
            foreach (var c in _controls) base.SetError(c, "");
            _controls.Clear();
        }
    }
}
