// Stands in for the commercial DevExpress WinForms library: the ribbon (page tabs and the selected
// page's groups of item links, on two tool strips), its status bar and backstage view.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonItemStyles { Default, Large, SmallWithText, SmallWithoutText }
    public enum RibbonPageGroupItemsLayout { Default, TwoRows }
    public enum RibbonMdiMergeStyle { Default, Never }
    public enum RibbonControlStyle { Default, Office2010 }
    public enum RibbonControlColorScheme { Default, Yellow }

    public class RibbonForm : XtraForm
    {
        public RibbonControl Ribbon { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
    }

    /// <summary>
    /// The ribbon: a strip of page tabs (after the application button, with the quick toolbar at
    /// the right) over a strip with the selected page's visible groups. Changing pages raises
    /// SelectedPageChanged.
    /// </summary>
    public class RibbonControl : Control, ISupportInitialize
    {
        private readonly ToolStrip _header = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, RenderMode = ToolStripRenderMode.System };
        private readonly ToolStrip _body = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, AutoSize = false, ImageScalingSize = new Size(32, 32) };
        private RibbonPage _selectedPage;
        private int _initCount;

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Height = 96;
            Controls.Add(_body);
            Controls.Add(_header);
            Pages = new RibbonPageCollection(this);
            QuickToolbarItemLinks.Changed += (s, e) => Rebuild();
            ExpandCollapseItem.Visibility = BarItemVisibility.Never;
        }

        public RibbonPageCollection Pages { get; }
        public BarItemCollection Items { get; } = new BarItemCollection();
        public BarItemLinkCollection QuickToolbarItemLinks { get; } = new BarItemLinkCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public BarButtonItem ExpandCollapseItem { get; } = new BarButtonItem();
        public ImageOptions ApplicationButtonImageOptions { get; } = new ImageOptions();
        /// <summary>Shown by the application button: a BackstageViewControl.</summary>
        public object ApplicationButtonDropDownControl { get; set; }
        public string ApplicationButtonText { get; set; }
        public RibbonControlColorScheme ColorScheme { get; set; }
        public RibbonMdiMergeStyle MdiMergeStyle { get; set; }
        public RibbonControlStyle RibbonStyle { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
        public int MaxItemId { get; set; }
        public int PageHeaderMinWidth { get; set; }
        public event EventHandler SelectedPageChanged;

        public RibbonPage SelectedPage
        {
            get => _selectedPage;
            set
            {
                if (_selectedPage == value) return;
                _selectedPage = value;
                Rebuild();
                SelectedPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Lays both strips out again from the pages, groups and links.</summary>
        internal void Rebuild()
        {
            if (_initCount > 0) return;
            var visible = Pages.Where(p => p.Visible).ToList();
            if (_selectedPage == null || !visible.Contains(_selectedPage))
            {
                var first = visible.FirstOrDefault();
                if (first != _selectedPage && first != null) { SelectedPage = first; return; }
            }

            _header.SuspendLayout();
            foreach (var old in _header.Items.Cast<ToolStripItem>().ToList()) old.Dispose();
            if (ApplicationButtonDropDownControl != null)
            {
                var app = new ToolStripButton(ApplicationButtonText ?? "", ApplicationButtonImageOptions.Image) { DisplayStyle = ToolStripItemDisplayStyle.Text, Font = new Font(Font, FontStyle.Bold) };
                app.Click += (s, e) => (ApplicationButtonDropDownControl as BackstageViewControl)?.ShowBackstage();
                _header.Items.Add(app);
                _header.Items.Add(new ToolStripSeparator());
            }
            foreach (var page in visible)
            {
                var tab = new ToolStripButton(page.Text) { Checked = page == _selectedPage, AutoSize = true };
                var target = page;
                tab.Click += (s, e) => SelectedPage = target;
                _header.Items.Add(tab);
            }
            int quickStart = _header.Items.Count;
            QuickToolbarItemLinks.Fill(_header.Items, BarItemHost.Bar, null);
            foreach (var quick in _header.Items.Cast<ToolStripItem>().Skip(quickStart)) quick.Alignment = ToolStripItemAlignment.Right;
            _header.ResumeLayout();

            _body.SuspendLayout();
            foreach (var old in _body.Items.Cast<ToolStripItem>().ToList()) old.Dispose();
            if (_selectedPage != null)
            {
                foreach (var group in _selectedPage.Groups.Where(g => g.Visible))
                {
                    if (_body.Items.Count > 0) _body.Items.Add(new ToolStripSeparator());
                    group.ItemLinks.Fill(_body.Items, BarItemHost.Bar, null);
                }
            }
            _body.ResumeLayout();
        }

        public void BeginInit() => _initCount++;

        public void EndInit()
        {
            if (_initCount > 0) _initCount--;
            Rebuild();
        }
    }

    public class RibbonPageCollection : Collection<RibbonPage>
    {
        private readonly RibbonControl _ribbon;
        internal RibbonPageCollection(RibbonControl ribbon) { _ribbon = ribbon; }

        public void AddRange(RibbonPage[] pages) { foreach (var p in pages) Add(p); }

        protected override void InsertItem(int index, RibbonPage page)
        {
            base.InsertItem(index, page);
            if (_ribbon == null) return;
            page.Ribbon = _ribbon;
            _ribbon.Rebuild();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _ribbon?.Rebuild();
        }
    }

    public class RibbonPage : Component
    {
        private bool _visible = true;
        private string _text = "";

        public RibbonPage()
        {
            Groups = new RibbonPageGroupCollection(this);
        }

        internal RibbonControl Ribbon { get; set; }
        public string Name { get; set; }
        public RibbonPageGroupCollection Groups { get; }
        public string Text { get => _text; set { _text = value; Ribbon?.Rebuild(); } }
        public bool Visible { get => _visible; set { _visible = value; Ribbon?.Rebuild(); } }
    }

    public class RibbonPageGroupCollection : Collection<RibbonPageGroup>
    {
        private readonly RibbonPage _page;
        internal RibbonPageGroupCollection(RibbonPage page) { _page = page; }

        public void AddRange(RibbonPageGroup[] groups) { foreach (var g in groups) Add(g); }

        protected override void InsertItem(int index, RibbonPageGroup group)
        {
            base.InsertItem(index, group);
            group.Page = _page;
            _page.Ribbon?.Rebuild();
        }
    }

    public class RibbonPageGroup : Component
    {
        private bool _visible = true;

        public RibbonPageGroup()
        {
            ItemLinks.Changed += (s, e) => Page?.Ribbon?.Rebuild();
        }

        internal RibbonPage Page { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public bool ShowCaptionButton { get; set; } = true;
        public bool AllowTextClipping { get; set; } = true;
        public RibbonPageGroupItemsLayout ItemsLayout { get; set; }
        public bool Visible { get => _visible; set { _visible = value; Page?.Ribbon?.Rebuild(); } }
    }

    public class RibbonPageCategory : Component
    {
        public RibbonPageCollection Pages { get; } = new RibbonPageCollection(null);
    }

    /// <summary>The status bar: a StatusStrip showing ItemLinks.</summary>
    public class RibbonStatusBar : StatusStrip
    {
        public RibbonStatusBar()
        {
            ItemLinks.Changed += (s, e) =>
            {
                foreach (var old in Items.Cast<ToolStripItem>().ToList()) old.Dispose();
                ItemLinks.Fill(Items, BarItemHost.Bar, null);
            };
        }

        public BarItemLinkCollection ItemLinks { get; }  = new BarItemLinkCollection();
        public RibbonControl Ribbon { get; set; }
    }

    /// <summary>
    /// A full-window page opened by the ribbon's application button: a column of tab buttons (and a
    /// back button) beside the selected tab's content control.
    /// </summary>
    public class BackstageViewControl : Control, ISupportInitialize
    {
        private readonly FlowLayoutPanel _menu = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 150, FlowDirection = FlowDirection.TopDown, WrapContents = false, BackColor = SystemColors.ControlDark };
        private BackstageViewTabItem _selectedTab;

        public BackstageViewControl()
        {
            Visible = false;
            Controls.Add(_menu);
            Items = new BackstageViewItemCollection(this);
        }

        public BackstageViewItemCollection Items { get; }
        public object OwnerControl { get; set; }

        public BackstageViewTabItem SelectedTab
        {
            get => _selectedTab;
            set { _selectedTab = value; ShowSelected(); }
        }

        public int SelectedTabIndex
        {
            get => Items.IndexOf(_selectedTab);
            set => SelectedTab = value >= 0 && value < Items.Count ? Items[value] : null;
        }

        internal void ShowBackstage()
        {
            Dock = DockStyle.Fill;
            Visible = true;
            BringToFront();
            Focus();
        }

        internal void BuildMenu()
        {
            _menu.Controls.Clear();
            var back = new Button { Text = "\u2190", Width = 140, Height = 30, FlatStyle = FlatStyle.Flat };
            back.Click += (s, e) => Visible = false;
            _menu.Controls.Add(back);
            foreach (var tab in Items)
            {
                var target = tab;
                var button = new Button { Text = tab.Caption, Width = 140, Height = 30, FlatStyle = FlatStyle.Flat };
                button.Click += (s, e) => SelectedTab = target;
                _menu.Controls.Add(button);
            }
            ShowSelected();
        }

        private void ShowSelected()
        {
            foreach (var tab in Items)
            {
                if (tab.ContentControl == null) continue;
                tab.ContentControl.Visible = tab == _selectedTab;
                if (tab != _selectedTab) continue;
                tab.ContentControl.Dock = DockStyle.Fill;
                tab.ContentControl.BringToFront();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape) Visible = false;
        }

        public void BeginInit() { }
        public void EndInit() => BuildMenu();
    }

    public class BackstageViewItemCollection : Collection<BackstageViewTabItem>
    {
        private readonly BackstageViewControl _owner;
        internal BackstageViewItemCollection(BackstageViewControl owner) { _owner = owner; }

        protected override void InsertItem(int index, BackstageViewTabItem item)
        {
            base.InsertItem(index, item);
            item.Owner = _owner;
            _owner.BuildMenu();
        }
    }

    public class BackstageViewClientControl : Panel
    {
    }

    public class BackstageViewTabItem : Component
    {
        private string _caption;
        internal BackstageViewControl Owner { get; set; }
        public string Name { get; set; }
        public Control ContentControl { get; set; }
        public string Caption { get => _caption; set { _caption = value; Owner?.BuildMenu(); } }

        public bool Selected
        {
            get => Owner?.SelectedTab == this;
            set { if (value && Owner != null) Owner.SelectedTab = this; }
        }
    }
}
