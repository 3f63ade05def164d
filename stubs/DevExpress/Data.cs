// Stands in for the commercial DevExpress WinForms library: DevExpress.Data (sort and unbound-column
// kinds, selection arguments).
using System;

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
    public enum UnboundColumnType { Bound, Integer, String }

    public class SelectionChangedEventArgs : EventArgs
    {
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
