// Stands in for the commercial DevExpress WinForms library: grid views. A ColumnView reads the
// grid control's list, sorts it by SortInfo, groups it (GridView.GroupCount) and shows it on the
// grid's DataGridView: row handles, selection, focus, editing with validation, unbound columns,
// custom draw and hit-testing work on those rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraTab;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways }
    public enum GridAnimationType { Default, AnimateFocusedItem }

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        internal RowCellCustomDrawEventArgs(Graphics graphics, Rectangle bounds, AppearanceObject appearance, GridColumn column, int rowHandle, object cellValue, string displayText)
        {
            Graphics = graphics;
            Bounds = bounds;
            Appearance = appearance;
            Column = column;
            RowHandle = rowHandle;
            CellValue = cellValue;
            DisplayText = displayText;
        }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        /// <summary>How the cell is painted unless Handled is set; a handler may change it.</summary>
        public AppearanceObject Appearance { get; }
        public GridColumn Column { get; }
        public int RowHandle { get; }
        public object CellValue { get; }
        internal string DisplayText { get; }
        public bool Handled { get; set; }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    public class RowObjectCustomDrawEventArgs : EventArgs
    {
        internal RowObjectCustomDrawEventArgs(Graphics graphics, Rectangle bounds, int rowHandle, object info)
        {
            Graphics = graphics;
            Bounds = bounds;
            RowHandle = rowHandle;
            Info = info;
        }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public int RowHandle { get; }
        /// <summary>For a group row, its GridGroupRowInfo.</summary>
        public object Info { get; }
        public bool Handled { get; set; }
    }

    public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
        {
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CustomColumnDataEventArgs : EventArgs
    {
        internal CustomColumnDataEventArgs(GridColumn column, int listSourceRowIndex, object value, bool isGetData)
        {
            Column = column;
            ListSourceRowIndex = listSourceRowIndex;
            Value = value;
            IsGetData = isGetData;
        }
        public GridColumn Column { get; }
        public int ListSourceRowIndex { get; }
        /// <summary>Set by the handler when getting; the new value when setting.</summary>
        public object Value { get; set; }
        public bool IsGetData { get; }
    }

    public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);

    public abstract class BaseView : Component, ISupportInitialize
    {
        private GridControl _gridControl;
        private int _initCount;

        public string Name { get; set; }
        public BorderStyles BorderStyle { get; set; }
        public TabHeaderLocation DetailTabHeaderLocation { get; set; }

        public GridControl GridControl
        {
            get => _gridControl;
            set
            {
                _gridControl = value;
                if (value != null && !value.ViewCollection.Contains(this)) value.ViewCollection.Add(this);
            }
        }

        internal bool Initializing => _initCount > 0 || _gridControl == null || _gridControl.Initializing;
        internal bool IsMain => _gridControl != null && _gridControl.MainView == this;

        public event MouseEventHandler MouseDown, MouseUp, MouseMove;
        public event KeyEventHandler KeyDown;
        public event EventHandler DoubleClick;

        internal void RaiseMouseDown(MouseEventArgs e) => MouseDown?.Invoke(this, e);
        internal void RaiseMouseUp(MouseEventArgs e) => MouseUp?.Invoke(this, e);
        internal void RaiseMouseMove(MouseEventArgs e) => MouseMove?.Invoke(this, e);
        internal void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
        internal void RaiseDoubleClick(EventArgs e) => DoubleClick?.Invoke(this, e);

        public abstract void SaveLayoutToXml(string xmlFile);
        public abstract void RestoreLayoutFromXml(string xmlFile);
        internal abstract void OnBecameMain();
        public abstract void RefreshData();

        public void BeginInit() => _initCount++;

        public void EndInit()
        {
            if (_initCount > 0) _initCount--;
            RefreshData();
        }
    }

    public class ViewOptionsView
    {
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public DefaultBoolean ShowVerticalLines { get; set; }
        public DefaultBoolean ShowHorizontalLines { get; set; }
        public bool ShowIndicator { get; set; } = true;
        public bool ShowColumnHeaders { get; set; } = true;
        public bool RowAutoHeight { get; set; }
        public bool ShowPreviewLines { get; set; } = true;
        public bool ShowGroupExpandCollapseButtons { get; set; } = true;
        public bool ShowDetailButtons { get; set; } = true;
        public bool AllowHtmlDrawHeaders { get; set; }
        public bool ShowQuickCustomizeButton { get; set; } = true;
        public bool ShowLines { get; set; } = true;
        public GridAnimationType AnimationType { get; set; }
    }

    public class ViewOptionsBehavior
    {
        public bool ReadOnly { get; set; }
        public bool AutoSelectAllInEditor { get; set; } = true;
        public bool AutoHorzWidth { get; set; }
        public bool AllowExpandCollapse { get; set; } = true;
    }

    public class ViewOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
    }

    /// <summary>
    /// The view of a list as rows and columns. Data row handles are positions in the sorted list
    /// (0, 1, ...); group rows have negative handles (-1, -2, ...).
    /// </summary>
    public class ColumnView : BaseView
    {
        internal const int InvalidRowHandle = int.MinValue;
        private object[] _rows = new object[0];
        private PropertyDescriptorCollection _props = PropertyDescriptorCollection.Empty;
        private int[] _order = new int[0];
        private int[] _displayOfHandle = new int[0];
        internal readonly List<int> Display = new List<int>();
        internal readonly List<Group> Groups = new List<Group>();
        private readonly Dictionary<string, bool> _expanded = new Dictionary<string, bool>();
        private bool _columnsDirty = true, _refreshing, _hideRequested, _inEditEvent, _hasPending;
        private object _pendingValue;
        private int _sortLock;

        internal class Group
        {
            public string Key;
            public object Value;
            public int Count, DisplayIndex;
            public bool Expanded;
        }

        public ColumnView()
        {
            Columns = new GridColumnCollection(this);
            SortInfo = new GridColumnSortInfoCollection(this);
        }

        public GridColumnCollection Columns { get; }
        public GridColumnSortInfoCollection SortInfo { get; }
        public ViewOptionsView OptionsView { get; } = new ViewOptionsView();
        public ViewOptionsBehavior OptionsBehavior { get; } = new ViewOptionsBehavior();
        public ViewOptionsSelection OptionsSelection { get; } = new ViewOptionsSelection();
        /// <summary>Images for column headers (ImageIndex): an ImageList or ImageCollection.</summary>
        public object Images { get; set; }

        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event CustomColumnDataEventHandler CustomUnboundColumnData;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CellValueChangedEventHandler CellValueChanged;
        public event BaseContainerValidateEditorEventHandler ValidatingEditor;
        public event InvalidValueExceptionEventHandler InvalidValueException;
        public event SelectionChangedEventHandler SelectionChanged;
        public event EventHandler EndSorting;

        private GridSurface Surface => GridControl.Surface;

        /// <summary>The column rows are grouped by, or null.</summary>
        internal virtual GridColumn GroupColumn => null;

        #region Data

        public override void RefreshData()
        {
            if (Initializing || _sortLock > 0 || !IsMain) return;
            var list = GridControl.GetList();
            var rows = new List<object>();
            if (list != null) for (int i = 0; i < list.Count; i++) rows.Add(list[i]);
            var selection = IsMain ? SaveSelection() : null;
            _rows = rows.ToArray();
            var props = GridControl.GetItemProperties();
            // Check columns come from the fields' types, so new fields mean new columns.
            if (props.Count != _props.Count || props.Cast<PropertyDescriptor>().Where((p, i) => p.Name != _props[i].Name).Any()) _columnsDirty = true;
            _props = props;
            if (Columns.Count == 0 && _props.Count > 0)
            {
                // A view without columns shows every field.
                _sortLock++;
                foreach (PropertyDescriptor p in _props) Columns.Add(new GridColumn { FieldName = p.Name, Visible = true });
                _sortLock--;
            }
            Sort();
            BuildDisplay();
            if (IsMain) Show(selection);
        }

        private void Sort()
        {
            var keys = SortInfo.Where(s => s.Column != null && s.SortOrder != ColumnSortOrder.None)
                .Select(s => new { Values = Enumerable.Range(0, _rows.Length).Select(i => GetValue(i, s.Column)).ToArray(), Sign = s.SortOrder == ColumnSortOrder.Descending ? -1 : 1 })
                .ToList();
            var order = Enumerable.Range(0, _rows.Length).ToArray();
            Array.Sort(order, (a, b) =>
            {
                foreach (var k in keys)
                {
                    int c = CompareValues(k.Values[a], k.Values[b]) * k.Sign;
                    if (c != 0) return c;
                }
                return a.CompareTo(b);
            });
            _order = order;
        }

        private static int CompareValues(object a, object b)
        {
            if (a == null || a is DBNull) return b == null || b is DBNull ? 0 : -1;
            if (b == null || b is DBNull) return 1;
            if (a is IComparable ca && a.GetType() == b.GetType()) return ca.CompareTo(b);
            return string.Compare(Convert.ToString(a, CultureInfo.CurrentCulture), Convert.ToString(b, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
        }

        private void BuildDisplay()
        {
            Display.Clear();
            Groups.Clear();
            _displayOfHandle = Enumerable.Repeat(-1, _order.Length).ToArray();
            var groupColumn = GroupColumn;
            if (groupColumn == null)
            {
                for (int h = 0; h < _order.Length; h++) { _displayOfHandle[h] = Display.Count; Display.Add(h); }
                return;
            }
            for (int i = 0; i < _order.Length;)
            {
                var value = GetValue(_order[i], groupColumn);
                var key = Convert.ToString(value, CultureInfo.CurrentCulture) ?? "";
                int j = i;
                while (j < _order.Length && (Convert.ToString(GetValue(_order[j], groupColumn), CultureInfo.CurrentCulture) ?? "") == key) j++;
                var group = new Group { Key = key, Value = value, Count = j - i, DisplayIndex = Display.Count };
                group.Expanded = _expanded.TryGetValue(key, out var expanded) && expanded;
                Groups.Add(group);
                Display.Add(-Groups.Count);
                if (group.Expanded)
                    for (int h = i; h < j; h++) { _displayOfHandle[h] = Display.Count; Display.Add(h); }
                i = j;
            }
        }

        internal object GetValue(int listIndex, GridColumn column)
        {
            if (listIndex < 0 || listIndex >= _rows.Length || column == null) return null;
            var row = _rows[listIndex];
            var property = _props[column.FieldName];
            if (property == null && column.UnboundType != UnboundColumnType.Bound)
            {
                var e = new CustomColumnDataEventArgs(column, listIndex, null, true);
                CustomUnboundColumnData?.Invoke(this, e);
                return e.Value;
            }
            return property == null || row == null ? null : property.GetValue(row);
        }

        private void SetValue(int listIndex, GridColumn column, object value)
        {
            var property = _props[column.FieldName];
            if (property == null && column.UnboundType != UnboundColumnType.Bound)
            {
                CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(column, listIndex, value, false));
                return;
            }
            property?.SetValue(_rows[listIndex], value);
        }

        /// <summary>Converts an edited value to the type of the column's field.</summary>
        private object ConvertValue(GridColumn column, object value)
        {
            var type = _props[column.FieldName]?.PropertyType;
            if (type == null || value == null || type.IsInstanceOfType(value)) return value;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string s && s.Length == 0 && underlying != type) return null;
            return TypeDescriptor.GetConverter(underlying).ConvertFrom(null, CultureInfo.CurrentCulture, value);
        }

        internal static string DisplayText(object value) =>
            value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);

        #endregion

        #region Rows and handles

        public object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < _order.Length ? _rows[_order[rowHandle]] : null;

        public object GetRowCellValue(int rowHandle, GridColumn column) =>
            rowHandle >= 0 && rowHandle < _order.Length ? GetValue(_order[rowHandle], column) : null;

        public object GetRowCellValue(int rowHandle, string fieldName) => GetRowCellValue(rowHandle, Columns[fieldName] ?? new GridColumn { FieldName = fieldName });

        public int GetDataSourceRowIndex(int rowHandle) => rowHandle >= 0 && rowHandle < _order.Length ? _order[rowHandle] : -1;

        public int GetRowHandle(int dataSourceIndex) => Array.IndexOf(_order, dataSourceIndex) is int h && h >= 0 ? h : InvalidRowHandle;

        public int GetVisibleIndex(int rowHandle) =>
            rowHandle >= 0 ? (rowHandle < _displayOfHandle.Length ? _displayOfHandle[rowHandle] : -1) :
            -rowHandle - 1 < Groups.Count ? Groups[-rowHandle - 1].DisplayIndex : -1;

        internal int HandleAt(int displayIndex) => displayIndex >= 0 && displayIndex < Display.Count ? Display[displayIndex] : InvalidRowHandle;

        public int FocusedRowHandle
        {
            get => IsMain && Surface.CurrentCell != null ? HandleAt(Surface.CurrentCell.RowIndex) : InvalidRowHandle;
            set
            {
                int index = GetVisibleIndex(value);
                if (!IsMain || index < 0 || Surface.ColumnCount == 0) return;
                var column = FirstShownColumn();
                if (column != null) Surface.CurrentCell = Surface[column.Index, index];
            }
        }

        public GridColumn FocusedColumn => IsMain && Surface.CurrentCell != null ? (GridColumn)Surface.Columns[Surface.CurrentCell.ColumnIndex].Tag : null;

        public object GetFocusedRow() => GetRow(FocusedRowHandle);

        public int GetFocusedDataSourceRowIndex() => GetDataSourceRowIndex(FocusedRowHandle);

        /// <summary>Handles of the selected rows, top to bottom.</summary>
        public int[] GetSelectedRows()
        {
            if (!IsMain) return new int[0];
            return Surface.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).Select(HandleAt).ToArray();
        }

        public void UnselectRow(int rowHandle)
        {
            int index = GetVisibleIndex(rowHandle);
            if (IsMain && index >= 0) Surface.Rows[index].Selected = false;
        }

        public void BeginSort() => _sortLock++;

        public void EndSort()
        {
            if (_sortLock > 0) _sortLock--;
            RefreshData();
            EndSorting?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Closes the open in-cell editor and drops what was typed.</summary>
        public void HideEditor()
        {
            if (_inEditEvent) { _hideRequested = true; return; }
            if (IsMain && Surface.IsCurrentCellInEditMode) { Surface.CancelEdit(); Surface.EndEdit(); }
        }

        internal void SetGroupsExpanded(bool expanded, Group only = null)
        {
            foreach (var g in only == null ? Groups : new List<Group> { only }) _expanded[g.Key] = expanded;
            var selection = SaveSelection();
            BuildDisplay();
            Show(selection);
        }

        private DataGridViewColumn FirstShownColumn() =>
            Surface.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).FirstOrDefault();

        internal GridColumn ColumnAt(int columnIndex) => columnIndex >= 0 && columnIndex < Surface.ColumnCount ? (GridColumn)Surface.Columns[columnIndex].Tag : null;

        #endregion

        #region Showing on the grid

        internal override void OnBecameMain()
        {
            _columnsDirty = true;
            RefreshData();
        }

        internal void OnColumnsChanged()
        {
            _columnsDirty = true;
            RefreshData();
        }

        private class Selection
        {
            public List<object> Selected = new List<object>();
            public object Focused;
            public int FirstShown;
        }

        /// <summary>The selected and focused rows, as data objects (or group keys), to find again after a change.</summary>
        private Selection SaveSelection()
        {
            var s = new Selection();
            if (!IsMain || Surface.RowCount == 0) return s;
            object Token(int displayIndex)
            {
                int h = HandleAt(displayIndex);
                return h >= 0 ? GetRow(h) : h != InvalidRowHandle && -h - 1 < Groups.Count ? (object)("\0group" + Groups[-h - 1].Key) : null;
            }
            foreach (DataGridViewRow r in Surface.SelectedRows) s.Selected.Add(Token(r.Index));
            if (Surface.CurrentCell != null) s.Focused = Token(Surface.CurrentCell.RowIndex);
            s.FirstShown = Surface.FirstDisplayedScrollingRowIndex;
            return s;
        }

        private void Show(Selection selection)
        {
            _refreshing = true;
            try
            {
                if (_columnsDirty) RebuildColumns();
                Surface.RowCount = Surface.ColumnCount == 0 ? 0 : Display.Count;
                if (selection != null && Display.Count > 0 && Surface.ColumnCount > 0)
                {
                    var tokens = new Dictionary<object, int>();
                    for (int i = 0; i < Display.Count; i++)
                    {
                        int h = Display[i];
                        object token = h >= 0 ? GetRow(h) : "\0group" + Groups[-h - 1].Key;
                        if (token != null && !tokens.ContainsKey(token)) tokens[token] = i;
                    }
                    if (selection.Focused != null && tokens.TryGetValue(selection.Focused, out var focused)) FocusedRowHandle = Display[focused];
                    Surface.ClearSelection();
                    foreach (var t in selection.Selected)
                        if (t != null && tokens.TryGetValue(t, out var index)) Surface.Rows[index].Selected = true;
                    if (selection.FirstShown >= 0 && selection.FirstShown < Surface.RowCount) Surface.FirstDisplayedScrollingRowIndex = selection.FirstShown;
                }
                Surface.Invalidate();
            }
            finally
            {
                _refreshing = false;
            }
        }

        private void RebuildColumns()
        {
            _columnsDirty = false;
            Surface.Columns.Clear();
            foreach (var column in Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList())
            {
                var edit = column.ColumnEdit;
                var type = _props[column.FieldName]?.PropertyType;
                bool check = edit is RepositoryItemCheckEdit || (edit == null && (type == typeof(bool) || type == typeof(bool?)));
                bool painted = edit is RepositoryItemImageComboBox || edit is RepositoryItemPictureEdit || edit is RepositoryItemProgressBar || edit is RepositoryItemHyperLinkEdit;
                DataGridViewColumn c = check ? new DataGridViewCheckBoxColumn() : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                c.Tag = column;
                c.Name = column.Name ?? column.FieldName;
                c.HeaderText = column.OptionsColumn.ShowCaption ? column.Caption : "";
                c.ToolTipText = column.ToolTip ?? "";
                c.MinimumWidth = Math.Max(2, column.MinWidth);
                c.Width = Math.Max(c.MinimumWidth, column.Width);
                c.FillWeight = Math.Max(1, column.Width);
                c.AutoSizeMode = column.OptionsColumn.FixedWidth ? DataGridViewAutoSizeColumnMode.None : DataGridViewAutoSizeColumnMode.Fill;
                c.Resizable = column.OptionsColumn.AllowSize && !column.OptionsColumn.FixedWidth ? DataGridViewTriState.True : DataGridViewTriState.False;
                c.ReadOnly = painted || !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly;
                c.SortMode = DataGridViewColumnSortMode.Programmatic;
                c.DefaultCellStyle.Alignment = ToContent(column.AppearanceCell.TextOptions.HAlignment);
                if (column.AppearanceCell.HasFont) c.DefaultCellStyle.Font = column.AppearanceCell.Font;
                c.HeaderCell.Style.Alignment = ToContent(column.AppearanceHeader.TextOptions.HAlignment);
                if (column.AppearanceHeader.HasFont) c.HeaderCell.Style.Font = column.AppearanceHeader.Font;
                Surface.Columns.Add(c);
            }
            ShowSortGlyphs();
        }

        private void ShowSortGlyphs()
        {
            foreach (DataGridViewColumn c in Surface.Columns)
            {
                var info = SortInfo.FirstOrDefault(s => s.Column == c.Tag);
                c.HeaderCell.SortGlyphDirection = info == null ? SortOrder.None : info.SortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.Ascending;
            }
        }

        private static DataGridViewContentAlignment ToContent(HorzAlignment h) =>
            h == HorzAlignment.Center ? DataGridViewContentAlignment.MiddleCenter : h == HorzAlignment.Far ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleLeft;

        /// <summary>Puts the view options on the DataGridView (run before each paint).</summary>
        internal void ApplyOptions()
        {
            var s = Surface;
            bool multi = OptionsSelection.MultiSelect;
            if (s.MultiSelect != multi) s.MultiSelect = multi;
            if (s.ColumnHeadersVisible != OptionsView.ShowColumnHeaders) s.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
            if (s.RowHeadersVisible != OptionsView.ShowIndicator) s.RowHeadersVisible = OptionsView.ShowIndicator;
            bool horz = OptionsView.ShowHorzLines && OptionsView.ShowHorizontalLines != DefaultBoolean.False;
            bool vert = OptionsView.ShowVertLines && OptionsView.ShowVerticalLines != DefaultBoolean.False;
            var border = horz && vert ? DataGridViewCellBorderStyle.Single : horz ? DataGridViewCellBorderStyle.SingleHorizontal :
                vert ? DataGridViewCellBorderStyle.SingleVertical : DataGridViewCellBorderStyle.None;
            if (s.CellBorderStyle != border) s.CellBorderStyle = border;
            if (s.ReadOnly != OptionsBehavior.ReadOnly) s.ReadOnly = OptionsBehavior.ReadOnly;
        }

        internal RepositoryItem EditorFor(int rowHandle, GridColumn column) => GetCellEditor(rowHandle, column, column.ColumnEdit);

        internal virtual RepositoryItem GetCellEditor(int rowHandle, GridColumn column, RepositoryItem edit) => edit;

        internal void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            int h = HandleAt(e.RowIndex);
            var column = ColumnAt(e.ColumnIndex);
            if (h < 0 || column == null) { e.Value = null; return; }
            var value = GetValue(_order[h], column);
            e.Value = Surface.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn ? (object)(value is bool b && b) : DisplayText(value);
        }

        internal void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            if (HandleAt(e.RowIndex) < 0) e.Cancel = true;
        }

        /// <summary>
        /// A click on a check box raises CellValueChanging with the new value; unless a handler
        /// calls HideEditor, the value is stored and CellValueChanged follows.
        /// </summary>
        internal void OnCellContentClick(DataGridViewCellEventArgs e)
        {
            int h = HandleAt(e.RowIndex);
            var column = ColumnAt(e.ColumnIndex);
            if (h < 0 || column == null || !(Surface.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn) || Surface.Columns[e.ColumnIndex].ReadOnly || Surface.ReadOnly) return;
            var value = Surface[e.ColumnIndex, e.RowIndex].EditedFormattedValue is bool b && b;
            _inEditEvent = true;
            _hideRequested = false;
            try { CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(h, column, value)); }
            finally { _inEditEvent = false; }
            if (!_hideRequested)
            {
                SetValue(_order[h], column, value);
                CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(h, column, value));
            }
            // The editing state is dropped; the cell shows the stored value again.
            Surface.CancelEdit();
            Surface.EndEdit();
            Surface.InvalidateCell(e.ColumnIndex, e.RowIndex);
        }

        private object ToFieldValue(GridColumn column, object formatted) =>
            formatted is bool ? formatted : ConvertValue(column, formatted);

        /// <summary>
        /// An edited text goes through CellValueChanging and ValidatingEditor; a refused one raises
        /// InvalidValueException (shown as a message) and the editor stays open unless HideEditor is called.
        /// </summary>
        internal void OnCellValidating(DataGridViewCellValidatingEventArgs e)
        {
            int h = HandleAt(e.RowIndex);
            var column = ColumnAt(e.ColumnIndex);
            if (_refreshing || h < 0 || column == null || !Surface.IsCurrentCellInEditMode || Surface.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn) return;
            if ((e.FormattedValue as string ?? "") == DisplayText(GetValue(_order[h], column))) return;
            var args = new BaseContainerValidateEditorEventArgs(e.FormattedValue);
            try
            {
                args.Value = ToFieldValue(column, e.FormattedValue);
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex.InnerException is FormatException)
            {
                args.Valid = false;
                args.ErrorText = ex.Message;
            }
            _inEditEvent = true;
            _hideRequested = false;
            try
            {
                if (args.Valid)
                {
                    CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(h, column, args.Value));
                    ValidatingEditor?.Invoke(this, args);
                }
                if (args.Valid && !_hideRequested) { _pendingValue = args.Value; _hasPending = true; return; }
                if (!args.Valid)
                {
                    var invalid = new InvalidValueExceptionEventArgs(args.ErrorText);
                    InvalidValueException?.Invoke(this, invalid);
                    if (invalid.ExceptionMode == ExceptionMode.DisplayError)
                        MessageBox.Show(GridControl.FindForm(), invalid.ErrorText, invalid.WindowCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                _inEditEvent = false;
            }
            if (_hideRequested) Surface.CancelEdit();
            else e.Cancel = true;
        }

        internal void OnCellValuePushed(DataGridViewCellValueEventArgs e)
        {
            int h = HandleAt(e.RowIndex);
            var column = ColumnAt(e.ColumnIndex);
            if (h < 0 || column == null || !_hasPending) return;
            var value = _pendingValue;
            _hasPending = false;
            SetValue(_order[h], column, value);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(h, column, value));
        }

        internal void OnSelectionChanged()
        {
            if (!_refreshing) SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        internal virtual void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            int h = HandleAt(e.RowIndex);
            if (h >= 0 || h == InvalidRowHandle) return;
            var first = FirstShownColumn();
            if (e.Clicks > 1 || (first != null && e.ColumnIndex == first.Index && e.X < 18))
            {
                var group = Groups[-h - 1];
                SetGroupsExpanded(!group.Expanded, group);
            }
        }

        /// <summary>A header click sorts by the column (again: the other way); grouping stays first.</summary>
        internal void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            var column = ColumnAt(e.ColumnIndex);
            if (e.Button != MouseButtons.Left || column == null || column.OptionsColumn.AllowSort == DefaultBoolean.False) return;
            var info = SortInfo.FirstOrDefault(s => s.Column == column);
            var order = info != null && info.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            int keep = GroupColumn != null ? 1 : 0;
            BeginSort();
            if (info != null && SortInfo.IndexOf(info) < keep) info.SortOrder = order;
            else
            {
                while (SortInfo.Count > keep) SortInfo.RemoveAt(keep);
                SortInfo.Add(new GridColumnSortInfo(column, order));
            }
            EndSort();
            ShowSortGlyphs();
        }

        #endregion

        #region Painting

        internal void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex < 0) return;
            var column = ColumnAt(e.ColumnIndex);
            if (e.RowIndex < 0) { PaintHeader(e, column); return; }
            int h = HandleAt(e.RowIndex);
            if (h < 0)
            {
                // A group row is painted whole after its cells (OnRowPostPaint).
                e.PaintBackground(e.ClipBounds, false);
                e.Handled = true;
                return;
            }
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            var appearance = new AppearanceObject();
            appearance.Combine(column.AppearanceCell);
            appearance.BackColor = selected ? SystemColors.Highlight : e.CellStyle.BackColor;
            appearance.ForeColor = selected ? SystemColors.HighlightText : e.CellStyle.ForeColor;
            if (!appearance.HasFont) appearance.Font = e.CellStyle.Font;
            var value = GetValue(_order[h], column);
            var edit = EditorFor(h, column);
            var args = new RowCellCustomDrawEventArgs(e.Graphics, e.CellBounds, appearance, column, h, value, DisplayText(value));
            var cache = new GraphicsCache();
            CustomDrawCell?.Invoke(this, args);
            if (args.Handled) { e.Handled = true; return; }
            if (Surface.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
            {
                e.CellStyle.BackColor = appearance.BackColor;
                return;
            }
            e.Graphics.FillRectangle(cache.GetSolidBrush(appearance.BackColor), e.CellBounds);
            e.Paint(e.ClipBounds, DataGridViewPaintParts.Border);
            PaintContent(e.Graphics, Rectangle.Inflate(e.CellBounds, -2, -1), edit, value, args.DisplayText, appearance);
            e.Handled = true;
        }

        /// <summary>Paints a value the way its editor shows it.</summary>
        private static void PaintContent(Graphics g, Rectangle bounds, RepositoryItem edit, object value, string text, AppearanceObject appearance)
        {
            var flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            var h = appearance.TextOptions.HAlignment;
            flags |= h == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter : h == HorzAlignment.Far ? TextFormatFlags.Right : TextFormatFlags.Left;
            if (appearance.TextOptions.WordWrap == WordWrap.Wrap) flags |= TextFormatFlags.WordBreak;
            switch (edit)
            {
                case RepositoryItemImageComboBox combo:
                    var item = combo.Items.GetItem(value);
                    var image = item == null ? null : ImageSource.Get(combo.SmallImages, item.ImageIndex);
                    if (image != null)
                    {
                        int x = combo.GlyphAlignment == HorzAlignment.Center ? bounds.X + (bounds.Width - image.Width) / 2 : bounds.X;
                        g.DrawImage(image, x, bounds.Y + (bounds.Height - image.Height) / 2, image.Width, image.Height);
                        if (combo.GlyphAlignment == HorzAlignment.Center) return;
                        bounds = Rectangle.FromLTRB(bounds.X + image.Width + 3, bounds.Y, bounds.Right, bounds.Bottom);
                    }
                    TextRenderer.DrawText(g, item?.Description ?? text, appearance.Font, bounds, appearance.ForeColor, flags);
                    return;
                case RepositoryItemPictureEdit _:
                    var picture = value as Image ?? (value is byte[] bytes && bytes.Length > 0 ? Image.FromStream(new System.IO.MemoryStream(bytes)) : null);
                    if (picture == null) return;
                    float scale = Math.Min(1f, Math.Min((float)bounds.Width / picture.Width, (float)bounds.Height / picture.Height));
                    var size = new Size((int)(picture.Width * scale), (int)(picture.Height * scale));
                    g.DrawImage(picture, new Rectangle(bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + (bounds.Height - size.Height) / 2, size.Width, size.Height));
                    return;
                case RepositoryItemProgressBar bar:
                    int position = value == null || value is DBNull ? 0 : Convert.ToInt32(value, CultureInfo.CurrentCulture);
                    int range = Math.Max(1, bar.Maximum);
                    var frame = Rectangle.Inflate(bounds, -1, -2);
                    g.DrawRectangle(SystemPens.ControlDark, frame);
                    g.FillRectangle(SystemBrushes.Highlight, frame.X + 1, frame.Y + 1, (frame.Width - 1) * Math.Max(0, Math.Min(range, position)) / range, frame.Height - 1);
                    return;
                case RepositoryItemHyperLinkEdit link:
                    using (var font = new Font(appearance.Font, FontStyle.Underline))
                        TextRenderer.DrawText(g, text, font, bounds, appearance.ForeColor == SystemColors.HighlightText ? appearance.ForeColor : link.LinkColor, flags);
                    return;
                default:
                    TextRenderer.DrawText(g, text, appearance.Font, bounds, appearance.ForeColor, flags);
                    return;
            }
        }

        private void PaintHeader(DataGridViewCellPaintingEventArgs e, GridColumn column)
        {
            var image = column == null ? null : ImageSource.Get(Images, column.ImageIndex);
            if (image == null) return;
            e.PaintBackground(e.ClipBounds, false);
            var b = e.CellBounds;
            bool caption = column.OptionsColumn.ShowCaption && !string.IsNullOrEmpty(column.Caption);
            int x = caption ? b.X + 3 : b.X + (b.Width - image.Width) / 2;
            e.Graphics.DrawImage(image, x, b.Y + (b.Height - image.Height) / 2, image.Width, image.Height);
            if (caption)
                TextRenderer.DrawText(e.Graphics, column.Caption, e.CellStyle.Font, Rectangle.FromLTRB(x + image.Width + 3, b.Y, b.Right - 2, b.Bottom), e.CellStyle.ForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.Left);
            e.Handled = true;
        }

        internal void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
            int h = HandleAt(e.RowIndex);
            if (h >= 0 || h == InvalidRowHandle) return;
            var group = Groups[-h - 1];
            int left = Surface.RowHeadersVisible ? Surface.RowHeadersWidth : 0;
            var bounds = Rectangle.FromLTRB(e.RowBounds.Left + left, e.RowBounds.Top, e.RowBounds.Right, e.RowBounds.Bottom - 1);
            PaintGroupRow(e.Graphics, bounds, h, group, (e.State & DataGridViewElementStates.Selected) != 0);
        }

        internal virtual void PaintGroupRow(Graphics g, Rectangle bounds, int rowHandle, Group group, bool selected) { }

        #endregion

        #region Layout files

        /// <summary>Saves each column's place, width, visibility and sort order.</summary>
        public override void SaveLayoutToXml(string xmlFile)
        {
            var doc = new XmlDocument();
            var root = doc.AppendChild(doc.CreateElement("Layout"));
            foreach (var c in Columns.Where(c => !string.IsNullOrEmpty(c.Name)))
            {
                var el = (XmlElement)root.AppendChild(doc.CreateElement("Column"));
                el.SetAttribute("Name", c.Name);
                el.SetAttribute("Visible", c.Visible.ToString(CultureInfo.InvariantCulture));
                el.SetAttribute("VisibleIndex", c.VisibleIndex.ToString(CultureInfo.InvariantCulture));
                el.SetAttribute("Width", c.Width.ToString(CultureInfo.InvariantCulture));
                el.SetAttribute("SortOrder", (SortInfo.FirstOrDefault(s => s.Column == c)?.SortOrder ?? ColumnSortOrder.None).ToString());
            }
            doc.Save(xmlFile);
        }

        public override void RestoreLayoutFromXml(string xmlFile)
        {
            var doc = new XmlDocument();
            doc.Load(xmlFile);
            BeginSort();
            foreach (XmlElement el in doc.DocumentElement.SelectNodes("Column"))
            {
                var c = Columns.FirstOrDefault(x => x.Name == el.GetAttribute("Name"));
                if (c == null) continue;
                c.Width = int.Parse(el.GetAttribute("Width"), CultureInfo.InvariantCulture);
                c.VisibleIndex = bool.Parse(el.GetAttribute("Visible")) ? int.Parse(el.GetAttribute("VisibleIndex"), CultureInfo.InvariantCulture) : -1;
                var order = (ColumnSortOrder)Enum.Parse(typeof(ColumnSortOrder), el.GetAttribute("SortOrder"));
                var info = SortInfo.FirstOrDefault(s => s.Column == c);
                if (info != null) info.SortOrder = order;
                else if (order != ColumnSortOrder.None) SortInfo.Add(new GridColumnSortInfo(c, order));
            }
            _columnsDirty = true;
            EndSort();
        }

        #endregion
    }
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
    public class BaseViewInfo
    {
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    public enum DrawFocusRectStyle { CellFocus, None }

    public class CustomRowCellEditEventArgs : EventArgs
    {
        internal CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem repositoryItem)
        {
            RowHandle = rowHandle;
            Column = column;
            RepositoryItem = repositoryItem;
        }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        /// <summary>The editor that shows the cell; a handler may put another one here.</summary>
        public RepositoryItem RepositoryItem { get; set; }
    }

    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    public class RowCellClickEventArgs : MouseEventArgs
    {
        internal RowCellClickEventArgs(MouseEventArgs e, int rowHandle, GridColumn column, object cellValue)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            RowHandle = rowHandle;
            Column = column;
            CellValue = cellValue;
        }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
    }

    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);

    public class GridViewAppearances
    {
        public AppearanceObject GroupRow { get; } = new AppearanceObject();
    }

    public class GridOptionsDetail
    {
        public bool ShowDetailTabs { get; set; } = true;
        public bool AllowZoomDetail { get; set; } = true;
    }

    public class GridOptionsCustomization
    {
        public bool AllowGroup { get; set; } = true;
    }

    public class GridOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool EnableGroupPanelMenu { get; set; } = true;
    }

    /// <summary>The grid view: rows in columns, grouped by the first GroupCount sorted columns (one level).</summary>
    public class GridView : ColumnView
    {
        private int _groupCount;

        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        public int GroupRowHeight { get; set; }

        public int GroupCount
        {
            get => _groupCount;
            set { _groupCount = value; RefreshData(); }
        }

        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event RowCellClickEventHandler RowCellClick;
        public event RowObjectCustomDrawEventHandler CustomDrawGroupRow;

        internal override GridColumn GroupColumn => _groupCount > 0 && SortInfo.Count > 0 ? SortInfo[0].Column : null;

        public bool IsGroupRow(int rowHandle) => rowHandle < 0 && rowHandle != InvalidRowHandle;

        public object GetGroupRowValue(int rowHandle) => IsGroupRow(rowHandle) && -rowHandle - 1 < Groups.Count ? Groups[-rowHandle - 1].Value : null;

        public int GetChildRowCount(int rowHandle) => IsGroupRow(rowHandle) && -rowHandle - 1 < Groups.Count ? Groups[-rowHandle - 1].Count : 0;

        public void ExpandAllGroups() => SetGroupsExpanded(true);

        public void CollapseAllGroups() => SetGroupsExpanded(false);

        public GridHitInfo CalcHitInfo(Point point)
        {
            var info = new GridHitInfo { HitPoint = point, RowHandle = InvalidRowHandle };
            if (!IsMain) return info;
            var hit = GridControl.Surface.HitTest(point.X, point.Y);
            switch (hit.Type)
            {
                case DataGridViewHitTestType.ColumnHeader:
                    info.HitTest = GridHitTest.Column;
                    info.Column = ColumnAt(hit.ColumnIndex);
                    break;
                case DataGridViewHitTestType.Cell:
                    info.RowHandle = HandleAt(hit.RowIndex);
                    info.Column = ColumnAt(hit.ColumnIndex);
                    info.HitTest = IsGroupRow(info.RowHandle) ? GridHitTest.Row : GridHitTest.RowCell;
                    break;
                case DataGridViewHitTestType.RowHeader:
                    info.RowHandle = HandleAt(hit.RowIndex);
                    info.HitTest = GridHitTest.RowIndicator;
                    break;
                default:
                    info.HitTest = GridHitTest.EmptyRow;
                    break;
            }
            return info;
        }

        /// <summary>The rows in shown order, with where each one is on screen (empty when scrolled away).</summary>
        public BaseViewInfo GetViewInfo()
        {
            var info = new GridViewInfo();
            for (int i = 0; i < Display.Count; i++)
            {
                var bounds = IsMain && i < GridControl.Surface.RowCount ? GridControl.Surface.GetRowDisplayRectangle(i, false) : Rectangle.Empty;
                info.RowsInfo.Add(Display[i] < 0 ? new GridGroupRowInfo { Bounds = bounds } : new GridRowInfo { Bounds = bounds });
            }
            return info;
        }

        internal override RepositoryItem GetCellEditor(int rowHandle, GridColumn column, RepositoryItem edit)
        {
            if (CustomRowCellEdit == null) return edit;
            var e = new CustomRowCellEditEventArgs(rowHandle, column, edit);
            CustomRowCellEdit(this, e);
            return e.RepositoryItem;
        }

        internal override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseClick(e);
            int h = HandleAt(e.RowIndex);
            if (h < 0 || e.ColumnIndex < 0) return;
            var bounds = GridControl.Surface.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            var mouse = new MouseEventArgs(e.Button, e.Clicks, bounds.X + e.X, bounds.Y + e.Y, e.Delta);
            var column = ColumnAt(e.ColumnIndex);
            RowCellClick?.Invoke(this, new RowCellClickEventArgs(mouse, h, column, GetRowCellValue(h, column)));
        }

        internal override void PaintGroupRow(Graphics g, Rectangle bounds, int rowHandle, Group group, bool selected)
        {
            var appearance = new AppearanceObject();
            appearance.Combine(Appearance.GroupRow);
            appearance.BackColor = selected ? SystemColors.Highlight : appearance.BackColor.IsEmpty ? SystemColors.ControlLight : appearance.BackColor;
            appearance.ForeColor = selected ? SystemColors.HighlightText : appearance.ForeColor.IsEmpty ? SystemColors.ControlText : appearance.ForeColor;
            var column = GroupColumn;
            var valueText = DisplayText(group.Value);
            var info = new GridGroupRowInfo
            {
                Bounds = bounds, Column = column, Appearance = appearance,
                GroupValueText = valueText, GroupText = (column?.Caption ?? "") + ": " + valueText
            };
            var args = new RowObjectCustomDrawEventArgs(g, bounds, rowHandle, info);
            CustomDrawGroupRow?.Invoke(this, args);
            if (args.Handled) return;
            g.FillRectangle(new GraphicsCache().GetSolidBrush(appearance.BackColor), bounds);
            var box = new Rectangle(bounds.X + 4, bounds.Y + (bounds.Height - 9) / 2, 8, 8);
            g.DrawRectangle(SystemPens.ControlDarkDark, box);
            g.DrawLine(SystemPens.ControlText, box.X + 2, box.Y + 4, box.Right - 2, box.Y + 4);
            if (!group.Expanded) g.DrawLine(SystemPens.ControlText, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
            TextRenderer.DrawText(g, info.GroupText, info.Appearance.Font, Rectangle.FromLTRB(bounds.X + 18, bounds.Y, bounds.Right, bounds.Bottom), info.Appearance.ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    using DevExpress.XtraGrid.Views.Base.ViewInfo;

    public enum GridHitTest { None, Row, RowCell, RowIndicator, Column, EmptyRow }

    public class GridHitInfo
    {
        public GridHitTest HitTest { get; internal set; }
        public Point HitPoint { get; internal set; }
        public int RowHandle { get; internal set; }
        public GridColumn Column { get; internal set; }
        public bool InColumn => HitTest == GridHitTest.Column;
        public bool InRow => HitTest == GridHitTest.Row || HitTest == GridHitTest.RowCell || HitTest == GridHitTest.RowIndicator;
    }

    public class GridViewInfo : BaseViewInfo
    {
        public List<GridRowInfo> RowsInfo { get; } = new List<GridRowInfo>();
    }

    public class GridRowInfo
    {
        public Rectangle Bounds { get; internal set; }
    }

    public class GridGroupRowInfo : GridRowInfo
    {
        public GridColumn Column { get; internal set; }
        public string GroupValueText { get; internal set; }
        /// <summary>The text the group row shows; a custom-draw handler may change it.</summary>
        public string GroupText { get; set; }
        public AppearanceObject Appearance { get; internal set; }
    }
}

namespace DevExpress.XtraGrid.Views.Card
{
    using DevExpress.XtraGrid.Views.Base;

    /// <summary>Cards of fields; shown as grid rows.</summary>
    public class CardView : ColumnView
    {
        public string CardCaptionFormat { get; set; }
        public int FocusedCardTopFieldIndex { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Layout
{
    using DevExpress.XtraGrid.Views.Base;

    /// <summary>Cards laid out from a template; shown as grid rows.</summary>
    public class LayoutView : ColumnView
    {
        public object TemplateCard { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);
    public delegate void InvalidValueExceptionEventHandler(object sender, InvalidValueExceptionEventArgs e);
}

namespace DevExpress.Data
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
