// Stands in for the commercial DevExpress WinForms library: bar items, bar manager and popup menu over tool strips, on plain System.Windows.Forms.

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
    public class BarItem : System.ComponentModel.Component {}
    public class BarButtonItem : BarItem {}
    public class BarLargeButtonItem : BarButtonItem {}
    public class BarCheckItem : BarItem {}
    public class BarStaticItem : BarItem {}
    public class BarEditItem : BarItem {}
    public class BarSubItem : BarItem {}
    public class BarListItem : BarItem {}
    public class LinkPersistInfo {}
    public class BarLinkUserDefines {}
    public class ItemClickEventArgs : System.EventArgs {}
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);
    public class ListItemClickEventArgs : System.EventArgs {}
    public delegate void ListItemClickEventHandler(object sender, ListItemClickEventArgs e);
    public class BarManager : System.ComponentModel.Component {}
    public class BarAndDockingController : System.ComponentModel.Component {}
    public class Bar {}
    public class BarDockControl : System.Windows.Forms.Control {}
    public class PopupMenu : System.ComponentModel.Component {}
}
