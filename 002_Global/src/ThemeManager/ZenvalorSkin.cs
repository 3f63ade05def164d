using System.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils.Svg;

namespace ThemeManager
{
    /// <summary>
    /// The product skin: Init makes the light or dark variant, as ThemeVariables.IsDarkMode says,
    /// the default look of every window, with the palette its owner-drawn controls take their
    /// colours from.
    /// </summary>
    public static class ZenvalorSkin
    {
        public const string LightSkinName = "Zenvalor";

        public const string DarkSkinName = "Zenvalor Dark";

        public const string PaletteName = "Zenvalor";

        public static void Init()
        {
            bool dark = ThemeVariables.IsDarkMode;
            UserLookAndFeel.Default.Style = LookAndFeelStyle.Skin;
            UserLookAndFeel.Default.SkinName = dark ? DarkSkinName : LightSkinName;

            var palette = new SvgPalette();
            palette.Colors.Add(new SvgColor("Paint High", dark ? Color.FromArgb(45, 45, 48) : Color.White));
            palette.Colors.Add(new SvgColor("Paint Shadow", dark ? Color.FromArgb(80, 80, 86) : Color.FromArgb(200, 202, 205)));
            palette.Colors.Add(new SvgColor("Brush High", dark ? Color.FromArgb(240, 240, 240) : Color.FromArgb(32, 32, 32)));
            palette.Colors.Add(new SvgColor("Brush Major", dark ? Color.FromArgb(110, 110, 110) : Color.FromArgb(128, 128, 128)));
            palette.Colors.Add(new SvgColor("Accent Paint", dark ? Color.FromArgb(0, 122, 204) : Color.FromArgb(200, 202, 205)));
            palette.Colors.Add(new SvgColor("Accent Paint Light", dark ? Color.FromArgb(62, 62, 66) : Color.FromArgb(232, 233, 237)));
            CommonSkins.GetSkin(UserLookAndFeel.Default).CustomSvgPalettes.Add(PaletteName, palette);
            UserLookAndFeel.Default.ActiveSvgPaletteName = PaletteName;
        }
    }
}
