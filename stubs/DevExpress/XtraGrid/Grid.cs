// Stands in for the commercial DevExpress WinForms library: the grid control over a DataGridView, on plain System.Windows.Forms.

namespace DevExpress.XtraGrid
{
    public class GridControl : System.Windows.Forms.UserControl {}
    public class GridLevelNode {}
}

namespace DevExpress.XtraGrid.Columns
{
    public enum AutoFilterCondition { Default, Like, Equals, Contains }
    public enum FilterPopupMode { Default, List, CheckedList }
    public class GridColumn {}
    public class GridColumnSortInfo {}
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowOnlyInEditor }
    public enum GridAnimationType { Default, AnimateFocusedItem, AnimateAllContent, NeverAnimate }
    public class BaseView : System.ComponentModel.Component {}
    public class ColumnView : BaseView {}
    public class RowCellCustomDrawEventArgs : System.EventArgs {}
    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);
    public class RowObjectCustomDrawEventArgs : System.EventArgs {}
    public class CellValueChangedEventArgs : System.EventArgs {}
    public class CustomColumnDataEventArgs : System.EventArgs {}
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus }
    public class GridView : DevExpress.XtraGrid.Views.Base.ColumnView {}
    public class CustomRowCellEditEventArgs : System.EventArgs {}
    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);
    public class RowCellClickEventArgs : System.EventArgs {}
    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public enum GridHitTest { None, RowCell, EmptyRow, Column, GroupPanel, RowIndicator }
    public class GridHitInfo {}
    public class GridViewInfo {}
    public class GridRowInfo {}
    public class GridGroupRowInfo : GridRowInfo {}
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
    public class BaseViewInfo {}
}

namespace DevExpress.XtraGrid.Views.Card
{
    public class CardView : DevExpress.XtraGrid.Views.Base.ColumnView {}
}

namespace DevExpress.XtraGrid.Views.Layout
{
    public class LayoutView : DevExpress.XtraGrid.Views.Base.ColumnView {}
}
