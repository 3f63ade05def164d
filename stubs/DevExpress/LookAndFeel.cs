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
        /// <summary>The skin palette the windows take their colours from (see Skin.CustomSvgPalettes).</summary>
        public string ActiveSvgPaletteName { get; set; } = "";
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

    /// <summary>
    /// No skin is drawn: a look-and-feel's skin (one per skin name) gives the system colours and
    /// the palettes a program added to it.
    /// </summary>
    public static class CommonSkins
    {
        public const string SkinSelection = "Selection";
        private static readonly Dictionary<string, Skin> Skins = new Dictionary<string, Skin>();

        public static Skin GetSkin(UserLookAndFeel lookAndFeel)
        {
            lock (Skins)
            {
                string name = lookAndFeel?.SkinName ?? "";
                if (!Skins.TryGetValue(name, out Skin skin))
                    Skins[name] = skin = new Skin();
                return skin;
            }
        }
    }

    public class Skin
    {
        public SvgPaletteCollection CustomSvgPalettes { get; } = new SvgPaletteCollection();
        public SkinElement this[string name] =>
            new SkinElement { Color = { BackColor = name == CommonSkins.SkinSelection ? SystemColors.Highlight : SystemColors.Control } };
    }

    /// <summary>The skin's palettes by name; an unknown name gives null.</summary>
    public class SvgPaletteCollection
    {
        private readonly Dictionary<string, SvgPalette> _palettes = new Dictionary<string, SvgPalette>();

        public SvgPalette this[string name] => name != null && _palettes.TryGetValue(name, out SvgPalette palette) ? palette : null;

        public void Add(string name, SvgPalette palette) => _palettes[name] = palette;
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
