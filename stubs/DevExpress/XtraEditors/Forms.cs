// Stands in for the commercial DevExpress WinForms library: forms, user controls, panels and the
// message box, on plain System.Windows.Forms.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
        public XtraForm()
        {
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
        }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class XtraUserControl : UserControl
    {
        public XtraUserControl()
        {
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
        }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }

    /// <summary>The message box: WinForms' own.</summary>
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text) => MessageBox.Show(text);
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
        public static DialogResult Show(IWin32Window owner, string text) => MessageBox.Show(owner, text);
        public static DialogResult Show(IWin32Window owner, string text, string caption) => MessageBox.Show(owner, text, caption);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(owner, text, caption, buttons);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(owner, text, caption, buttons, icon);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) => MessageBox.Show(text, caption, buttons, icon, defaultButton);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) => MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles _borderStyle;
        private Image _contentImage;

        public PanelControl()
        {
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
        }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        public new BorderStyles BorderStyle
        {
            get => _borderStyle;
            set
            {
                _borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None :
                    value == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        /// <summary>A picture drawn in the background.</summary>
        public Image ContentImage { get => _contentImage; set { _contentImage = value; BackgroundImage = value; } }
        public ContentAlignment ContentImageAlignment { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public Image CaptionImage { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class XtraScrollableControl : Panel
    {
        public XtraScrollableControl()
        {
            AutoScroll = true;
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
        }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class SplitContainerControl : SplitContainer
    {
        public SplitContainerControl()
        {
            Panel1 = new SplitGroupPanel(this, base.Panel1, true);
            Panel2 = new SplitGroupPanel(this, base.Panel2, false);
        }

        public new SplitGroupPanel Panel1 { get; }
        public new SplitGroupPanel Panel2 { get; }

        /// <summary>True (the default) puts the panels side by side.</summary>
        public bool Horizontal
        {
            get => Orientation == Orientation.Vertical;
            set => Orientation = value ? Orientation.Vertical : Orientation.Horizontal;
        }

        public int SplitterPosition
        {
            get => SplitterDistance;
            set
            {
                // Kept inside what the current size allows, as WinForms throws outside it.
                int size = Orientation == Orientation.Vertical ? Width : Height;
                int max = size - Panel2MinSize - SplitterWidth;
                if (max > Panel1MinSize) SplitterDistance = System.Math.Max(Panel1MinSize, System.Math.Min(value, max));
            }
        }
    }

    /// <summary>One side of a SplitContainerControl; MinSize is the container's minimum for that side.</summary>
    public class SplitGroupPanel
    {
        private readonly SplitContainer _owner;
        private readonly SplitterPanel _panel;
        private readonly bool _first;

        internal SplitGroupPanel(SplitContainer owner, SplitterPanel panel, bool first)
        {
            _owner = owner;
            _panel = panel;
            _first = first;
        }

        public Control.ControlCollection Controls => _panel.Controls;
        public string Text { get => _panel.Text; set => _panel.Text = value; }
        public Padding Padding { get => _panel.Padding; set => _panel.Padding = value; }

        public int MinSize
        {
            get => _first ? _owner.Panel1MinSize : _owner.Panel2MinSize;
            set { if (_first) _owner.Panel1MinSize = value; else _owner.Panel2MinSize = value; }
        }
    }
}
