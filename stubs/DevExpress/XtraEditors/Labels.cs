// Stands in for the commercial DevExpress WinForms library: labels and buttons, on plain
// System.Windows.Forms (Label, LinkLabel, Button, CheckBox).
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
    public enum ImageLocation { Default, TopCenter, MiddleCenter }
    public enum ImageAlignToText { None, LeftCenter }

    public class LabelControl : Label
    {
        private LabelAutoSizeMode _autoSizeMode;
        private string _toolTip;
        private SuperToolTip _superTip;

        public LabelControl()
        {
            AutoSize = true;
            Appearance.Changed += (s, e) => ApplyAppearance();
            ImageOptions.Changed += (s, e) => { Image = ImageOptions.Image; ImageAlign = ContentAlignment.MiddleLeft; };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public ImageAlignToText ImageAlignToText { get; set; }

        public new BorderStyles BorderStyle
        {
            get => _borderStyle;
            set { _borderStyle = value; base.BorderStyle = BorderStyleMap.ToWinForms(value, System.Windows.Forms.BorderStyle.None); }
        }
        private BorderStyles _borderStyle;
        public ToolTipIconType ToolTipIconType { get; set; }
        public string ToolTip { get => _toolTip; set { _toolTip = value; ToolTipController.SetShared(this, value); } }
        public SuperToolTip SuperTip { get => _superTip; set { _superTip = value; ToolTipController.SetShared(this, value?.Text); } }

        /// <summary>None keeps the size given; Vertical keeps the width and grows the height to the wrapped text.</summary>
        public LabelAutoSizeMode AutoSizeMode
        {
            get => _autoSizeMode;
            set
            {
                _autoSizeMode = value;
                AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal;
                FitHeight();
            }
        }

        private void ApplyAppearance()
        {
            Appearance.ApplyTo(this);
            TextAlign = AppearanceObject.ToContentAlignment(Appearance.TextOptions.HAlignment, Appearance.TextOptions.VAlignment);
            FitHeight();
        }

        private void FitHeight()
        {
            // A label docked to fill or to a side takes its height from its parent.
            if (_autoSizeMode != LabelAutoSizeMode.Vertical || Width <= 0 || Dock == DockStyle.Fill || Dock == DockStyle.Left || Dock == DockStyle.Right) return;
            var size = TextRenderer.MeasureText(Text ?? "", Font, new Size(Width - Padding.Horizontal, int.MaxValue), TextFormatFlags.WordBreak);
            Height = size.Height + Padding.Vertical;
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); FitHeight(); }
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); FitHeight(); }
    }

    /// <summary>A label whose text may hold one &lt;href=link&gt;text&lt;/href&gt; part.</summary>
    public class HyperlinkLabelControl : LinkLabel
    {
        private static readonly Regex Href = new Regex("<href=([^>]*)>(.*?)</href>", RegexOptions.IgnoreCase);
        private string _link;

        public HyperlinkLabelControl() { AutoSize = true; }

        public event EventHandler<HyperlinkClickEventArgs> HyperlinkClick;

        public override string Text
        {
            get => base.Text;
            set
            {
                var m = Href.Match(value ?? "");
                if (!m.Success) { _link = null; base.Text = value; LinkArea = new LinkArea(0, 0); return; }
                _link = m.Groups[1].Value;
                var text = (value ?? "").Substring(0, m.Index) + m.Groups[2].Value + (value ?? "").Substring(m.Index + m.Length);
                base.Text = text;
                LinkArea = new LinkArea(m.Index, m.Groups[2].Value.Length);
            }
        }

        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            HyperlinkClick?.Invoke(this, new HyperlinkClickEventArgs(_link));
        }
    }

    public class SimpleButton : Button
    {
        private string _toolTip;

        public SimpleButton()
        {
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
            ImageOptions.Changed += (s, e) => Image = ImageOptions.Image;
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public ImageOptions ImageOptions { get; } = new ImageOptions();

        /// <summary>
        /// Runs the Click handlers first and only then gives the form this button's DialogResult, so a
        /// handler can refuse the close through the form's Closing event (Mono's Button sets it first).
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            var result = DialogResult;
            DialogResult = DialogResult.None;
            try { base.OnClick(e); }
            finally { DialogResult = result; }
            var form = FindForm();
            if (form != null && result != DialogResult.None) form.DialogResult = result;
        }

        public string ToolTip { get => _toolTip; set { _toolTip = value; ToolTipController.SetShared(this, value); } }

        public ImageLocation ImageLocation
        {
            get => ImageOptions.Location;
            set
            {
                ImageOptions.Location = value;
                TextImageRelation = value == ImageLocation.TopCenter ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            }
        }
    }

    /// <summary>A button with a popup menu, which its Click handler shows.</summary>
    public class DropDownButton : SimpleButton
    {
        public XtraBars.PopupMenu DropDownControl { get; set; }
    }

    /// <summary>A push button that stays down while checked.</summary>
    public class CheckButton : CheckBox
    {
        private string _toolTip;

        public CheckButton()
        {
            Appearance = System.Windows.Forms.Appearance.Button;
            TextAlign = ContentAlignment.MiddleCenter;
            ImageOptions.Changed += (s, e) => Image = ImageOptions.Image;
        }

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public bool AllowFocus { get => GetStyle(ControlStyles.Selectable); set => SetStyle(ControlStyles.Selectable, value); }
        public string ToolTip { get => _toolTip; set { _toolTip = value; ToolTipController.SetShared(this, value); } }
    }
}
