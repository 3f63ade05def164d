// Stands in for the commercial DevExpress WinForms library: the splash screen manager.
namespace DevExpress.XtraSplashScreen
{
    public static class SplashScreenManager
    {
        /// <summary>Closes the splash form; this stand-in never opens one, so there is none to close.</summary>
        public static void CloseForm() { }
    }
}
