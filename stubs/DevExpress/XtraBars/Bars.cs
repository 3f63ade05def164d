// Stands in for the commercial DevExpress WinForms library: bar items, their links, the bar manager
// and popup menus, over WinForms tool strips (ToolStripButton, ToolStripMenuItem, ContextMenuStrip).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never }
    public enum BarItemPaintStyle { Standard, CaptionInMenu, CaptionGlyph }
    public enum BarDockStyle { Top }
    public enum BarLinkUserDefines { PaintStyle }

    /// <summary>Where a link shows its item: a bar (ribbon, status bar) or a menu.</summary>
    internal enum BarItemHost { Bar, Menu }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link)
        {
            Item = item;
            Link = link;
        }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ListItemClickEventArgs : EventArgs
    {
        public ListItemClickEventArgs(int index) { Index = index; }
        public int Index { get; }
    }

    public delegate void ListItemClickEventHandler(object sender, ListItemClickEventArgs e);

    /// <summary>One place where an item is shown (a ribbon group, a status bar, a menu).</summary>
    public class BarItemLink
    {
        internal BarItemLink(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
        }
        public BarItem Item { get; }
        public bool BeginGroup { get; set; }
    }

    public class BarItemLinkCollection : Collection<BarItemLink>
    {
        internal event EventHandler Changed;

        public BarItemLink Add(BarItem item) => Add(item, false);

        internal BarItemLink Add(BarItem item, bool beginGroup)
        {
            var link = new BarItemLink(item, beginGroup);
            Add(link);
            return link;
        }

        protected override void InsertItem(int index, BarItemLink link)
        {
            base.InsertItem(index, link);
            link.Item.Links.Add(link);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Item.Links.Remove(this[index]);
            base.RemoveItem(index);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void ClearItems()
        {
            foreach (var link in this) link.Item.Links.Remove(link);
            base.ClearItems();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Fills a tool strip with a view of each link, a separator before each group.</summary>
        internal void Fill(ToolStripItemCollection target, BarItemHost host, object images)
        {
            foreach (var link in this)
            {
                if (link.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                target.Add(link.Item.CreateView(link, host, images));
            }
        }
    }

    /// <summary>
    /// A command shown by each of its links. Every view (tool strip item) follows the item's caption,
    /// hint, image, enabled state and visibility; a click on any view raises ItemClick.
    /// </summary>
    public class BarItem : Component
    {
        private readonly List<ToolStripItem> _views = new List<ToolStripItem>();
        private string _caption = "", _hint;
        private bool _enabled = true;
        private BarItemVisibility _visibility;

        public BarItem()
        {
            ImageOptions.Changed += (s, e) => UpdateViews();
            ItemAppearance.Normal.Changed += (s, e) => UpdateViews();
        }

        public string Name { get; set; }
        public int Id { get; set; }
        public List<BarItemLink> Links { get; } = new List<BarItemLink>();
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public BarItemAppearances ItemAppearance { get; } = new BarItemAppearances();
        public RibbonItemStyles RibbonStyle { get; set; }
        public BarItemPaintStyle PaintStyle { get; set; }
        public Image Glyph { get => ImageOptions.Image; set => ImageOptions.Image = value; }

        public string Caption { get => _caption; set { _caption = value; UpdateViews(); } }
        public string Hint { get => _hint; set { _hint = value; UpdateViews(); } }
        public bool Enabled { get => _enabled; set { _enabled = value; UpdateViews(); } }
        public BarItemVisibility Visibility { get => _visibility; set { _visibility = value; UpdateViews(); } }

        public event ItemClickEventHandler ItemClick;

        internal virtual void OnClick(BarItemLink link) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));

        /// <summary>Creates the tool strip item that shows this item in a bar or a menu.</summary>
        internal virtual ToolStripItem CreateView(BarItemLink link, BarItemHost host, object images)
        {
            ToolStripItem view = host == BarItemHost.Menu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
            view.Click += (s, e) => OnClick(link);
            return Track(view, images);
        }

        internal ToolStripItem Track(ToolStripItem view, object images)
        {
            view.Tag = images;
            _views.Add(view);
            view.Disposed += (s, e) => _views.Remove(view);
            UpdateView(view);
            return view;
        }

        internal void UpdateViews()
        {
            foreach (var view in _views) UpdateView(view);
        }

        protected virtual void UpdateView(ToolStripItem view)
        {
            view.Text = _caption;
            view.ToolTipText = string.IsNullOrEmpty(_hint) ? _caption : _hint;
            view.Enabled = _enabled;
            view.Visible = _visibility != BarItemVisibility.Never;
            view.Image = ImageOptions.Image ?? ImageSource.Get(view.Tag, ImageOptions.ImageIndex);
            view.TextImageRelation = RibbonStyle == RibbonItemStyles.Large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            if (ItemAppearance.Normal.HasFont) view.Font = ItemAppearance.Normal.Font;
        }
    }

    public class BarItemAppearances
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarLargeButtonItem : BarButtonItem
    {
    }

    /// <summary>A button that toggles Checked on a click and then raises CheckedChanged and ItemClick.</summary>
    public class BarCheckItem : BarItem
    {
        private bool _checked;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                UpdateViews();
                CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, Links.FirstOrDefault()));
            }
        }

        public bool BindableChecked { get => Checked; set => Checked = value; }

        public event ItemClickEventHandler CheckedChanged;

        internal override void OnClick(BarItemLink link)
        {
            Checked = !Checked;
            base.OnClick(link);
        }

        protected override void UpdateView(ToolStripItem view)
        {
            base.UpdateView(view);
            if (view is ToolStripButton button) button.Checked = _checked;
            if (view is ToolStripMenuItem menuItem) menuItem.Checked = _checked;
        }
    }

    /// <summary>Text (and image) shown in a bar or menu; it is not a command.</summary>
    public class BarStaticItem : BarItem
    {
        public StringAlignment TextAlignment { get; set; }
        public int LeftIndent { get; set; }

        internal override ToolStripItem CreateView(BarItemLink link, BarItemHost host, object images)
        {
            var label = new ToolStripLabel();
            label.Click += (s, e) => OnClick(link);
            return Track(label, images);
        }
    }

    /// <summary>An editor in a bar; the bar shows its value as text.</summary>
    public class BarEditItem : BarItem
    {
        private object _editValue;
        public RepositoryItem Edit { get; set; }
        public int EditWidth { get; set; }
        public object EditValue { get => _editValue; set { _editValue = value; UpdateViews(); } }

        internal override ToolStripItem CreateView(BarItemLink link, BarItemHost host, object images) => Track(new ToolStripLabel(), images);

        protected override void UpdateView(ToolStripItem view)
        {
            base.UpdateView(view);
            view.Text = Caption + (string.IsNullOrEmpty(Caption) ? "" : " ") + _editValue;
        }
    }

    /// <summary>A sub-menu of the links in LinksPersistInfo.</summary>
    public class BarSubItem : BarItem
    {
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();

        internal override ToolStripItem CreateView(BarItemLink link, BarItemHost host, object images)
        {
            ToolStripDropDownItem view = host == BarItemHost.Menu ? new ToolStripMenuItem() : (ToolStripDropDownItem)new ToolStripDropDownButton();
            view.DropDownOpening += (s, e) =>
            {
                foreach (var old in view.DropDownItems.Cast<ToolStripItem>().ToList()) old.Dispose();
                LinksPersistInfo.Links.Fill(view.DropDownItems, BarItemHost.Menu, images);
            };
            view.DropDownItems.Add(new ToolStripMenuItem());
            return Track(view, images);
        }
    }

    /// <summary>A sub-menu of Strings, asked for with GetItemData each time it opens; a click raises ListItemClick.</summary>
    public class BarListItem : BarItem
    {
        public BarListItemStrings Strings { get; } = new BarListItemStrings();

        public event EventHandler GetItemData;
        public event ListItemClickEventHandler ListItemClick;

        internal override ToolStripItem CreateView(BarItemLink link, BarItemHost host, object images)
        {
            ToolStripDropDownItem view = host == BarItemHost.Menu ? new ToolStripMenuItem() : (ToolStripDropDownItem)new ToolStripDropDownButton();
            view.DropDownOpening += (s, e) =>
            {
                GetItemData?.Invoke(this, EventArgs.Empty);
                view.DropDownItems.Clear();
                for (int i = 0; i < Strings.Count; i++)
                {
                    int index = i;
                    view.DropDownItems.Add(Strings[i], null, (s2, e2) => ListItemClick?.Invoke(this, new ListItemClickEventArgs(index)));
                }
            };
            view.DropDownItems.Add(new ToolStripMenuItem());
            return Track(view, images);
        }
    }

    public class BarListItemStrings : Collection<string>
    {
        public void AddRange(object[] items) { foreach (var i in items) Add(Convert.ToString(i)); }
    }

    /// <summary>How the designer lists the links of a menu.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }
        public LinkPersistInfo(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
        }
        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, BarItemPaintStyle paintStyle) : this(item, false) { }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }

    /// <summary>The designer's list of links; each one added becomes a link of its item.</summary>
    public class LinksInfo : Collection<LinkPersistInfo>
    {
        internal BarItemLinkCollection Links { get; } = new BarItemLinkCollection();

        public void AddRange(LinkPersistInfo[] links) { foreach (var l in links) Add(l); }

        protected override void InsertItem(int index, LinkPersistInfo info)
        {
            base.InsertItem(index, info);
            Links.Add(info.Item, info.BeginGroup);
        }
    }

    public class BarItemCollection : Collection<BarItem>
    {
        public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }
    }

    /// <summary>Keeps the bar items of a form, the images they use and the popup menus of its controls.</summary>
    public class BarManager : Component, ISupportInitialize
    {
        public BarManager() { }
        public BarManager(IContainer container) { container?.Add(this); }

        public BarItemCollection Items { get; } = new BarItemCollection();
        public Collection<BarDockControl> DockControls { get; } = new Collection<BarDockControl>();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public Control Form { get; set; }
        public int MaxItemId { get; set; }
        public BarAndDockingController Controller { get; set; }
        /// <summary>An ImageList or ImageCollection for the items' ImageIndex.</summary>
        public object Images { get; set; }
        public bool AllowCustomization { get; set; }

        /// <summary>Shows <paramref name="menu"/> when <paramref name="control"/> is right-clicked.</summary>
        public void SetPopupContextMenu(Control control, PopupMenu menu)
        {
            control.MouseUp += (s, e) =>
            {
                if (e.Button == MouseButtons.Right) menu.ShowPopup(Control.MousePosition);
            };
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class BarAndDockingController : Component, ISupportInitialize
    {
        public BarAndDockingController() { }
        public BarAndDockingController(IContainer container) { container?.Add(this); }
        public BarPropertiesBar PropertiesBar { get; } = new BarPropertiesBar();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class BarPropertiesBar
    {
        public bool AllowLinkLighting { get; set; }
    }

    /// <summary>A tool bar's settings (kept; the items show in ribbons and menus).</summary>
    public class Bar
    {
        public string BarName { get; set; }
        public string Text { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public BarOptions OptionsBar { get; } = new BarOptions();
    }

    public class BarOptions
    {
        public bool AllowRename { get; set; }
    }

    /// <summary>The strip of a form's edge that holds bars: an empty docked control.</summary>
    public class BarDockControl : Control
    {
        public BarManager Manager { get; set; }
    }

    /// <summary>A context menu of the links in LinksPersistInfo (or ItemLinks).</summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        private readonly ContextMenuStrip _menu = new ContextMenuStrip();

        public PopupMenu() { }
        public PopupMenu(IContainer container) { container?.Add(this); }

        public string Name { get; set; }
        public BarManager Manager { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();

        public void ShowPopup(Point screenPoint)
        {
            foreach (var old in _menu.Items.Cast<ToolStripItem>().ToList()) old.Dispose();
            LinksPersistInfo.Links.Fill(_menu.Items, BarItemHost.Menu, Manager?.Images);
            _menu.Show(screenPoint);
        }

        /// <summary>Shows the menu at <paramref name="location"/> in <paramref name="control"/>'s coordinates.</summary>
        public void Show(BarManager manager, Control control, Point location) => ShowPopup(control.PointToScreen(location));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _menu.Dispose();
            base.Dispose(disposing);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
