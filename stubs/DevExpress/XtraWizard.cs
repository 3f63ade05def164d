// Stands in for the commercial DevExpress WinForms library: the wizard, its pages with Back, Next,
// Finish and Cancel buttons, and the view info that lays out those buttons.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraWizard
{
    public enum Direction { Forward, Backward }
    public enum WizardStyle { Wizard97, WizardAero }

    public class WizardPageChangingEventArgs : EventArgs
    {
        public WizardPageChangingEventArgs(BaseWizardPage prevPage, BaseWizardPage page, Direction direction)
        {
            PrevPage = prevPage;
            Page = page;
            Direction = direction;
        }
        public BaseWizardPage PrevPage { get; }
        /// <summary>The page to show; a handler may put another one here.</summary>
        public BaseWizardPage Page { get; set; }
        public Direction Direction { get; }
        public bool Cancel { get; set; }
    }

    public delegate void WizardPageChangingEventHandler(object sender, WizardPageChangingEventArgs e);

    /// <summary>What a page change did (read by the installer's helpers).</summary>
    public class WizardPageChangedEventArgs : EventArgs
    {
        internal WizardPageChangedEventArgs(BaseWizardPage prevPage, Direction direction)
        {
            PrevPage = prevPage;
            Direction = direction;
        }
        public BaseWizardPage PrevPage { get; }
        public Direction Direction { get; }
    }

    /// <summary>
    /// Shows one page at a time under a header with the page's title (and welcome text), above Back,
    /// Next (Finish on the last page) and Cancel. Next and Back go to the next or previous page
    /// whose Visible is set; SelectedPageChanging may redirect or cancel the move.
    /// </summary>
    public class WizardControl : Control, ISupportInitialize
    {
        private const int HeaderHeight = 58;
        private readonly Button _prev = new Button { Text = "< Back" };
        private readonly Button _next = new Button { Text = "Next >" };
        private readonly Button _cancel = new Button { Text = "Cancel" };
        private BaseWizardPage _selectedPage;
        private WizardViewInfo _viewInfo;
        private string _nextText = "Next >", _finishText = "Finish";

        public WizardControl()
        {
            Pages = new WizardPageCollection(this);
            foreach (var b in new[] { _prev, _next, _cancel })
            {
                b.Size = new Size(80, 24);
                Controls.Add(b);
            }
            _prev.Click += (s, e) => SelectPrevPage();
            _next.Click += (s, e) => { if (IsLastPage) Finish(); else SelectNextPage(); };
            _cancel.Click += (s, e) => CloseIfNotCancelled(CancelClick);
        }

        public WizardPageCollection Pages { get; }
        public WizardStyle WizardStyle { get; set; }
        public int AnimationInterval { get; set; }
        public string PreviousText { get => _prev.Text; set => _prev.Text = value; }
        public string CancelText { get => _cancel.Text; set => _cancel.Text = value; }
        public string NextText { get => _nextText; set { _nextText = value; UpdateButtons(); } }
        public string FinishText { get => _finishText; set { _finishText = value; UpdateButtons(); } }

        public event WizardPageChangingEventHandler SelectedPageChanging;
        public event CancelEventHandler FinishClick;
        public event CancelEventHandler CancelClick;

        public BaseWizardPage SelectedPage
        {
            get => _selectedPage;
            set => ChangePage(value, Pages.IndexOf(value) < Pages.IndexOf(_selectedPage) ? Direction.Backward : Direction.Forward);
        }

        public int SelectedPageIndex
        {
            get => Pages.IndexOf(_selectedPage);
            set { if (value >= 0 && value < Pages.Count) SelectedPage = Pages[value]; }
        }

        private bool IsLastPage => _selectedPage is CompletionWizardPage || NextVisible(1) == null;

        private BaseWizardPage NextVisible(int step)
        {
            for (int i = Pages.IndexOf(_selectedPage) + step; i >= 0 && i < Pages.Count; i += step)
                if (Pages[i].Visible) return Pages[i];
            return null;
        }

        public void SelectNextPage()
        {
            var page = NextVisible(1);
            if (page != null) ChangePage(page, Direction.Forward);
        }

        internal void SelectPrevPage()
        {
            var page = NextVisible(-1);
            if (page != null) ChangePage(page, Direction.Backward);
        }

        private void ChangePage(BaseWizardPage page, Direction direction)
        {
            if (page == _selectedPage) return;
            var prev = _selectedPage;
            if (prev != null)
            {
                var changing = new WizardPageChangingEventArgs(prev, page, direction);
                SelectedPageChanging?.Invoke(this, changing);
                if (changing.Cancel || changing.Page == null || changing.Page == prev) return;
                page = changing.Page;
            }
            _selectedPage = page;
            ShowSelected();
        }

        private void Finish() => CloseIfNotCancelled(FinishClick);

        /// <summary>Raises a Finish or Cancel click; unless a handler cancels it, the form closes.</summary>
        private void CloseIfNotCancelled(CancelEventHandler handler)
        {
            var e = new CancelEventArgs();
            handler?.Invoke(this, e);
            var form = FindForm();
            if (!e.Cancel && form != null && !form.IsDisposed && form.Visible) form.Close();
        }

        private void ShowSelected()
        {
            foreach (var p in Pages) ((Control)p).Visible = p == _selectedPage;
            UpdateButtons();
            PerformLayout();
            Invalidate();
        }

        internal void UpdateButtons()
        {
            var page = _selectedPage;
            _prev.Enabled = page != null && page.AllowBack && NextVisible(-1) != null;
            _next.Enabled = page != null && page.AllowNext;
            _cancel.Enabled = page == null || page.AllowCancel;
            _next.Text = page != null && IsLastPage ? _finishText : _nextText;
        }

        protected virtual WizardViewInfo CreateViewInfo() => new WizardViewInfo(this);

        internal WizardViewInfo ViewInfo => _viewInfo ?? (_viewInfo = CreateViewInfo());

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            var info = ViewInfo;
            info.Calc();
            _prev.Bounds = info.PrevButtonBounds;
            _next.Bounds = info.NextButtonBounds;
            _cancel.Bounds = info.CancelButtonBounds;
            _prev.Visible = !info.PrevButtonBounds.IsEmpty;
            var client = info.GetClientRect();
            var pageBounds = Rectangle.FromLTRB(client.Left, client.Top + HeaderHeight, client.Right, _next.Top - 8);
            foreach (var p in Pages) ((Control)p).Bounds = pageBounds;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var page = _selectedPage;
            if (page == null) return;
            using (var bold = new Font(Font.FontFamily, Font.Size + 3, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, page.Text, bold, new Rectangle(12, 6, Width - 24, 24), ForeColor, TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                TextRenderer.DrawText(e.Graphics, page.HeaderText, Font, new Rectangle(20, 30, Width - 32, HeaderHeight - 30), ForeColor, TextFormatFlags.Left | TextFormatFlags.WordBreak);
            }
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, HeaderHeight - 1, Width, HeaderHeight - 1);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is BaseWizardPage page) { page.Owner = this; ((Control)page).Visible = page == _selectedPage; }
        }

        public void BeginInit() { }

        public void EndInit()
        {
            if (_selectedPage == null) SelectedPage = Pages.FirstOrDefault(p => p.Visible);
            UpdateButtons();
        }
    }

    public class WizardPageCollection : Collection<BaseWizardPage>
    {
        private readonly WizardControl _owner;
        internal WizardPageCollection(WizardControl owner) { _owner = owner; }

        public void AddRange(BaseWizardPage[] pages) { foreach (var p in pages) Add(p); }

        protected override void InsertItem(int index, BaseWizardPage page)
        {
            base.InsertItem(index, page);
            page.Owner = _owner;
            if (page.Parent != _owner) _owner.Controls.Add(page);
        }
    }

    /// <summary>A page; Visible here says whether Next and Back stop at it.</summary>
    public class BaseWizardPage : Panel
    {
        private bool _allowBack = true, _allowNext = true, _allowCancel = true;
        internal WizardControl Owner { get; set; }

        public new bool Visible { get; set; } = true;
        public bool AllowBack { get => _allowBack; set { _allowBack = value; Owner?.UpdateButtons(); } }
        public bool AllowNext { get => _allowNext; set { _allowNext = value; Owner?.UpdateButtons(); } }
        public bool AllowCancel { get => _allowCancel; set { _allowCancel = value; Owner?.UpdateButtons(); } }

        internal virtual string HeaderText => "";

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Owner?.Invalidate();
        }
    }

    public class WizardPage : BaseWizardPage
    {
    }

    public class WelcomeWizardPage : BaseWizardPage
    {
        public string IntroductionText { get; set; } = "";
        internal override string HeaderText => IntroductionText;
    }

    public class CompletionWizardPage : BaseWizardPage
    {
    }

    public class ButtonInfo
    {
        public Point Location { get; set; }
        public Size Size { get; set; } = new Size(80, 24);
        internal Rectangle Bounds => Size.IsEmpty ? Rectangle.Empty : new Rectangle(Location, Size);
    }

    /// <summary>Where the wizard's buttons go; its model (chosen by the wizard style) places them.</summary>
    public class WizardViewInfo
    {
        private readonly WizardControl _control;
        private WizardModelBase _model;
        private WizardStyle _modelStyle;
        private ButtonInfo prevButtonInfo = new ButtonInfo();
        private ButtonInfo nextButtonInfo = new ButtonInfo();
        private ButtonInfo cancelButtonInfo = new ButtonInfo();

        public WizardViewInfo(WizardControl control) { _control = control; }

        public Rectangle GetClientRect() => _control.ClientRectangle;

        internal Rectangle PrevButtonBounds => prevButtonInfo.Bounds;
        internal Rectangle NextButtonBounds => nextButtonInfo.Bounds;
        internal Rectangle CancelButtonBounds => cancelButtonInfo.Bounds;

        protected virtual WizardModelBase CreateWizardModelCore(WizardStyle style) =>
            style == WizardStyle.WizardAero ? new WizardAeroModel(this) : (WizardModelBase)new Wizard97Model(this);

        internal void Calc()
        {
            if (_model == null || _modelStyle != _control.WizardStyle)
            {
                _modelStyle = _control.WizardStyle;
                _model = CreateWizardModelCore(_modelStyle);
            }
            prevButtonInfo.Size = nextButtonInfo.Size = cancelButtonInfo.Size = new Size(80, 24);
            _model.UpdateButtonsLocation();
        }

        /// <summary>Back, Next, a gap and Cancel along the bottom right.</summary>
        internal class Wizard97Model : WizardModelBase
        {
            public Wizard97Model(WizardViewInfo viewInfo) : base(viewInfo) { }

            public override void UpdateButtonsLocation()
            {
                var v = ViewInfo;
                var client = v.GetClientRect();
                int top = client.Bottom - 10 - v.nextButtonInfo.Size.Height;
                v.cancelButtonInfo.Location = new Point(client.Right - 10 - v.cancelButtonInfo.Size.Width, top);
                v.nextButtonInfo.Location = new Point(v.cancelButtonInfo.Location.X - 12 - v.nextButtonInfo.Size.Width, top);
                v.prevButtonInfo.Location = new Point(v.nextButtonInfo.Location.X - v.prevButtonInfo.Size.Width, top);
            }
        }

        /// <summary>Next and Cancel at the bottom right; Back at the top right of the header.</summary>
        public class WizardAeroModel : WizardModelBase
        {
            public WizardAeroModel(WizardViewInfo viewInfo) : base(viewInfo) { }

            public virtual Rectangle GetBackButtonBounds() => new Rectangle(ViewInfo.GetClientRect().Right - 90, 6, 80, 24);

            public override void UpdateButtonsLocation()
            {
                var v = ViewInfo;
                var client = v.GetClientRect();
                int top = client.Bottom - 10 - v.nextButtonInfo.Size.Height;
                v.cancelButtonInfo.Location = new Point(client.Right - 10 - v.cancelButtonInfo.Size.Width, top);
                v.nextButtonInfo.Location = new Point(v.cancelButtonInfo.Location.X - 8 - v.nextButtonInfo.Size.Width, top);
                // With no header button the Back button keeps its size for a derived model to place.
                var back = GetBackButtonBounds();
                if (back.IsEmpty) return;
                v.prevButtonInfo.Location = back.Location;
                v.prevButtonInfo.Size = back.Size;
            }
        }
    }

    public abstract class WizardModelBase
    {
        protected WizardModelBase(WizardViewInfo viewInfo) { ViewInfo = viewInfo; }
        public WizardViewInfo ViewInfo { get; }
        public abstract void UpdateButtonsLocation();
    }
}
