// Stands in for the commercial DevExpress WinForms library: list boxes (plain, with images, with
// check boxes), on the WinForms ListBox and CheckedListBox.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public enum HotTrackSelectMode { SelectItemOnHotTrackEx }

    public class ListBoxDrawItemEventArgs : EventArgs
    {
        internal ListBoxDrawItemEventArgs(Graphics graphics, Rectangle bounds, object item, AppearanceObject appearance)
        {
            Graphics = graphics;
            Cache = new GraphicsCache();
            Bounds = bounds;
            Item = item;
            Appearance = appearance;
        }
        public Graphics Graphics { get; }
        public GraphicsCache Cache { get; }
        public Rectangle Bounds { get; }
        public object Item { get; }
        public AppearanceObject Appearance { get; }
        /// <summary>Set by a handler that painted the item itself.</summary>
        public bool Handled { get; set; }
    }

    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

    /// <summary>A list box; subscribing to DrawItem makes the items owner-drawn by the handler.</summary>
    public class ListBoxControl : ListBox, ISupportInitialize
    {
        private BorderStyles _borderStyle;

        public new BorderStyles BorderStyle
        {
            get => _borderStyle;
            set { _borderStyle = value; base.BorderStyle = BorderStyleMap.ToWinForms(value, System.Windows.Forms.BorderStyle.Fixed3D); }
        }

        private ListBoxDrawItemEventHandler _drawItem;

        public ListBoxControl()
        {
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        /// <summary>Sorts the items by their text.</summary>
        public SortOrder SortOrder
        {
            get => Sorted ? SortOrder.Ascending : SortOrder.None;
            set => Sorted = value != SortOrder.None;
        }

        public new event ListBoxDrawItemEventHandler DrawItem
        {
            add { _drawItem += value; DrawMode = DrawMode.OwnerDrawFixed; }
            remove { _drawItem -= value; }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count) return;
            bool selected = (e.State & DrawItemState.Selected) != 0;
            var appearance = new AppearanceObject();
            appearance.Combine(Appearance);
            appearance.BackColor = selected ? SystemColors.Highlight : Appearance.BackColor.IsEmpty ? BackColor : Appearance.BackColor;
            appearance.ForeColor = selected ? SystemColors.HighlightText : Appearance.ForeColor.IsEmpty ? ForeColor : Appearance.ForeColor;
            var args = new ListBoxDrawItemEventArgs(e.Graphics, e.Bounds, Items[e.Index], appearance);
            _drawItem?.Invoke(this, args);
            if (!args.Handled) DrawDefault(args);
        }

        /// <summary>Paints the item's background, image (if any) and text.</summary>
        internal virtual void DrawDefault(ListBoxDrawItemEventArgs e)
        {
            e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), e.Bounds);
            TextRenderer.DrawText(e.Graphics, GetItemText(e.Item), e.Appearance.Font, e.Bounds, e.Appearance.ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A list of ImageListBoxItem: each shows image ImageIndex of ImageList before its text.</summary>
    public class ImageListBoxControl : ListBoxControl
    {
        public ImageListBoxControl() { DrawMode = DrawMode.OwnerDrawFixed; }

        /// <summary>An ImageList or ImageCollection.</summary>
        public object ImageList { get; set; }

        internal override void DrawDefault(ListBoxDrawItemEventArgs e)
        {
            e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), e.Bounds);
            var bounds = e.Bounds;
            var image = e.Item is ImageListBoxItem item ? ImageSource.Get(ImageList, item.ImageIndex) : null;
            if (image != null)
            {
                e.Graphics.DrawImage(image, bounds.X + 2, bounds.Y + (bounds.Height - image.Height) / 2, image.Width, image.Height);
                bounds = new Rectangle(bounds.X + image.Width + 6, bounds.Y, bounds.Width - image.Width - 6, bounds.Height);
            }
            TextRenderer.DrawText(e.Graphics, GetItemText(e.Item), e.Appearance.Font, bounds, e.Appearance.ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    /// <summary>
    /// A checked list of CheckedListBoxItem. An item's CheckState and the box follow each other;
    /// ItemCheck is raised after a check changes.
    /// </summary>
    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        private BorderStyles _borderStyle;

        public new BorderStyles BorderStyle
        {
            get => _borderStyle;
            set { _borderStyle = value; base.BorderStyle = BorderStyleMap.ToWinForms(value, System.Windows.Forms.BorderStyle.Fixed3D); }
        }

        private bool _mirroring;
        private string _toolTip;

        public CheckedListBoxControl()
        {
            Items = new CheckedListBoxItemCollection();
            Items.Changed += (s, e) => MirrorItems();
            Items.CheckStateSet = item =>
            {
                if (_mirroring) return;
                int index = Items.IndexOf(item);
                if (index >= 0 && index < base.Items.Count) SetItemCheckState(index, item.CheckState);
            };
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
        }

        public new CheckedListBoxItemCollection Items { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool HotTrackItems { get; set; }
        public HotTrackSelectMode HotTrackSelectMode { get; set; }
        public string ToolTip { get => _toolTip; set { _toolTip = value; ToolTipController.SetShared(this, value); } }

        /// <summary>The items whose check box is checked.</summary>
        public new List<CheckedListBoxItem> CheckedItems => Items.Where(i => i.CheckState == CheckState.Checked).ToList();

        public new event Controls.ItemCheckEventHandler ItemCheck;

        private void MirrorItems()
        {
            _mirroring = true;
            BeginUpdate();
            base.Items.Clear();
            foreach (var item in Items) base.Items.Add(item, item.CheckState);
            EndUpdate();
            _mirroring = false;
        }

        protected override void OnItemCheck(System.Windows.Forms.ItemCheckEventArgs ice)
        {
            base.OnItemCheck(ice);
            if (_mirroring || ice.Index < 0 || ice.Index >= Items.Count) return;
            var item = Items[ice.Index];
            if (item.CheckState == ice.NewValue) return;
            _mirroring = true;
            item.CheckState = ice.NewValue;
            _mirroring = false;
            // WinForms asks before the change; the handler is told after it.
            BeginInvokeIfCreated(() => ItemCheck?.Invoke(this, new Controls.ItemCheckEventArgs()));
        }

        private void BeginInvokeIfCreated(Action action)
        {
            if (IsHandleCreated) BeginInvoke(action); else action();
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
