// Stands in for the commercial DevExpress WinForms library: the grid control. It shows its main
// view's rows in a DataGridView in virtual mode; the view (GridView.cs) holds columns, rows,
// sorting, grouping and events.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        private object _dataSource;
        private string _dataMember = "";
        private BaseView _mainView;
        private int _initCount;

        public GridControl()
        {
            Surface = new GridSurface(this) { Dock = DockStyle.Fill };
            Controls.Add(Surface);
            ViewCollection = new ViewCollection(this);
        }

        /// <summary>The DataGridView the main view paints on.</summary>
        internal GridSurface Surface { get; }
        internal bool Initializing => _initCount > 0;

        public ViewCollection ViewCollection { get; }
        public GridLevelNode LevelTree { get; } = new GridLevelNode();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        /// <summary>A list, a list source (DataTable, BindingSource) or anything else (no rows).</summary>
        public object DataSource
        {
            get => _dataSource;
            set { _dataSource = value; RefreshDataSource(); }
        }

        public string DataMember
        {
            get => _dataMember;
            set { _dataMember = value ?? ""; RefreshDataSource(); }
        }

        public BaseView MainView
        {
            get => _mainView;
            set
            {
                _mainView = value;
                if (value == null) return;
                if (value.GridControl == null) value.GridControl = this;
                if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                (value as ColumnView)?.OnBecameMain();
            }
        }

        // The surface fills the control, so its mouse coordinates are the control's too.
        internal void RaiseMouseDown(MouseEventArgs e) => OnMouseDown(e);
        internal void RaiseMouseUp(MouseEventArgs e) => OnMouseUp(e);
        internal void RaiseMouseMove(MouseEventArgs e) => OnMouseMove(e);
        internal void RaiseKeyDown(KeyEventArgs e) => OnKeyDown(e);
        internal void RaiseDoubleClick(EventArgs e) => OnDoubleClick(e);
        internal void RaiseDragEnter(DragEventArgs e) => OnDragEnter(e);
        internal void RaiseDragOver(DragEventArgs e) => OnDragOver(e);
        internal void RaiseDragDrop(DragEventArgs e) => OnDragDrop(e);

        public override bool AllowDrop
        {
            get => base.AllowDrop;
            set { base.AllowDrop = value; Surface.AllowDrop = value; }
        }

        /// <summary>The data source's field that DataMember names, or null (then the source's own list is shown).</summary>
        private PropertyDescriptor Member =>
            _dataMember.Length > 0 ? ListBindingHelper.GetListItemProperties(_dataSource).Find(_dataMember, true) : null;

        /// <summary>The rows: the data member's list, or the data source's list; null when there is none.</summary>
        internal IList GetList()
        {
            if (_dataSource == null) return null;
            return (Member != null ? ListBindingHelper.GetList(_dataSource, _dataMember) : ListBindingHelper.GetList(_dataSource)) as IList;
        }

        /// <summary>The fields of the rows, known from the member's type even while the source has no rows.</summary>
        internal PropertyDescriptorCollection GetItemProperties()
        {
            if (_dataSource == null) return PropertyDescriptorCollection.Empty;
            var member = Member;
            if (member == null) return ListBindingHelper.GetListItemProperties(_dataSource);
            var type = member.PropertyType;
            var itemType = type.IsArray ? type.GetElementType() : type.GetProperty("Item", new[] { typeof(int) })?.PropertyType;
            return itemType == null ? PropertyDescriptorCollection.Empty : TypeDescriptor.GetProperties(itemType);
        }

        public void RefreshDataSource()
        {
            if (!Initializing) (_mainView as ColumnView)?.RefreshData();
        }

        /// <summary>Makes the main view read its columns and rows now.</summary>
        public void ForceInitialize() => (_mainView as ColumnView)?.RefreshData();

        public void BeginInit() => _initCount++;

        public void EndInit()
        {
            if (_initCount > 0) _initCount--;
            RefreshDataSource();
        }
    }

    public class ViewCollection : Collection<BaseView>
    {
        private readonly GridControl _grid;
        internal ViewCollection(GridControl grid) { _grid = grid; }

        public void AddRange(BaseView[] views) { foreach (var v in views) if (!Contains(v)) Add(v); }

        protected override void InsertItem(int index, BaseView view)
        {
            base.InsertItem(index, view);
            if (view.GridControl == null) view.GridControl = _grid;
        }
    }

    /// <summary>A level of a master-detail tree (kept; detail levels are not shown).</summary>
    public class GridLevelNode
    {
        public GridLevelNodeCollection Nodes { get; } = new GridLevelNodeCollection();
        public BaseView LevelTemplate { get; set; }
        public string RelationName { get; set; }
    }

    public class GridLevelNodeCollection : Collection<GridLevelNode>
    {
        public void AddRange(GridLevelNode[] nodes) { foreach (var n in nodes) Add(n); }
    }

    /// <summary>The DataGridView that shows a grid: it hands every event to the main view.</summary>
    internal class GridSurface : DataGridView
    {
        private readonly GridControl _grid;

        public GridSurface(GridControl grid)
        {
            _grid = grid;
            VirtualMode = true;
            DoubleBuffered = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            BackgroundColor = System.Drawing.SystemColors.Window;
            BorderStyle = BorderStyle.None;
            RowHeadersWidth = 22;
            EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
        }

        private ColumnView View => _grid.MainView as ColumnView;

        protected override void OnPaint(PaintEventArgs e)
        {
            View?.ApplyOptions();
            base.OnPaint(e);
        }

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e) { base.OnCellValueNeeded(e); View?.OnCellValueNeeded(e); }
        protected override void OnCellValuePushed(DataGridViewCellValueEventArgs e) { base.OnCellValuePushed(e); View?.OnCellValuePushed(e); }
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e) { base.OnCellPainting(e); View?.OnCellPainting(e); }
        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e) { base.OnRowPostPaint(e); View?.OnRowPostPaint(e); }
        protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e) { base.OnCellValidating(e); View?.OnCellValidating(e); }
        protected override void OnCellContentClick(DataGridViewCellEventArgs e) { base.OnCellContentClick(e); View?.OnCellContentClick(e); }
        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e) { base.OnCellMouseClick(e); View?.OnCellMouseClick(e); }
        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e) { base.OnColumnHeaderMouseClick(e); View?.OnColumnHeaderMouseClick(e); }
        protected override void OnSelectionChanged(EventArgs e) { base.OnSelectionChanged(e); View?.OnSelectionChanged(); }
        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e) { base.OnCellBeginEdit(e); View?.OnCellBeginEdit(e); }

        protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); View?.RaiseMouseDown(e); _grid.RaiseMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); View?.RaiseMouseUp(e); _grid.RaiseMouseUp(e); }
        protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); View?.RaiseMouseMove(e); _grid.RaiseMouseMove(e); }
        protected override void OnKeyDown(KeyEventArgs e) { base.OnKeyDown(e); View?.RaiseKeyDown(e); _grid.RaiseKeyDown(e); }
        protected override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); View?.RaiseDoubleClick(e); _grid.RaiseDoubleClick(e); }
        protected override void OnDragEnter(DragEventArgs e) { base.OnDragEnter(e); _grid.RaiseDragEnter(e); }
        protected override void OnDragOver(DragEventArgs e) { base.OnDragOver(e); _grid.RaiseDragOver(e); }
        protected override void OnDragDrop(DragEventArgs e) { base.OnDragDrop(e); _grid.RaiseDragDrop(e); }
    }
}
