using DevExpress.LookAndFeel;

namespace ThemeManager
{
    /// <summary>
    /// The product skin: Init makes the light or dark variant, as ThemeVariables.IsDarkMode says,
    /// the default look of every window.
    /// </summary>
    public static class ZenvalorSkin
    {
        public const string LightSkinName = "Zenvalor";

        public const string DarkSkinName = "Zenvalor Dark";

        public static void Init()
        {
            UserLookAndFeel.Default.Style = LookAndFeelStyle.Skin;
            UserLookAndFeel.Default.SkinName = ThemeVariables.IsDarkMode ? DarkSkinName : LightSkinName;
        }
    }
}
