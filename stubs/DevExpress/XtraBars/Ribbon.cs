// Stands in for the commercial DevExpress WinForms library: ribbon, status bar and backstage view, on plain System.Windows.Forms.

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonItemStyles { Default, Large, SmallWithText, SmallWithoutText, All }
    public enum RibbonPageGroupItemsLayout { Default, OneRow, TwoRows, ThreeRows }
    public enum RibbonMdiMergeStyle { Default, Always, OnlyWhenMaximized, Never }
    public enum RibbonControlStyle { Default, Office2007, Office2010, Office2013 }
    public enum RibbonControlColorScheme { Default, Yellow, Blue, Green }
    public class RibbonForm : DevExpress.XtraEditors.XtraForm {}
    public class RibbonControl : System.Windows.Forms.Control {}
    public class RibbonPage : System.ComponentModel.Component {}
    public class RibbonPageGroup : System.ComponentModel.Component {}
    public class RibbonPageCategory : System.ComponentModel.Component {}
    public class RibbonStatusBar : System.Windows.Forms.Control {}
    public class BackstageViewControl : System.Windows.Forms.Control {}
    public class BackstageViewClientControl : System.Windows.Forms.Panel {}
    public class BackstageViewTabItem : System.ComponentModel.Component {}
}
