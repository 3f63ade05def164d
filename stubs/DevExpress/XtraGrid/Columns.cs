// Stands in for the commercial DevExpress WinForms library: grid columns, their options and sort
// settings.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
    public enum AutoFilterCondition { Default, Equals }
    public enum FilterPopupMode { Default, List }

    /// <summary>A column: which field it shows, how, and where. A change re-lays the grid's columns.</summary>
    public class GridColumn
    {
        private string _caption, _fieldName = "", _toolTip;
        private bool _visible;
        private int _visibleIndex = -1, _width = 75, _minWidth = 20, _maxWidth;
        private RepositoryItem _columnEdit;
        private UnboundColumnType _unboundType;

        public GridColumn()
        {
            AppearanceCell.Changed += (s, e) => Changed();
            AppearanceHeader.Changed += (s, e) => Changed();
        }

        internal ColumnView View { get; set; }
        internal void Changed() => View?.OnColumnsChanged();

        public string Name { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public string FieldNameSortGroup { get; set; }

        /// <summary>The header caption; the field name when none is set.</summary>
        public string Caption { get => _caption ?? _fieldName; set { _caption = value; Changed(); } }
        public string FieldName { get => _fieldName; set { _fieldName = value ?? ""; Changed(); } }
        public string ToolTip { get => _toolTip; set { _toolTip = value; Changed(); } }
        public int Width { get => _width; set { _width = value; Changed(); } }
        public int MinWidth { get => _minWidth; set { _minWidth = value; Changed(); } }
        public int MaxWidth { get => _maxWidth; set { _maxWidth = value; Changed(); } }
        public RepositoryItem ColumnEdit { get => _columnEdit; set { _columnEdit = value; Changed(); } }
        public UnboundColumnType UnboundType { get => _unboundType; set { _unboundType = value; Changed(); } }
        public int ImageIndex { get => ImageOptions.ImageIndex; set { ImageOptions.ImageIndex = value; Changed(); } }
        public StringAlignment ImageAlignment { get => ImageOptions.Alignment; set => ImageOptions.Alignment = value; }

        /// <summary>Hiding a column clears its place; showing one without a place puts it last.</summary>
        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                if (!value) _visibleIndex = -1;
                else if (_visibleIndex < 0) _visibleIndex = View == null ? 0 : View.Columns.Max(c => c._visibleIndex) + 1;
                Changed();
            }
        }

        /// <summary>The place among the shown columns; a place of 0 or more shows the column.</summary>
        public int VisibleIndex
        {
            get => _visibleIndex;
            set
            {
                _visibleIndex = value;
                _visible = value >= 0;
                Changed();
            }
        }

        public override string ToString() => Caption;
    }

    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowFocus { get; set; } = true;
        public bool AllowShowHide { get; set; } = true;
        public DefaultBoolean AllowGroup { get; set; }
        public DefaultBoolean AllowSort { get; set; }
        public DefaultBoolean AllowMerge { get; set; }
        public bool FixedWidth { get; set; }
        public bool AllowMove { get; set; } = true;
        public bool AllowIncrementalSearch { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool ShowCaption { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool ShowInExpressionEditor { get; set; } = true;
        public bool TabStop { get; set; } = true;
    }

    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
        public bool AllowAutoFilter { get; set; } = true;
        public FilterPopupMode FilterPopupMode { get; set; }
        public AutoFilterCondition AutoFilterCondition { get; set; }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly ColumnView _view;
        internal GridColumnCollection(ColumnView view) { _view = view; }

        /// <summary>The column with this field name, or null.</summary>
        public GridColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);

        public void AddRange(GridColumn[] columns) { foreach (var c in columns) Add(c); }

        /// <summary>Adds a hidden column for <paramref name="fieldName"/>.</summary>
        public GridColumn AddField(string fieldName)
        {
            var column = new GridColumn { FieldName = fieldName };
            Add(column);
            return column;
        }

        protected override void InsertItem(int index, GridColumn column)
        {
            base.InsertItem(index, column);
            column.View = _view;
            _view.OnColumnsChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].View = null;
            base.RemoveItem(index);
            _view.OnColumnsChanged();
        }

        protected override void ClearItems()
        {
            foreach (var c in this) c.View = null;
            base.ClearItems();
            _view.OnColumnsChanged();
        }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder)
        {
            Column = column;
            SortOrder = sortOrder;
        }
        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; set; }
    }

    public class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
    {
        private readonly ColumnView _view;
        internal GridColumnSortInfoCollection(ColumnView view) { _view = view; }

        public void AddRange(GridColumnSortInfo[] infos) { foreach (var i in infos) Items.Add(i); _view.RefreshData(); }

        protected override void InsertItem(int index, GridColumnSortInfo item) { base.InsertItem(index, item); _view.RefreshData(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _view.RefreshData(); }
        protected override void ClearItems() { base.ClearItems(); _view.RefreshData(); }
    }
}
