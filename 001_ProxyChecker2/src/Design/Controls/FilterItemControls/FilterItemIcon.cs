using System;
using System.Drawing;
using System.Windows.Forms;
using ProxyChecker2.Filters;

namespace ProxyChecker2.Design.Controls.FilterItemControls
{
    /// <summary>
    /// The icon of one filter component on the Filters and Rules pages: its picture (normal,
    /// hover or disabled) over its name. Icons on the palette are dragged onto the assembly panel
    /// by their container; there an icon can be selected (ClickEvent) and removed with its close
    /// mark (CloseClickEvent).
    /// </summary>
    public class FilterItemIcon : Control
    {
        private const int CloseSize = 12;
        private const int TextHeight = 28;
        private bool _iconStateStatus = true;
        private bool _isSelected;
        private bool _isShowClose;
        private bool _isHover;
        private string _itemName;
        private Image _disabledIcon, _enabledIcon, _hoverIcon;

        public FilterItemIcon(FilterItem parentFilterItem)
        {
            ParentFilterItem = parentFilterItem;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            AllowDrop = true;
            Size = new Size(84, 76);
            Margin = new Padding(4);
            Cursor = Cursors.Hand;
        }

        public FilterItem ParentFilterItem { get; }

        public event EventHandler ClickEvent;

        public event EventHandler CloseClickEvent;

        public Image DisabledIcon { get => _disabledIcon; set { _disabledIcon = value; Invalidate(); } }

        public Image EnabledIcon { get => _enabledIcon; set { _enabledIcon = value; Invalidate(); } }

        public Image HoverIcon { get => _hoverIcon; set { _hoverIcon = value; Invalidate(); } }

        /// <summary>
        /// The caption under the picture; the component's own name when not set.
        /// </summary>
        public string ItemName
        {
            get => _itemName ?? ParentFilterItem?.Name ?? string.Empty;
            set { _itemName = value; Invalidate(); }
        }

        /// <summary>
        /// True while the component can be used (drawn normally); false draws it disabled.
        /// </summary>
        public bool IconStateStatus
        {
            get => _iconStateStatus;
            set { _iconStateStatus = value; Invalidate(); }
        }

        /// <summary>
        /// Shows the hover picture while the mouse is over the icon.
        /// </summary>
        public bool IsHoverAnimate { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; Invalidate(); }
        }

        public bool IsShowClose
        {
            get => _isShowClose;
            set { _isShowClose = value; Invalidate(); }
        }

        private Rectangle CloseBounds => new Rectangle(Width - CloseSize - 2, 2, CloseSize, CloseSize);

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _isHover = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _isHover = false;
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left)
                return;
            if (IsShowClose && CloseBounds.Contains(e.Location))
                CloseClickEvent?.Invoke(this, EventArgs.Empty);
            else
                ClickEvent?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Image image = !IconStateStatus ? DisabledIcon : IsHoverAnimate && _isHover && HoverIcon != null ? HoverIcon : EnabledIcon;
            var imageBounds = new Rectangle(0, 4, Width, Height - TextHeight - 4);
            if (image != null)
            {
                var size = new Size(Math.Min(image.Width, imageBounds.Width), Math.Min(image.Height, imageBounds.Height));
                g.DrawImage(image, new Rectangle(imageBounds.Left + (imageBounds.Width - size.Width) / 2, imageBounds.Top + (imageBounds.Height - size.Height) / 2, size.Width, size.Height));
            }
            Color textColor = IconStateStatus ? ForeColor : SystemColors.GrayText;
            TextRenderer.DrawText(g, ItemName, Font, new Rectangle(0, Height - TextHeight, Width, TextHeight), textColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.Top | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
            if (IsSelected || IsHoverAnimate && _isHover && IconStateStatus)
            {
                using (var pen = new Pen(IsSelected ? SystemColors.Highlight : SystemColors.ControlDark))
                    g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
            if (IsShowClose)
            {
                Rectangle close = CloseBounds;
                g.DrawLine(SystemPens.ControlDarkDark, close.Left + 2, close.Top + 2, close.Right - 2, close.Bottom - 2);
                g.DrawLine(SystemPens.ControlDarkDark, close.Right - 2, close.Top + 2, close.Left + 2, close.Bottom - 2);
            }
        }
    }
}
