// Stands in for the commercial DevExpress WinForms library: DevExpress.Data (sort and unbound-column
// kinds, selection arguments).
using System;
using System.ComponentModel;

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(CollectionChangeAction action, int controllerRow)
        {
            Action = action;
            ControllerRow = controllerRow;
        }

        public CollectionChangeAction Action { get; }
        public int ControllerRow { get; }
    }
}

namespace DevExpress.Data.Helpers
{
    // Named by a using directive in the main program; nothing in it is called.
    internal static class NamespaceMarker { }
}

namespace DevExpress.Utils.Extensions
{
    // Named by a using directive in the main program; nothing in it is called.
    internal static class NamespaceMarker { }
}
