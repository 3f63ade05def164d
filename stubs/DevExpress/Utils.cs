// Stands in for the commercial DevExpress WinForms library: DevExpress.Utils (appearances, image
// collections, tool tips), on plain System.Windows.Forms.
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, Wrap }
    public enum FormatType { None, Numeric }
    public enum ToolTipIconType { None, Hand }
    public enum ToolTipType { Default, Standard }

    /// <summary>Colours, font and text layout of one painted element. Owners apply what was set.</summary>
    public class AppearanceObject
    {
        private Color _backColor, _backColor2, _foreColor, _borderColor;
        private Font _font;
        private Image _image;

        public AppearanceObject()
        {
            Options = new AppearanceOptions(this);
            TextOptions = new TextOptions(this);
        }

        /// <summary>Raised whenever a value changes, so the owner control can apply it.</summary>
        internal event EventHandler Changed;

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        public AppearanceOptions Options { get; }
        public TextOptions TextOptions { get; }
        public Color BackColor { get => _backColor; set { _backColor = value; OnChanged(); } }
        public Color BackColor2 { get => _backColor2; set { _backColor2 = value; OnChanged(); } }
        public Color ForeColor { get => _foreColor; set { _foreColor = value; OnChanged(); } }
        public Color BorderColor { get => _borderColor; set { _borderColor = value; OnChanged(); } }
        /// <summary>The font set, or the default control font.</summary>
        public Font Font { get => _font ?? Control.DefaultFont; set { _font = value; OnChanged(); } }
        internal bool HasFont => _font != null;
        public Image Image { get => _image; set { _image = value; OnChanged(); } }
        public int ImageIndex { get; set; } = -1;
        public object ImageList { get; set; }
        public ContentAlignment ImageAlign { get; set; }

        public Brush GetBackBrush(GraphicsCache cache) => cache.GetSolidBrush(_backColor.IsEmpty ? SystemColors.Window : _backColor);

        /// <summary>Copies the values that were set on <paramref name="source"/> over this one.</summary>
        internal void Combine(AppearanceObject source)
        {
            if (source == null) return;
            if (!source._backColor.IsEmpty) _backColor = source._backColor;
            if (!source._foreColor.IsEmpty) _foreColor = source._foreColor;
            if (!source._borderColor.IsEmpty) _borderColor = source._borderColor;
            if (source._font != null) _font = source._font;
            if (source.TextOptions.HAlignment != HorzAlignment.Default) TextOptions.HAlignment = source.TextOptions.HAlignment;
            if (source.TextOptions.VAlignment != VertAlignment.Default) TextOptions.VAlignment = source.TextOptions.VAlignment;
            if (source.TextOptions.WordWrap != WordWrap.Default) TextOptions.WordWrap = source.TextOptions.WordWrap;
        }

        /// <summary>Applies the colours and font that were set to a control.</summary>
        internal void ApplyTo(Control control)
        {
            if (!_backColor.IsEmpty)
            {
                // A see-through colour on a control that can't show one (a text box) leaves its own colour.
                try { control.BackColor = _backColor; }
                catch (ArgumentException) when (_backColor.A < 255) { }
            }
            if (!_foreColor.IsEmpty) control.ForeColor = _foreColor;
            if (_font != null) control.Font = _font;
        }

        internal static ContentAlignment ToContentAlignment(HorzAlignment h, VertAlignment v)
        {
            int col = h == HorzAlignment.Center ? 1 : h == HorzAlignment.Far ? 2 : 0;
            int row = v == VertAlignment.Top ? 0 : v == VertAlignment.Bottom ? 2 : 1;
            return (ContentAlignment)(1 << (row * 4 + col));
        }
    }

    public class AppearanceOptions
    {
        private readonly AppearanceObject _owner;
        internal AppearanceOptions(AppearanceObject owner) { _owner = owner; }
        private bool Set(bool value) { _owner.OnChanged(); return value; }
        private bool _useFont, _useBackColor, _useForeColor, _useTextOptions, _useBorderColor;
        public bool UseFont { get => _useFont; set => _useFont = Set(value); }
        public bool UseBackColor { get => _useBackColor; set => _useBackColor = Set(value); }
        public bool UseForeColor { get => _useForeColor; set => _useForeColor = Set(value); }
        public bool UseTextOptions { get => _useTextOptions; set => _useTextOptions = Set(value); }
        public bool UseBorderColor { get => _useBorderColor; set => _useBorderColor = Set(value); }
        public bool UseImage { get; set; }
        public bool UseImageIndex { get; set; }
        public bool UseImageAlign { get; set; }
        public bool UseImageList { get; set; }
    }

    public class TextOptions
    {
        private readonly AppearanceObject _owner;
        private HorzAlignment _h;
        private VertAlignment _v;
        private WordWrap _wrap;
        internal TextOptions(AppearanceObject owner) { _owner = owner; }
        public HorzAlignment HAlignment { get => _h; set { _h = value; _owner.OnChanged(); } }
        public VertAlignment VAlignment { get => _v; set { _v = value; _owner.OnChanged(); } }
        public WordWrap WordWrap { get => _wrap; set { _wrap = value; _owner.OnChanged(); } }
    }

    /// <summary>Images kept by an <see cref="ImageCollection"/>.</summary>
    public class ImageCollectionImages : Collection<Image>
    {
        private readonly ImageCollection _owner;
        internal ImageCollectionImages(ImageCollection owner) { _owner = owner; }

        /// <summary>Names image <paramref name="index"/>; an image the resources did not give stays blank.</summary>
        public void SetKeyName(int index, string name)
        {
            while (Count <= index) Add(_owner.CreateBlank());
        }
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        public ImageCollection() { Images = new ImageCollectionImages(this); }
        public ImageCollection(IContainer container) : this() { container?.Add(this); }

        public ImageCollectionImages Images { get; }
        public Size ImageSize { get; set; } = new Size(16, 16);

        /// <summary>The images stored by the designer; none when the resources are missing.</summary>
        public ImageCollectionStreamer ImageStream
        {
            get => null;
            set
            {
                if (value?.Strip == null) return;
                // The strip holds the images side by side, each ImageSize wide.
                int w = Math.Max(1, ImageSize.Width), h = Math.Max(1, Math.Min(ImageSize.Height, value.Strip.Height));
                for (int x = 0; x + w <= value.Strip.Width; x += w)
                    Images.Add(((Bitmap) value.Strip).Clone(new Rectangle(x, 0, w, h), value.Strip.PixelFormat));
            }
        }

        public void InsertImage(Image image, string name, Type resourceType, int index)
        {
            var img = image ?? CreateBlank();
            if (index >= 0 && index <= Images.Count) Images.Insert(index, img);
            else Images.Add(img);
        }

        internal Image CreateBlank() => new Bitmap(Math.Max(1, ImageSize.Width), Math.Max(1, ImageSize.Height));

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>The designer's serialized image list (kept in .resx files).</summary>
    [Serializable]
    public class ImageCollectionStreamer
    {
        /// <summary>Read from the .resx: a PNG strip of the collection's images.</summary>
        public ImageCollectionStreamer(Stream stream) { Strip = new Bitmap(stream); }

        internal Image Strip { get; }
    }

    /// <summary>SVG images are not drawn: each one is a blank image of the collection's size.</summary>
    public class SvgImageCollection : Component, ISupportInitialize
    {
        private readonly List<string> _names = new List<string>();
        public SvgImageCollection() { }
        public SvgImageCollection(IContainer container) { container?.Add(this); }
        public void Add(string name, string resourceName, Type resourceType) => _names.Add(name);
        internal Image GetImage(int index) => index >= 0 && index < _names.Count ? new Bitmap(16, 16) : null;
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Finds image <c>index</c> in an image list, image collection or SVG collection.</summary>
    internal static class ImageSource
    {
        public static Image Get(object images, int index)
        {
            if (index < 0) return null;
            switch (images)
            {
                case ImageList list: return index < list.Images.Count ? list.Images[index] : null;
                case ImageCollection collection: return index < collection.Images.Count ? collection.Images[index] : null;
                case SvgImageCollection svg: return svg.GetImage(index);
                default: return null;
            }
        }
    }

    /// <summary>Tool tips for any control, over a WinForms ToolTip.</summary>
    public class ToolTipController : Component
    {
        private readonly ToolTip _toolTip = new ToolTip();
        private readonly Dictionary<Control, string> _titles = new Dictionary<Control, string>();
        private readonly Dictionary<Control, string> _texts = new Dictionary<Control, string>();

        public ToolTipController() { }
        public ToolTipController(IContainer container) { container?.Add(this); }

        public int AutoPopDelay { get => _toolTip.AutoPopDelay; set => _toolTip.AutoPopDelay = value; }
        public DefaultBoolean CloseOnClick { get; set; }
        public ToolTipType ToolTipType { get; set; }

        public void SetToolTip(Control control, string text) { _texts[control] = text; Update(control); }
        public void SetTitle(Control control, string title) { _titles[control] = title; Update(control); }
        public void SetToolTipIconType(Control control, ToolTipIconType type) { }

        private void Update(Control control)
        {
            _titles.TryGetValue(control, out var title);
            _texts.TryGetValue(control, out var text);
            _toolTip.SetToolTip(control, string.IsNullOrEmpty(title) ? text : title + Environment.NewLine + text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _toolTip.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>The tool tip shared by controls that have a ToolTip or SuperTip property.</summary>
        internal static void SetShared(Control control, string text)
        {
            if (_shared == null) _shared = new ToolTip();
            _shared.SetToolTip(control, text);
        }

        private static ToolTip _shared;
    }

    public class SuperToolTip
    {
        public ToolTipItemCollection Items { get; } = new ToolTipItemCollection();
        internal string Text => string.Join(Environment.NewLine, Items);
    }

    public class ToolTipItemCollection : Collection<string>
    {
        public void AddTitle(string title) => Add(title);
    }

    public class HyperlinkClickEventArgs : EventArgs
    {
        public HyperlinkClickEventArgs(string link) { Link = link; }
        public string Link { get; set; }
    }

    /// <summary>Where an image sits beside text, and which image (SVG images are not drawn).</summary>
    public class ImageOptions
    {
        private Image _image;
        /// <summary>Raised when the image changes, so the owner can show it.</summary>
        internal event EventHandler Changed;
        public Image Image { get => _image; set { _image = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public Svg.SvgImage SvgImage { get; set; }
        public int ImageIndex { get; set; } = -1;
        public StringAlignment Alignment { get; set; }
        public XtraEditors.ImageLocation Location { get; set; }
    }
}

namespace DevExpress.Utils.Drawing
{
    /// <summary>Brushes for a custom-draw handler, kept for the paint.</summary>
    public class GraphicsCache
    {
        private readonly Dictionary<Color, SolidBrush> _brushes = new Dictionary<Color, SolidBrush>();
        internal GraphicsCache() { }
        internal Brush GetSolidBrush(Color color)
        {
            if (!_brushes.TryGetValue(color, out var brush)) _brushes[color] = brush = new SolidBrush(color);
            return brush;
        }
    }
}

namespace DevExpress.Utils.Svg
{
    /// <summary>An SVG image: accepted and not drawn.</summary>
    public class SvgImage
    {
        public SvgImage() { }

        /// <summary>Read from the .resx; the SVG text is kept and not drawn.</summary>
        public SvgImage(Stream stream) { }
    }

    /// <summary>A skin's SVG colours by name; an unknown name gives null.</summary>
    public class SvgPalette
    {
        public List<SvgColor> Colors { get; } = new List<SvgColor>();

        public SvgColor this[string name] => Colors.Find(c => c.Name == name);
    }

    public class SvgColor
    {
        public SvgColor() { }

        public SvgColor(string name, Color value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public Color Value { get; set; }
    }
}
