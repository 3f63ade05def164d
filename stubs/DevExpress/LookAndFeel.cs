// Stands in for the commercial DevExpress WinForms library: look-and-feel and skins, accepted and
// not drawn (controls keep the plain WinForms look).
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Svg;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Skin, Flat }

    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
        public LookAndFeelStyle Style { get; set; } = LookAndFeelStyle.Skin;
        public string SkinName { get; set; } = "";
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public bool UseWindowsXPTheme { get; set; }
        public string ActiveSvgPaletteName => "";
    }

    public class DefaultLookAndFeel : Component
    {
        public DefaultLookAndFeel() { }
        public DefaultLookAndFeel(IContainer container) { container?.Add(this); }
        public UserLookAndFeel LookAndFeel => UserLookAndFeel.Default;
    }
}

namespace DevExpress.Skins
{
    public static class SkinManager
    {
        public static void EnableFormSkins() { }
    }

    /// <summary>No skin is loaded: lookups give no palette and the system colours.</summary>
    public static class CommonSkins
    {
        public const string SkinSelection = "Selection";
        public static Skin GetSkin(UserLookAndFeel lookAndFeel) => new Skin();
    }

    public class Skin
    {
        public SvgPaletteCollection CustomSvgPalettes { get; } = new SvgPaletteCollection();
        public SkinElement this[string name] =>
            new SkinElement { Color = { BackColor = name == CommonSkins.SkinSelection ? SystemColors.Highlight : SystemColors.Control } };
    }

    /// <summary>The skin's palettes: none, so every lookup gives null.</summary>
    public class SvgPaletteCollection
    {
        public SvgPalette this[string name] => null;
    }

    public class SkinElement
    {
        public SkinColor Color { get; } = new SkinColor();
    }

    public class SkinColor
    {
        public Color BackColor { get; set; }
    }
}

namespace DevExpress.UserSkins
{
    public static class OfficeSkins
    {
        public static void Register() { }
    }
}
