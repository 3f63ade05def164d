// Stands in for the commercial DevExpress WinForms library: splash screen manager, on plain System.Windows.Forms.

namespace DevExpress.XtraSplashScreen
{
    public static class SplashScreenManager {}
}
