// Stands in for the commercial DevExpress WinForms library: tab control, on plain System.Windows.Forms.

namespace DevExpress.XtraTab
{
    public enum TabHeaderLocation { Top, Bottom, Left, Right }
    public class XtraTabControl : System.Windows.Forms.TabControl {}
    public class XtraTabPage : System.Windows.Forms.TabPage {}
}
