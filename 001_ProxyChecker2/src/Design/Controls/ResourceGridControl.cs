/*
 * Lists proxy sources (the Resource objects in GlobalManager.RQManager.Resources) in a DevExpress
 * grid grouped by label, and lets the user enable, disable, delete, blacklist, edit, relabel, load
 * and check them. Manager progress events are not applied directly. Their handlers queue a
 * delegate on ResourceGridControlEventQueue, and a 100 ms timer drains that queue through
 * InvokeSelf to drive two animated progress panels. Most actions start from GetSelectedResources,
 * which turns selected group rows into every resource carrying that label, and then call
 * NewDataManager, PCManager or RQManager. Manual load and check set
 * IsManualLoading/IsManualChecking before they start and clear them on the finish event; these
 * flags recolor rows and keep busy resources out of other actions.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CommonTypes;
using DevExpress.Data;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Global.ZenvalorExtensions;
using global::ProxyChecker2.Design.Dialogs;
using global::ProxyChecker2.Events;
using global::ProxyChecker2.Managers;
using global::ProxyChecker2.ProxyResources;
using global::ProxyChecker2.Properties;
using global::ProxyChecker2.Queues;
using NLog;

#endregion

namespace ProxyChecker2.Design.Controls
{
    public class ResourceGridControl : XtraUserControl
    {
        #region Static Fields

        private static readonly Logger _log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Fields

        /// <summary>
        /// Path of the XML file that Dispose writes the grid view layout to. The constructor builds
        /// it from SettingsPathPC.GetLocation() plus a fixed file name.
        /// </summary>
        private readonly string _gridLayoutXmlPath;

        /// <summary>
        /// Held by EventTimerTick for a whole drain of the shared event queue.
        /// </summary>
        private readonly object _eventTimerSync = new object();

        /// <summary>
        /// Set by GridView1MouseUp when the mouse is released over a column header, so
        /// GridView1EndSorting moves focus to the first row only after a sort the user started. It
        /// is reset once used.
        /// </summary>
        private bool _isColumnClicked;

        /// <summary>
        /// Point of the last mouse press in the grid. GridView1DoubleClick hit-tests this point
        /// because the DoubleClick event carries no coordinates.
        /// </summary>
        private Point _lastMousePosition;

        /// <summary>
        /// Resource count seen by the previous RefreshData call. A change from zero to non-zero
        /// expands all label groups.
        /// </summary>
        private int _prevResourcesCount;

        /// <summary>
        /// The cell font of the alive-count column with underline or bold added. Both are built
        /// once in the constructor and reused by GridView1_CustomDrawCell on every paint.
        /// </summary>
        private Font _underlineFont;
        private Font _boldFont;

        /// <summary>
        /// Animation state for the manual-check bar. TimerProgress_Tick moves Position from
        /// _startCheckPos to _endCheckPos in _maxCheckIndex steps, and _currCheckIndex counts the
        /// steps taken.
        /// </summary>
        private int _startCheckPos;
        private int _endCheckPos;
        private int _currCheckIndex;
        private int _maxCheckIndex;

        /// <summary>
        /// Same animation state for the manual-load bar, driven by TimerLoadProgress_Tick.
        /// </summary>
        private int _startLoadPos;
        private int _endLoadPos;
        private int _currLoadIndex;
        private int _maxLoadIndex;

        /// <summary>
        /// Hit info of a single left click outside the empty area. It is kept until the pointer
        /// moves far enough to start a drag, or until the next press clears it.
        /// </summary>
        private GridHitInfo _downHitInfo;

        /// <summary>
        /// Polls ResourceGridControlEventQueue; created and started in InitTimers.
        /// </summary>
        private Timer _eventTimer;

        /// <summary>
        /// Re-entrancy guard for GridView1_SelectionChanged, whose own UnselectRow calls raise
        /// SelectionChanged again.
        /// </summary>
        private volatile bool _useSelectionChanged;

        private IContainer components;
        private GridControl gridControl1;
        private GridView gridView1;

        private ImageCollection headerImgs;
        private RepositoryItemImageComboBox IsFileICB;
        private GridColumn colsURI;
        private GridColumn colsIsFile;
        private GridColumn colsDownloadTimeout;
        private GridColumn cIsDownloading;
        private GridColumn colsNextDownloadTime;
        private GridColumn colsIsJSTested;
        private GridColumn colsUseJS;
        private RepositoryItemImageComboBox stateICB;
        private ImageCollection testImgs;
        private ImageCollection lastStateImgs;
        private RepositoryItemImageComboBox testICB;
        private RepositoryItemImageComboBox lastStateICB;
        private RepositoryItemImageComboBox ratingICB;
        private PopupMenu popupMenuGrid;
        private BarButtonItem iEditResource;
        private BarButtonItem iDeleteResource;
        private BarManager barManager;
        private BarAndDockingController barAndDockingController;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem popupItemForceDownload;
        private BarLargeButtonItem barLargeButtonItem1;
        private GridColumn colsRating;
        private RepositoryItemCheckEdit checkEditUseRes;
        private GridColumn colsUseRes;
        private GridColumn colsProxiesCount;
        private GridColumn colsAliveProxiesCount;
        private GridColumn colsLabels;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tStatusBar;
        private LabelControl labelControl5;
        private LabelControl lResourcesCount;
        private ImageCollection icMenu;
        private BarButtonItem iShowResource;
        private RepositoryItemPictureEdit repositoryItemPictureEdit1;
        private RepositoryItemTextEdit repositoryItemTextEdit1;
        private ImageCollection icRating;
        private ImageCollection imageCollection2;
        private BarButtonItem iCheckNow;
        private LabelControl labelControl1;
        public CheckButton cbLoad;
        public CheckButton cbAutosearch;
        private BarStaticItem barStaticItem1;
        private BarStaticItem barStaticItem2;
        private BarButtonItem iLoadProxies;
        private BarButtonItem iEnableResource;
        private BarButtonItem iDisableResource;
        public CheckButton cbCheck;
        private BarStaticItem barStaticItem3;
        private BarButtonItem barButtonItem3;
        private RepositoryItemHyperLinkEdit repositoryItemHyperLinkEdit1;
        private TableLayoutPanel tManualCheck;
        private LabelControl lResourceRuleTitle;
        private LabelControl lWaitingCheckNote;
        private SimpleButton bAbortManualCheck;
        private ProgressBarControl pbCheckProgress;
        private Timer timerCheckProgress;
        private TableLayoutPanel tManualLoad;
        private LabelControl lWaitingLoadNote;
        private LabelControl labelControl3;
        private SimpleButton bAbortManualLoad;
        private ProgressBarControl pbLoadProgress;
        private Timer timerLoadProgress;
        private BarButtonItem iCheckNowAlive;
        private BarButtonItem barButtonItem1;
        private BarButtonItem iToBlackList;
        private SvgImageCollection icStatusSVG;
        private SvgImageCollection icResTypeSVG;

        /// <summary>
        /// Color defaults. SetColors runs in the constructor and replaces them from the skin
        /// palette and the dark-mode flag.
        /// </summary>
        private Color _groupColor = Color.Blue;
        private Color _foreColor = Color.FromArgb(30, 30, 30);

        private Color _manualCheckingForeColor =
            Color.FromArgb(32, 119, 153);

        private Color _manualLoadingForeColor =
            Color.FromArgb(38, 122, 38);

        private Color _inactiveForeColor = Color.Gray;

        #endregion

        public ResourceGridControl()
        {
            // Built first, before any other setup. Dispose checks it for null before saving the
            // layout.
            _gridLayoutXmlPath = SettingsPathPC.GetLocation() + @"\ResourceGridLayout.xml";

            InitializeComponent();

            SetColors();

            // In design mode nothing below runs: no event wiring, no data source and no manager
            // subscriptions.
            if (DesignMode)
            {
                return;
            }

            repositoryItemHyperLinkEdit1.StartLinkOnClickingEmptySpace = false;

            // Both fonts derive from the Tahoma 8.25 cell font that InitializeComponent gives
            // colsAliveProxiesCount, so they must be created after that call.
            _underlineFont = new Font(colsAliveProxiesCount.AppearanceCell.Font, FontStyle.Underline);
            _boldFont = new Font(colsAliveProxiesCount.AppearanceCell.Font, FontStyle.Bold);

            // MouseDown gets two handlers. This pair implements row drag-and-drop, and
            // GridView1MouseDown below handles icon clicks and the context menu.
            gridView1.MouseDown += ViewAccounts_MouseDown;
            gridView1.MouseMove += ViewAccounts_MouseMove;
            gridControl1.DragOver += GridAccounts_DragOver;
            gridControl1.DragDrop += GridAccounts_DragDrop;

            // Drops are accepted on the grid itself; GridAccounts_DragDrop relabels the dragged
            // resources.
            gridControl1.AllowDrop = true;

            gridView1.MouseUp += GridView1MouseUp;
            gridView1.EndSorting += GridView1EndSorting;
            gridView1.KeyDown += GridView1KeyDown;
            gridView1.DoubleClick += GridView1DoubleClick;

            gridView1.MouseDown += GridView1MouseDown;

            gridView1.SelectionChanged += GridView1_SelectionChanged;

            gridView1.CustomDrawCell += GridView1_CustomDrawCell;
            gridView1.CustomDrawGroupRow += View_CustomDrawGroupRow;

            gridView1.CustomRowCellEdit += ViewAccounts_CustomRowCellEdit;

            // The enable and disable menu items are wired here; the other menu items are wired in
            // InitializeComponent.
            iEnableResource.ItemClick += IEnableResource_ItemClick;
            iDisableResource.ItemClick += IDisableResource_ItemClick;

            // The grid binds straight to the manager's list. GetSelectedResources,
            // RemoveAllProxies and ApplyBlackListFilter cast DataSource back to List<Resource>, so
            // it must stay that type.
            gridControl1.DataSource = GlobalManager.RQManager.Resources;

            // These handlers only enqueue work. The grid and panels change later, in
            // EventTimerTick.
            GlobalManager.PCManager.ManualCheckingProgressInfo += PCManager_ManualCheckingProgressInfo;
            GlobalManager.RQManager.ManualLoadProgress += RQManager_ManualLoadProgress;

            InitTimers();
        }

        #region Events

        /// <summary>
        /// LabelThreadsClick is raised from LCheckThreads_Click. SelectedChanged reports the row
        /// count left after SelectionChanged pruning. ShowAliveProxies carries the single resource
        /// whose alive-count cell was clicked.
        /// </summary>
        public event EventHandler LabelThreadsClick;
        public event EventHandler<IntEventArgs> SelectedChanged;
        public event EventHandler<ShowAliveProxiesEventArgs> ShowAliveProxies;

        #endregion

        #region Events handling

        private void InitTimers()
        {
            // A queued update waits up to about 100 ms and is then applied in dequeue order.
            _eventTimer = new Timer
            {
                Interval = 100
            };
            _eventTimer.Tick += EventTimerTick;
            _eventTimer.Enabled = true;
        }

        private void EventTimerTick(object sender, EventArgs e)
        {
            lock (_eventTimerSync)
            {
                // Each tick drains the whole queue, and a null from Dequeue ends the loop.
                for (var item = ResourceGridControlEventQueue.Instance.Dequeue(); item != null; item = ResourceGridControlEventQueue.Instance.Dequeue())
                {
                    // A for-loop variable is shared across iterations, so the lambda below
                    // captures this per-iteration copy instead.
                    var itemHolder = item;

                    // A failure in one update is logged at Debug level, and the drain goes on with
                    // the next item.
                    try
                    {
                        if (itemHolder.UpdateByObject != null)
                        {
                            this.InvokeSelf(() => { itemHolder.UpdateByObject.Invoke(itemHolder.Param); });
                        }
                    }
                    catch (Exception exc)
                    {
                        _log.Debug(exc, "Error in ResourceGridControl.EventTimerTick");
                    }
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Reads the active SVG palette of the current skin. The Brush and Brush Light entries each
        /// replace their color only when present, so a skin without them keeps the field defaults.
        /// The manual-check, manual-load and group colors come from fixed pairs chosen by
        /// ThemeManager's dark-mode flag.
        /// </summary>
        private void SetColors()
        {
            var skin = CommonSkins.GetSkin(LookAndFeel);
            var palette = skin?.CustomSvgPalettes[LookAndFeel.ActiveSvgPaletteName];

            if (palette?["Brush"] != null)
            {
                _foreColor = palette["Brush"].Value;
            }

            if (palette?["Brush Light"] != null)
            {
                _inactiveForeColor = palette["Brush Light"].Value;
            }

            _manualCheckingForeColor = ThemeManager.ThemeVariables.IsDarkMode ? 
                Color.FromArgb(10, 220, 160) : 
                Color.FromArgb(38, 122, 38);

            _manualLoadingForeColor = ThemeManager.ThemeVariables.IsDarkMode ?
                Color.FromArgb(90, 220, 255) : 
                Color.FromArgb(32, 119, 153);

            _groupColor = ThemeManager.ThemeVariables.IsDarkMode
                ? Color.FromArgb(90, 220, 255)
                : Color.SteelBlue;
        }

        /// <summary>
        /// Runs during the event-timer drain with the args queued by
        /// PCManager_ManualCheckingProgressInfo. Progress is compared with, and animated toward,
        /// the bar Position, whose Maximum is 1000.
        /// </summary>
        private void ManualCheckingProgressInfo(object param)
        {
            var pi = (ProxyCheckingManager.ManualCheckingProgressInfoEventArgs)param;

            // Start: show the panel with the waiting note and a hidden, zeroed bar.
            if (pi.IsStarting)
            {
                lWaitingCheckNote.Visible = true;
                pbCheckProgress.Position = 0;
                pbCheckProgress.Visible = false;
                tManualCheck.Visible = true;
            }
            else
            {
                // While Progress is 0 the waiting note stands in for the bar; any positive value
                // swaps them.
                lWaitingCheckNote.Visible = pi.Progress == 0;
                pbCheckProgress.Visible = pi.Progress > 0;

                // A new target restarts the animation from the bar's current position. For
                // example, Position 300 and Progress 500 give a 100-step glide from 300 to 500.
                if (pi.Progress != pbCheckProgress.Position)
                {
                    _startCheckPos = pbCheckProgress.Position;
                    _endCheckPos = pi.Progress;
                    _currCheckIndex = 0;
                    _maxCheckIndex = 100;

                    timerCheckProgress.Start();
                }
            }

            // Checked apart from IsStarting. Finishing hides the panel, stops the animation and
            // clears IsManualChecking on every resource, which returns URI cells to their normal
            // color.
            if (pi.IsFinish)
            {
                tManualCheck.Visible = false;
                timerCheckProgress.Stop();
                ClearManualCheckingStatus();
            }
        }

        /// <summary>
        /// Only wraps the args and ManualCheckingProgressInfo into a queue item, so the UI work
        /// happens in EventTimerTick.
        /// </summary>
        private void PCManager_ManualCheckingProgressInfo(object sender, ProxyCheckingManager.ManualCheckingProgressInfoEventArgs e)
        {
            try
            {
                ResourceGridControlEventQueue.Instance.Enqueue(
                    new ResourceGridControlEventArgs
                    {
                        Owner = Name,
                        UpdateByObject = ManualCheckingProgressInfo,
                        Param = e
                    }
                );
            }
            catch (Exception exc)
            {
                _log.Debug(exc, "Error in ResourceGridControl.PCManager_ManualCheckingProgressInfo");
            }
        }

        /// <summary>
        /// Load counterpart of ManualCheckingProgressInfo, driving the tManualLoad panel,
        /// pbLoadProgress and the IsManualLoading flags.
        /// </summary>
        private void ManualLoadProgress(object param)
        {
            var pi = (ResourceQueueManager.ManualLoadProgressInfoEventArgs)param;

            if (pi.IsStarting)
            {
                lWaitingLoadNote.Visible = true;
                pbLoadProgress.Position = 0;
                pbLoadProgress.Visible = false;
                tManualLoad.Visible = true;
            }
            else
            {
                lWaitingLoadNote.Visible = pi.Progress == 0;
                pbLoadProgress.Visible = pi.Progress > 0;

                if (pi.Progress != pbLoadProgress.Position)
                {
                    _startLoadPos = pbLoadProgress.Position;
                    _endLoadPos = pi.Progress;
                    _currLoadIndex = 0;
                    _maxLoadIndex = 100;

                    timerLoadProgress.Start();
                }
            }

            // On finish the load panel hides and IsManualLoading is cleared on every resource
            // through ClearManualLoadingStatus.
            if (pi.IsFinish)
            {
                tManualLoad.Visible = false;
                timerLoadProgress.Stop();
                ClearManualLoadingStatus();
            }
        }

        /// <summary>
        /// Queues ManualLoadProgress with the args for EventTimerTick instead of touching the panel
        /// here.
        /// </summary>
        private void RQManager_ManualLoadProgress(object sender, ResourceQueueManager.ManualLoadProgressInfoEventArgs e)
        {
            try
            {
                ResourceGridControlEventQueue.Instance.Enqueue(
                    new ResourceGridControlEventArgs
                    {
                        Owner = Name,
                        UpdateByObject = ManualLoadProgress,
                        Param = e
                    }
                );
            }
            catch (Exception exc)
            {
                _log.Debug(exc, "Error in ResourceGridControl.RQManager_ManualLoadProgress");
            }
        }

        /// <summary>
        /// The timer interval is 20 ms, so a full 100-step glide takes about 2 seconds. The math is
        /// integer, with multiplication first. Start 200 and end 700 give 205 at step 1, 450 at
        /// step 50 and 700 at step 100. Start 0 and end 50 give 0 at step 1 and 1 at step 2.
        /// </summary>
        private void TimerProgress_Tick(object sender, EventArgs e)
        {
            this.InvokeSelf(() =>
            {
                if (_currCheckIndex < _maxCheckIndex)
                {
                    _currCheckIndex++;
                    var nextPos = _startCheckPos + _currCheckIndex * (_endCheckPos - _startCheckPos) / _maxCheckIndex;
                    // Positions outside 0 to 1000 are skipped, not clamped. Positions above 990
                    // are held at 990, so the animation itself never fills the bar completely.
                    if (nextPos >= 0 && nextPos <= 1000)
                    {
                        if (nextPos > 990)
                        {
                            nextPos = 990;
                        }

                        pbCheckProgress.Position = nextPos;
                    }
                }
                else
                {
                    // After the last step the timer stops itself until ManualCheckingProgressInfo
                    // starts it again.
                    timerCheckProgress.Stop();
                }
            });
        }

        /// <summary>
        /// Same interpolation, range check and 990 cap, applied to pbLoadProgress with the load
        /// fields.
        /// </summary>
        private void TimerLoadProgress_Tick(object sender, EventArgs e)
        {
            this.InvokeSelf(() =>
            {
                if (_currLoadIndex < _maxLoadIndex)
                {
                    _currLoadIndex++;
                    var nextPos = _startLoadPos + _currLoadIndex * (_endLoadPos - _startLoadPos) / _maxLoadIndex;
                    if (nextPos >= 0 && nextPos <= 1000)
                    {
                        if (nextPos > 990)
                        {
                            nextPos = 990;
                        }
                        pbLoadProgress.Position = nextPos;
                    }
                }
                else
                {
                    timerLoadProgress.Stop();
                }
            });
        }

        #endregion

        #region Grid

        /// <summary>
        /// First half of drag start. A single left click outside the empty area below the rows
        /// records the hit; any other press clears it.
        /// </summary>
        private void ViewAccounts_MouseDown(object sender, MouseEventArgs e)
        {
            _downHitInfo = null;

            var hitInfo = gridView1.CalcHitInfo(e.Location);

            if (e.Button == MouseButtons.Left && e.Clicks == 1 &&
                hitInfo.HitTest != GridHitTest.EmptyRow)
            {
                _downHitInfo = hitInfo;
            }
        }

        private void ViewAccounts_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && _downHitInfo != null)
            {
                var dragSize = SystemInformation.DragSize;
                // A rectangle of the system drag size centered on the press point. A 4x4 drag size
                // around (100, 50) covers x 98 to 101 and y 48 to 51, and leaving it starts the
                // drag.
                var r = new Rectangle(new Point(_downHitInfo.HitPoint.X - dragSize.Width / 2, _downHitInfo.HitPoint.Y - dragSize.Height / 2), dragSize);
                if (!r.Contains(new Point(e.X, e.Y)))
                {
                    // The payload is the List<Resource> from GetSelectedResources, the same type
                    // GridAccounts_DragDrop reads back.
                    gridView1.GridControl.DoDragDrop(GetSelectedResources(), DragDropEffects.All);
                    _downHitInfo = null;
                }
            }
        }

        private void GridAccounts_DragOver(object sender, DragEventArgs e)
        {
            // Every drag over the grid is offered as a move; the drop handler decides what
            // happens.
            e.Effect = DragDropEffects.Move;
        }

        private void GridAccounts_DragDrop(object sender, DragEventArgs e)
        {
            // The screen drop point is converted to grid coordinates. Drops on the empty area or a
            // column header only refresh.
            var hi = gridView1.CalcHitInfo(gridControl1.PointToClient(new Point(e.X, e.Y)));
            if (hi.HitTest != GridHitTest.EmptyRow &&
                hi.HitTest != GridHitTest.Column)
            {
                var accounts = e.Data.GetData(typeof(List<Resource>)) as List<Resource>;
                // Only a drop onto a row holding a Resource relabels. If the target row is not a
                // Resource, the method returns without refreshing.
                if (accounts == null || !(gridView1.GetRow(hi.RowHandle) is Resource group)) return;
                // Each dragged resource gets its own copy of the target's label list. Since the
                // view groups by labels, the dragged rows join the target's group after the
                // refresh.
                accounts.ForEach(r => r.Labels = new List<string>(group.Labels));
            }

            RefreshData();
        }

        private void IEnableResource_ItemClick(object sender, ItemClickEventArgs e)
        {
            SelectSelected();
        }

        private void IDisableResource_ItemClick(object sender, ItemClickEventArgs e)
        {
            UnselectSelected();
        }

        private void IToBlackList_ItemClick(object sender, ItemClickEventArgs e)
        {
            AddToBlackListSelected();
        }

        //Для раскраски ячеек
        private void GridView1_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // URI cells. Enabled resources use the theme color, replaced by the loading color and
            // then by the checking color, so checking wins when both flags are set. CheckLive adds
            // bold. Disabled resources always use the inactive color, whatever their flags.
            if (e.Column == colsURI)
            {
                if (!(gridView1.GetRow(e.RowHandle) is Resource resource)) return;

                if (resource.UseRes)
                {
                    e.Appearance.ForeColor = _foreColor;

                    if (resource.IsManualLoading)
                    {
                        e.Appearance.ForeColor = _manualLoadingForeColor;
                    }

                    if (resource.IsManualChecking)
                    {
                        e.Appearance.ForeColor = _manualCheckingForeColor;
                    }

                    if (resource.ProxySettings.CheckLive ==
                        CheckState.Checked)
                    {
                        e.Appearance.Font = _boldFont;
                    }
                }
                else
                {
                    e.Appearance.ForeColor = _inactiveForeColor;
                }
            }

            // Alive-count cells look like links only when the count is positive. For 0, Handled =
            // true skips default painting, so the cell stays blank.
            if (e.Column == colsAliveProxiesCount)
            {
                if (!(gridView1.GetRow(e.RowHandle) is Resource resource)) return;

                if (resource.sCountOfAliveProxies > 0)
                {
                    e.Appearance.ForeColor = repositoryItemHyperLinkEdit1.LinkColor;
                    e.Appearance.Font = _underlineFont;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Pairs with the drawing above. Only cells with a positive alive count get the hyperlink
        /// editor; the others keep the column default.
        /// </summary>
        private void ViewAccounts_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if (e.Column == colsAliveProxiesCount)
            {
                if (!(gridView1.GetRow(e.RowHandle) is Resource resource)) return;

                if (resource.sCountOfAliveProxies > 0)
                {
                    e.RepositoryItem = repositoryItemHyperLinkEdit1;
                }
            }
        }

        /// <summary>
        /// Group rows of the labels column read as value plus child row count. A group "free" with
        /// 3 resources shows "free (3)", and a blank value is replaced by the без_метки resource
        /// string. Other group columns keep the default text.
        /// </summary>
        private void View_CustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e)
        {
            if (e.Info is GridGroupRowInfo info &&
                info.Column == colsLabels)
            {
                info.GroupText = string.Format("{0} ({1})",
                    string.IsNullOrWhiteSpace(info.GroupValueText) ? ProxyChecker2StringResources.без_метки : info.GroupValueText,
                    gridView1.GetChildRowCount(e.RowHandle));
                info.Appearance.ForeColor = _groupColor;
            }
        }

        private void LCheckThreads_Click(object sender, EventArgs e)
        {
            OnLabelThreadsClick();
        }

        /// <summary>
        /// Focus jumps to the first row only after a sort that followed a header release. Other
        /// sorts leave focus where it was.
        /// </summary>
        private void GridView1EndSorting(object sender, EventArgs e)
        {
            if (!_isColumnClicked)
            {
                return;
            }

            gridView1.FocusedRowHandle = 0;
            _isColumnClicked = false;
        }

        /// <summary>
        /// A release over a header arms the focus reset above. A left release inside an alive-count
        /// cell raises ShowAliveProxies only when the selection maps to exactly one resource with a
        /// positive count. A selected group row that expands to several resources raises nothing.
        /// </summary>
        private void GridView1MouseUp(object sender, MouseEventArgs e)
        {
            var info = gridView1.CalcHitInfo(e.Location);

            if (info.InColumn)
            {
                _isColumnClicked = true;
            }

            if (e.Button == MouseButtons.Left &&
                !info.InColumn &&
                info.Column == colsAliveProxiesCount)
            {
                var resources = GetSelectedResources();

                if (resources.Count != 1)
                {
                    return;
                }
                
                if (resources[0].sCountOfAliveProxies > 0)
                {
                    ShowAliveProxies?.Invoke(
                        this,
                        new ShowAliveProxiesEventArgs
                        {
                            Resource = resources[0]
                        }
                    );
                }
            }
        }
        
        /// <summary>
        /// The layout is saved while the view still exists, before components are disposed. A save
        /// failure is only logged, and disposal goes on.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (DesignMode)
            {
                return;
            }

            try
            {
                if (_gridLayoutXmlPath != null && gridControl1.MainView != null)
                {
                    gridControl1.MainView.SaveLayoutToXml(_gridLayoutXmlPath);
                }
            }
            catch (Exception exc)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_в_resourcegridcontroldispo, exc.Message, exc.StackTrace);
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Flips UseRes on the focused row instead of reading the editor state. Disabling first
        /// deletes the resource's proxies. Only on success are its alive entries cleared and the
        /// change persisted; otherwise the flag is flipped back. BeginSort/EndSort keep the grid
        /// from re-sorting mid-change, and the warning appears only after the refresh.
        /// </summary>
        private void CheckEditUseResCheckStateChanged(object sender, EventArgs e)
        {
            gridView1.BeginSort();

            var resource = (Resource)gridView1.GetFocusedRow();

            var success = true;

            resource.UseRes = !resource.UseRes;

            if (!resource.UseRes)
            {
                success = GlobalManager.NewDataManager.DeleteProxies(new List<int> {resource.RID}, true);
            }

            if (success)
            {
                if (!resource.UseRes)
                {
                    GlobalManager.PCManager.ClearAliveList(new[] {resource.RID});
                }

                GlobalManager.NewDataManager.UpdateResources(new List<Resource> {resource});
            }
            else
            {
                resource.UseRes = !resource.UseRes;
            }

            gridView1.EndSort();
            RefreshData();

            if (!success)
            {
                XtraMessageBox.Show(ProxyChecker2StringResources.действие_временно_недоступно_попр, ProxyChecker2StringResources.выключение_источников, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void CheckEditUseResCheckedChanged(object sender, EventArgs e)
        {
        }

        private void ResourceGridControlLoad(object sender, EventArgs e)
        {
            if (DesignMode)
            {
                return;
            }
        }

        /// <summary>
        /// Enter edits the current selection and Delete deletes it.
        /// </summary>
        private void GridView1KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                EditSelected();
            }

            if (e.KeyCode == Keys.Delete)
            {
                DeleteSelected();
            }
        }

        /// <summary>
        /// Edits only when the double-click landed on a row and exactly one non-group row is
        /// selected.
        /// </summary>
        private void GridView1DoubleClick(object sender, EventArgs e)
        {
            var info = gridView1.CalcHitInfo(_lastMousePosition);
            if (info.InRow)
            {
                var selectedRows = gridView1.GetSelectedRows();

                if (selectedRows.Length == 1 && !gridView1.IsGroupRow(selectedRows[0]))
                {
                    EditSelected();
                }
            }
        }

        /// <summary>
        /// The press point is recorded for GridView1DoubleClick before the early return; presses
        /// outside rows do nothing else.
        /// </summary>
        private void GridView1MouseDown(object sender, MouseEventArgs e)
        {
            _lastMousePosition = e.Location;

            var info = gridView1.CalcHitInfo(e.Location);

            if (!info.InRow)
            {
                return;
            }

            if (e.Button == MouseButtons.Left && info.Column == colsIsFile)
            {
                // The row handle becomes a data source index, which is used on
                // RQManager.Resources, the list the grid is bound to. Any error while opening the
                // resource is swallowed.
                var dsrIndex = gridView1.GetDataSourceRowIndex(info.RowHandle);

                if (dsrIndex >= 0)
                {
                    try
                    {
                        var resource = GlobalManager.RQManager.Resources[dsrIndex];

                        ShowResource(resource);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }

            //Установка доступности уровня меню для действий с единичным элементом списка
            if (e.Button == MouseButtons.Right)
            {
                var rows = gridView1.GetSelectedRows();

                // Open resource is enabled only for exactly one selected data row. Group rows have
                // negative handles and fail the check.
                iShowResource.Enabled = rows.Length == 1 && rows.All(o => o >= 0);

                // Control.MousePosition is in screen coordinates.
                popupMenuGrid.ShowPopup(MousePosition);
            }
        }

        private void GridView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Set while this handler unselects rows, so the nested SelectionChanged calls return
            // at once.
            if (_useSelectionChanged)
            {
                return;
            }

            try
            {
                _useSelectionChanged = true;
                var selectedRows = gridView1.GetSelectedRows().ToList();

                // Group rows have negative handles. A mix of group and data rows is reduced to the
                // data rows: handles -1, 3 and 5 unselect -1 and report 2. A selection of only
                // group rows, such as -1 and -2, is kept and reports 2.
                if (selectedRows.Any(o => o < 0))
                {
                    if (selectedRows.Any(o => o >= 0))
                    {
                        foreach (var selectedRow in selectedRows.Where(o => o < 0).ToList())
                        {
                            gridView1.UnselectRow(selectedRow);
                        }

                        selectedRows.RemoveAll(o => o < 0);
                    }
                }

                // The check and load items stay disabled while their manual panels are visible.
                iCheckNowAlive.Enabled = iCheckNow.Enabled = !tManualCheck.Visible;
                iLoadProxies.Enabled = !tManualLoad.Visible;

                OnSelectedChanged(selectedRows.Count);
            }
            finally
            {
                _useSelectionChanged = false;
            }
        }

        private void IShowResource_ItemClick(object sender, ItemClickEventArgs e)
        {
            var resource = GetSelectedResources().FirstOrDefault();

            ShowResource(resource);
        }

        /// <summary>
        /// Null does nothing. File resources open in Notepad: the raw sURI when AnonymousName is
        /// empty, otherwise the macro-expanded URI, as a local path when it is a file URI. Other
        /// resources go to Process.Start: AnonymousName for anonymous ones, otherwise the expanded
        /// URI.
        /// </summary>
        private void ShowResource(Resource resource)
        {
            if (resource != null)
            {
                if (resource.IsFile)
                {
                    if (string.IsNullOrEmpty(resource.AnonymousName))
                    {
                        Process.Start("notepad.exe", resource.sURI);
                    }
                    else
                    {
                        Process.Start("notepad.exe", resource.URI.IsFile ? resource.URI.ExecuteMacroses().LocalPath : resource.URI.ExecuteMacroses().ToString());
                    }

                    return;
                }

                Process.Start(resource.IsAnonymous ? resource.AnonymousName : resource.URI.ExecuteMacroses().ToString());
            }
        }

        private void PopupItemEditItemClick(object sender, ItemClickEventArgs e)
        {
            EditSelected();
        }

        private void PopupItemDeleteItemClick(object sender, ItemClickEventArgs e)
        {
            DeleteSelected();
        }

        private void PopupItemForceDownloadItemClick(object sender, ItemClickEventArgs e)
        {
            var resources = GetSelectedResources();
            // An empty selection sends nothing to RQManager.
            if (resources.Count > 0)
            {
                GlobalManager.RQManager.ForceDownloadForResources(resources);
            }
        }

        private void ILoadProxies_ItemClick(object sender, ItemClickEventArgs e)
        {
            LoadNow();
        }

        private void PopupItemCheckNow_ItemClick(object sender, ItemClickEventArgs e)
        {
            CheckNow(false);
        }

        private void ICheckNowAlive_ItemClick(object sender, ItemClickEventArgs e)
        {
            CheckNow(true);
        }
        #endregion

        /// <summary>
        /// Builds the result in two passes. Each selected group row adds every data-source resource
        /// whose Labels contain the group value. For an empty value it adds every resource with no
        /// labels or only empty ones. Then each selected data row is mapped through
        /// GetDataSourceRowIndex, and indexes at or past the list end are skipped. Group results
        /// come first, then data rows in selection order.
        /// </summary>
        public List<Resource> GetSelectedResources()
        {
            var ret = new List<Resource>();

            var resources = (List<Resource>)gridControl1.DataSource;

            var gridRowsSelected = gridView1.GetSelectedRows().ToList();

            var groupRowsSelected = gridRowsSelected.Where(o => o < 0).ToList();
            gridRowsSelected.RemoveAll(o => o < 0);

            foreach (var groupRow in groupRowsSelected)
            {
                var groupName = gridView1.GetGroupRowValue(groupRow) as string;

                if (string.IsNullOrEmpty(groupName))
                {
                    ret.AddRange(resources.Where(r => r.Labels.Count == 0 || r.Labels.All(string.IsNullOrEmpty)));
                }
                else
                {
                    ret.AddRange(resources.Where(r => r.Labels.Contains(groupName)));
                }
            }

            if (gridControl1.DataSource != null)
            {
                foreach (var gridRowSelected in gridRowsSelected)
                {
                    var dsIndex = gridView1.GetDataSourceRowIndex(gridRowSelected);
                    if (dsIndex < resources.Count)
                    {
                        ret.Add(resources[dsIndex]);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Only resources labelled "автодобавлен" (the label auto-search gives the sources it adds)
        /// that are not busy are removed. They are removed only if
        /// their URI matches a blacklist entry, and the removal goes through DeleteSelected's
        /// confirmation.
        /// </summary>
        public void ApplyBlackListFilter()
        {
            // Reads the grid's bound list directly, so only resources the grid holds are
            // considered.
            var toRemove = ((List<Resource>)gridControl1.DataSource)
                .Where(w => w.Labels.Contains("автодобавлен") && !w.IsManualChecking && !w.IsManualLoading)
                .Where(w => GlobalManager.ResourceBlackList.IsEntry(w.sURI))
                .ToList();

            DeleteSelected(toRemove);
        }

        protected virtual void OnLabelThreadsClick()
        {
            LabelThreadsClick?.Invoke(
                this,
                EventArgs.Empty
            );
        }

        /// <summary>
        /// Raised with the row count after group rows are pruned from a mixed selection.
        /// </summary>
        protected virtual void OnSelectedChanged(int count)
        {
            SelectedChanged?.Invoke(
                this,
                new IntEventArgs(count)
            );
        }

        #region Grid actions

        /// <summary>
        /// Enables every selected resource and persists them in one UpdateResources call. Unlike
        /// disabling, it leaves proxies alone.
        /// </summary>
        public void SelectSelected()
        {
            var resources = GetSelectedResources();

            lock (resources)
            {
                foreach (var resource in resources)
                {
                    resource.UseRes = true;
                }
            }

            GlobalManager.NewDataManager.UpdateResources(resources);
        }

        /// <summary>
        /// Asks first, then deletes the proxies of every resource in the grid behind a splash. Only
        /// on success are the PCManager and PPManager stores cleared and the resources saved. The
        /// failure warning appears after the splash is disposed.
        /// </summary>
        public void RemoveAllProxies()
        {
            if (XtraMessageBox.Show(ProxyChecker2StringResources.все_прокси_из_базы_будут_удалены_, Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            var success = true;

            using (var splash = new Global.SpecialForms.Splash(ProxyChecker2StringResources.удаление_прокси, true))
            {
                var resources = (List<Resource>)gridControl1.DataSource;

                var rids = resources.Select(resource => resource.RID).ToList();

                success = GlobalManager.NewDataManager.DeleteProxies(rids, true);

                if (success)
                {
                    GlobalManager.PCManager.ClearAll();
                    GlobalManager.PPManager.ClearAll();

                    GlobalManager.NewDataManager.UpdateResources(resources);
                }
            }

            if (!success)
            {
                XtraMessageBox.Show(ProxyChecker2StringResources.действие_временно_недоступно_попр, ProxyChecker2StringResources.удаление_прокси831dc9ba_9c54_4adf_8ed8_819dae097d59, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public void UnselectSelected()
        {
            // Resources with a manual check or load running are left out, and an empty result
            // returns without a prompt.
            var selectedResources = new List<Resource>(GetSelectedResources()).Where(r => !r.IsManualChecking && !r.IsManualLoading).ToList();

            if (selectedResources.Count == 0)
            {
                return;
            }

            bool success;

            using (var splash = new Global.SpecialForms.Splash(ProxyChecker2StringResources.удаление_проксей, true))
            {
                var rids = selectedResources.Select(resource => resource.RID).ToList();

                // Same order as the check-box toggle. Proxies are deleted first, and only on
                // success is UseRes set false, the alive lists cleared and the resources
                // persisted.
                success = GlobalManager.NewDataManager.DeleteProxies(rids, true);

                if (success)
                {
                    lock (selectedResources)
                    {
                        foreach (var resource in selectedResources)
                        {
                            resource.UseRes = false;
                        }
                    }

                    GlobalManager.PCManager.ClearAliveList(rids);
                    GlobalManager.NewDataManager.UpdateResources(selectedResources);
                }
            }

            if (!success)
            {
                XtraMessageBox.Show(ProxyChecker2StringResources.действие_временно_недоступно_попр, ProxyChecker2StringResources.выключение_источников, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// With no argument it acts on the selection minus busy resources. ApplyBlackListFilter
        /// passes its own list but still goes through the confirmation. The prompt shows how many
        /// proxies the resources own, counted by NewDataManager, and deletion happens behind a
        /// splash only after Yes.
        /// </summary>
        public void DeleteSelected(List<Resource> selectedResources = null)
        {
            selectedResources = selectedResources ??
                                new List<Resource>(GetSelectedResources()).Where(r => !r.IsManualChecking && !r.IsManualLoading).ToList();

            if (selectedResources.Count == 0)
            {
                return;
            }

            var ourProxies = GlobalManager.NewDataManager.SelectCountOfProxies(selectedResources.ConvertAll(r => r.RID));
            // Picks one of three count format strings. Counts 11 to 19 use _0_штук. Otherwise a
            // last digit of 1 uses _0_штука, 2 to 4 uses _0_штуки, and anything else uses _0_штук.
            // So 12 gives _0_штук, 21 gives _0_штука, 23 gives _0_штуки and 25 gives _0_штук.
            string toStringForHuman(int count)
            {
                if(count > 10 && count < 20) return string.Format(ProxyChecker2StringResources._0_штук, count);
                var reminder = count % 10;
                if (reminder == 1) return string.Format(ProxyChecker2StringResources._0_штука, count);
                if (reminder >= 2 && reminder <= 4) return string.Format(ProxyChecker2StringResources._0_штуки, count);
                else return string.Format(ProxyChecker2StringResources._0_штук, count);
            }
            if (XtraMessageBox.Show(
                    string.Format(ProxyChecker2StringResources.удалить_выбранные_источники_это_п, toStringForHuman(ourProxies)), ProxyChecker2StringResources.источники, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
            {
                return;
            }

            using (var splash = new Global.SpecialForms.Splash(ProxyChecker2StringResources.удаление_источников, true))
            {
                GlobalManager.RQManager.DeleteResources(selectedResources);
            }
        }

        /// <summary>
        /// Same filtering and prompt as DeleteSelected. Each URI is then added to the blacklist
        /// before the resources are deleted.
        /// </summary>
        public void AddToBlackListSelected()
        {
            var selectedResources = new List<Resource>(GetSelectedResources()).Where(r => !r.IsManualChecking && !r.IsManualLoading).ToList();

            if (selectedResources.Count == 0)
            {
                return;
            }

            var ourProxies = GlobalManager.NewDataManager.SelectCountOfProxies(selectedResources.ConvertAll(r => r.RID));
            // Same count wording rule as in DeleteSelected.
            string toStringForHuman(int count)
            {
                if (count > 10 && count < 20) return string.Format(ProxyChecker2StringResources._0_штук, count);
                var reminder = count % 10;
                if (reminder == 1) return string.Format(ProxyChecker2StringResources._0_штука, count);
                if (reminder >= 2 && reminder <= 4) return string.Format(ProxyChecker2StringResources._0_штуки, count);
                else return string.Format(ProxyChecker2StringResources._0_штук, count);
            }
            if (XtraMessageBox.Show(
                    string.Format(ProxyChecker2StringResources.добавить_выбранные_источники_в_чр, toStringForHuman(ourProxies)), ProxyChecker2StringResources.источники, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
            {
                return;
            }

            using (var splash = new Global.SpecialForms.Splash(ProxyChecker2StringResources.удаление_источников, true))
            {
                foreach (var resource in selectedResources)
                {
                    // Regex.Escape makes regex metacharacters in the URI literal; a dot, for
                    // instance, becomes backslash-dot. The entry therefore stands for that exact
                    // URI text rather than a pattern.
                    GlobalManager.ResourceBlackList.Add(Regex.Escape(resource.sURI));
                }

                GlobalManager.RQManager.DeleteResources(selectedResources);
            }
        }

        public void EditSelected()
        {
            // The dialog gets the result of Clones() on the selection, not the grid's own list.
            var resourcesClone = new List<Resource>(GetSelectedResources()).Clones();

            if (resourcesClone.Count == 0)
            {
                return;
            }

            // One resource opens the single-edit form and several open the multi-edit form; an
            // empty selection returned above.
            if (resourcesClone.Count == 1)
            {
                var res = resourcesClone[0];

                ResSettingsDialog edProxies = new ResSettingsDialog();
                edProxies.ShowForEditOne(res);
            }
            else
            {
                ResSettingsDialog edProxies = new ResSettingsDialog();
                edProxies.ShowForEditMulti(resourcesClone);
            }
        }

        #endregion

        #region Wuick actions

        public void IResourceExpand_ItemClick(
            object sender,
            ItemClickEventArgs e)
        {
            // Public so a host can wire it to its own menu items.
            gridView1.ExpandAllGroups();
        }

        public void IResourceCollapse_ItemClick(
            object sender,
            ItemClickEventArgs e)
        {
            gridView1.CollapseAllGroups();
        }

        #endregion

        #region Common methods

        public void ShowDownloadColumns(bool isShow)
        {
            // The download interval, next download and rating columns are shown or hidden
            // together.
            colsDownloadTimeout.Visible = colsNextDownloadTime.Visible = colsRating.Visible = isShow;
        }

        public void LoadNow()
        {
            // Skips disabled resources and those being checked. The flags are set before
            // StartManualLoading so the rows take the loading color at once; the finish event
            // clears them through ClearManualLoadingStatus.
            var resources = new List<Resource>(GetSelectedResources()).Where(r => r.UseRes && !r.IsManualChecking).ToList();
            if (resources.Count == 0)
            {
                return;
            }

            SetManualLoadingStatus(resources);
            GlobalManager.RQManager.StartManualLoading(resources);
        }

        public void CheckNow(bool isAliveOnly = false)
        {
            // Mirror of LoadNow for checking. It skips disabled resources and those being loaded,
            // and isAliveOnly is true only from the iCheckNowAlive item.
            var resources = new List<Resource>(GetSelectedResources()).Where(r => r.UseRes && !r.IsManualLoading).ToList();
            if (resources.Count == 0)
            {
                return;
            }

            SetManualCheckingStatus(resources);
            GlobalManager.PCManager.StartManualChecking(resources, isAliveOnly);
        }

        public void SetManualCheckingStatus(List<Resource> selectedResources)
        {
            foreach (var resource in selectedResources)
            {
                resource.IsManualChecking = true;
            }
        }

        public void SetManualLoadingStatus(List<Resource> selectedResources)
        {
            foreach (var resource in selectedResources)
            {
                resource.IsManualLoading = true;
            }
        }

        public void ClearManualCheckingStatus()
        {
            // Clears the flag on every resource, not only those CheckNow marked. Each pass works
            // on a copy of the list. A pass that throws is retried, three attempts in all, and a
            // third failure is ignored.
            for (var i = 0; i < 3; i++)
            {
                try
                {
                    foreach (var resource in new List<Resource>(GlobalManager.RQManager.Resources))
                    {
                        resource.IsManualChecking = false;
                    }
                }
                catch
                {
                    continue;
                }
                break;
            }
        }

        public void ClearManualLoadingStatus()
        {
            // Same three-attempt pass as ClearManualCheckingStatus, clearing IsManualLoading
            // instead.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    foreach (var resource in new List<Resource>(GlobalManager.RQManager.Resources))
                    {
                        resource.IsManualLoading = false;
                    }
                }
                catch
                {
                    continue;
                }
                break;
            }
        }

        public void RefreshData()
        {
            gridView1.RefreshData();

            var resourcesCount = GlobalManager.RQManager.Resources.Count;
            // Groups are expanded only when data first appears: a count of 0 then 12 expands,
            // while 12 then 15 does not.
            if (_prevResourcesCount == 0 && resourcesCount > 0)
            {
                gridView1.ExpandAllGroups();
            }

            _prevResourcesCount = resourcesCount;

            // Shows alive and total resource counts from RQManager, for example "4/12".
            lResourcesCount.Text = string.Format("{0}/{1}",
                GlobalManager.RQManager.CountOfAliveResources,
                GlobalManager.RQManager.CountOfResources);
        }

        #endregion

        private void BCancelManualMode_Click(object sender, EventArgs e)
        {
            // Only asks the manager to abort. The panel is not hidden here; only an IsFinish event
            // hides it.
            GlobalManager.PCManager.AbortManualChecking();
        }

        private void BAbortManualLoad_Click(object sender, EventArgs e)
        {
            // Only asks RQManager to abort; the load panel waits for the IsFinish event before
            // hiding.
            GlobalManager.RQManager.AbortManualLoad();
        }

        /// <summary>
        /// Relabel. Asks for comma-separated labels and replaces the labels of every selected
        /// resource; Cancel or an empty selection changes nothing.
        /// </summary>
        private void BarButtonItem1_ItemClick(object sender, ItemClickEventArgs e)
        {
            var resources = GetSelectedResources();

            if (resources.Count == 0)
            {
                return;
            }

            SimpleDialog dlg = new SimpleDialog(ProxyChecker2StringResources.введите_метки);
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            var labels = new List<string>();

            try
            {
                // Empty parts are dropped and nothing is trimmed. "a,,b" gives a and b, "a, b"
                // gives a and " b", and empty input leaves the resources unlabelled.
                labels = new List<string>(dlg.EditText.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries));
            }
            catch
            {
            }

            foreach (var resource in resources)
            {
                resource.Labels = labels;
            }

            RefreshData();
        }

        public void SetStatusBarVisible(bool isVisible)
        {
            // The status bar starts hidden, as set in InitializeComponent.
            tStatusBar.Visible = isVisible;
        }

        /// <summary>
        /// Designer-built layout: a one-column table stacks the status bar, load panel, check panel
        /// and grid, and the grid takes the remaining height. The view groups by the labels column,
        /// allows multi-select and sorts by labels then URI. Both progress bars use Maximum 1000,
        /// matching the range check and 990 cap in the tick handlers, and both animation timers
        /// tick every 20 ms. Menu image indexes refer to icMenu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResourceGridControl));
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colsUseRes = new DevExpress.XtraGrid.Columns.GridColumn();
            this.checkEditUseRes = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.colsIsFile = new DevExpress.XtraGrid.Columns.GridColumn();
            this.IsFileICB = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.icResTypeSVG = new DevExpress.Utils.SvgImageCollection(this.components);
            this.colsURI = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsLabels = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsDownloadTimeout = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsNextDownloadTime = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsIsJSTested = new DevExpress.XtraGrid.Columns.GridColumn();
            this.testICB = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.testImgs = new DevExpress.Utils.ImageCollection(this.components);
            this.colsUseJS = new DevExpress.XtraGrid.Columns.GridColumn();
            this.cIsDownloading = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemPictureEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.colsRating = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ratingICB = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.icRating = new DevExpress.Utils.ImageCollection(this.components);
            this.colsAliveProxiesCount = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsProxiesCount = new DevExpress.XtraGrid.Columns.GridColumn();
            this.headerImgs = new DevExpress.Utils.ImageCollection(this.components);
            this.stateICB = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.lastStateICB = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.icStatusSVG = new DevExpress.Utils.SvgImageCollection(this.components);
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemHyperLinkEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
            this.imageCollection2 = new DevExpress.Utils.ImageCollection(this.components);
            this.lastStateImgs = new DevExpress.Utils.ImageCollection(this.components);
            this.popupMenuGrid = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barStaticItem2 = new DevExpress.XtraBars.BarStaticItem();
            this.iLoadProxies = new DevExpress.XtraBars.BarButtonItem();
            this.iCheckNow = new DevExpress.XtraBars.BarButtonItem();
            this.iCheckNowAlive = new DevExpress.XtraBars.BarButtonItem();
            this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
            this.popupItemForceDownload = new DevExpress.XtraBars.BarButtonItem();
            this.barStaticItem3 = new DevExpress.XtraBars.BarStaticItem();
            this.iShowResource = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.iEditResource = new DevExpress.XtraBars.BarButtonItem();
            this.iToBlackList = new DevExpress.XtraBars.BarButtonItem();
            this.iEnableResource = new DevExpress.XtraBars.BarButtonItem();
            this.iDisableResource = new DevExpress.XtraBars.BarButtonItem();
            this.iDeleteResource = new DevExpress.XtraBars.BarButtonItem();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barAndDockingController = new DevExpress.XtraBars.BarAndDockingController(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.icMenu = new DevExpress.Utils.ImageCollection(this.components);
            this.barLargeButtonItem1 = new DevExpress.XtraBars.BarLargeButtonItem();
            this.barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tManualLoad = new System.Windows.Forms.TableLayoutPanel();
            this.lWaitingLoadNote = new DevExpress.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.bAbortManualLoad = new DevExpress.XtraEditors.SimpleButton();
            this.pbLoadProgress = new DevExpress.XtraEditors.ProgressBarControl();
            this.tStatusBar = new System.Windows.Forms.TableLayoutPanel();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.lResourcesCount = new DevExpress.XtraEditors.LabelControl();
            this.cbLoad = new DevExpress.XtraEditors.CheckButton();
            this.cbCheck = new DevExpress.XtraEditors.CheckButton();
            this.cbAutosearch = new DevExpress.XtraEditors.CheckButton();
            this.tManualCheck = new System.Windows.Forms.TableLayoutPanel();
            this.lWaitingCheckNote = new DevExpress.XtraEditors.LabelControl();
            this.lResourceRuleTitle = new DevExpress.XtraEditors.LabelControl();
            this.bAbortManualCheck = new DevExpress.XtraEditors.SimpleButton();
            this.pbCheckProgress = new DevExpress.XtraEditors.ProgressBarControl();
            this.timerCheckProgress = new System.Windows.Forms.Timer(this.components);
            this.timerLoadProgress = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditUseRes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IsFileICB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.icResTypeSVG)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.testICB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.testImgs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ratingICB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.icRating)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.headerImgs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stateICB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lastStateICB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.icStatusSVG)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemHyperLinkEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lastStateImgs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.icMenu)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tManualLoad.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLoadProgress.Properties)).BeginInit();
            this.tStatusBar.SuspendLayout();
            this.tManualCheck.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbCheckProgress.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl1
            // 
            this.gridControl1.DataMember = "Resources";
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.Location = new System.Drawing.Point(3, 89);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.IsFileICB,
            this.stateICB,
            this.testICB,
            this.lastStateICB,
            this.ratingICB,
            this.checkEditUseRes,
            this.repositoryItemPictureEdit1,
            this.repositoryItemTextEdit1,
            this.repositoryItemHyperLinkEdit1});
            this.gridControl1.Size = new System.Drawing.Size(840, 415);
            this.gridControl1.TabIndex = 0;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Appearance.GroupRow.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.gridView1.Appearance.GroupRow.Options.UseFont = true;
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colsUseRes,
            this.colsIsFile,
            this.colsURI,
            this.colsLabels,
            this.colsDownloadTimeout,
            this.colsNextDownloadTime,
            this.colsIsJSTested,
            this.colsUseJS,
            this.cIsDownloading,
            this.colsRating,
            this.colsAliveProxiesCount,
            this.colsProxiesCount});
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.GroupCount = 1;
            this.gridView1.GroupRowHeight = 24;
            this.gridView1.Images = this.headerImgs;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsCustomization.AllowGroup = false;
            this.gridView1.OptionsMenu.EnableColumnMenu = false;
            this.gridView1.OptionsMenu.EnableFooterMenu = false;
            this.gridView1.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsSelection.MultiSelect = true;
            this.gridView1.OptionsView.AnimationType = DevExpress.XtraGrid.Views.Base.GridAnimationType.AnimateFocusedItem;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            this.gridView1.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            this.gridView1.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colsLabels, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colsURI, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // colsUseRes
            // 
            this.colsUseRes.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsUseRes.AppearanceCell.Options.UseFont = true;
            this.colsUseRes.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsUseRes.AppearanceHeader.Options.UseFont = true;
            this.colsUseRes.Caption = " ";
            this.colsUseRes.ColumnEdit = this.checkEditUseRes;
            this.colsUseRes.FieldName = "sUseRes";
            this.colsUseRes.MaxWidth = 32;
            this.colsUseRes.MinWidth = 32;
            this.colsUseRes.Name = "colsUseRes";
            this.colsUseRes.OptionsColumn.AllowSize = false;
            this.colsUseRes.OptionsColumn.FixedWidth = true;
            this.colsUseRes.OptionsFilter.AllowFilter = false;
            this.colsUseRes.ToolTip = ProxyChecker2StringResources.использовать_источник;
            this.colsUseRes.Width = 30;
            // 
            // checkEditUseRes
            // 
            this.checkEditUseRes.AutoHeight = false;
            this.checkEditUseRes.Name = "checkEditUseRes";
            this.checkEditUseRes.CheckedChanged += new System.EventHandler(this.CheckEditUseResCheckedChanged);
            this.checkEditUseRes.CheckStateChanged += new System.EventHandler(this.CheckEditUseResCheckStateChanged);
            // 
            // colsIsFile
            // 
            this.colsIsFile.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsIsFile.AppearanceCell.Options.UseFont = true;
            this.colsIsFile.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsIsFile.AppearanceHeader.Options.UseFont = true;
            this.colsIsFile.AppearanceHeader.Options.UseTextOptions = true;
            this.colsIsFile.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colsIsFile.Caption = " ";
            this.colsIsFile.ColumnEdit = this.IsFileICB;
            this.colsIsFile.FieldName = "sIsFile";
            this.colsIsFile.MaxWidth = 32;
            this.colsIsFile.MinWidth = 32;
            this.colsIsFile.Name = "colsIsFile";
            this.colsIsFile.OptionsColumn.AllowEdit = false;
            this.colsIsFile.OptionsColumn.AllowFocus = false;
            this.colsIsFile.OptionsColumn.AllowSize = false;
            this.colsIsFile.OptionsColumn.FixedWidth = true;
            this.colsIsFile.OptionsColumn.ReadOnly = true;
            this.colsIsFile.OptionsColumn.ShowCaption = false;
            this.colsIsFile.OptionsFilter.AllowFilter = false;
            this.colsIsFile.OptionsFilter.AutoFilterCondition = DevExpress.XtraGrid.Columns.AutoFilterCondition.Equals;
            this.colsIsFile.OptionsFilter.FilterPopupMode = DevExpress.XtraGrid.Columns.FilterPopupMode.List;
            this.colsIsFile.ToolTip = ProxyChecker2StringResources.тип_источника;
            this.colsIsFile.Visible = true;
            this.colsIsFile.VisibleIndex = 0;
            this.colsIsFile.Width = 32;
            // 
            // IsFileICB
            // 
            this.IsFileICB.AppearanceReadOnly.Options.UseImage = true;
            this.IsFileICB.AutoHeight = false;
            this.IsFileICB.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.IsFileICB.GlyphAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.IsFileICB.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("0", 0, 0),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("1", 1, 1)});
            this.IsFileICB.Name = "IsFileICB";
            this.IsFileICB.ReadOnly = true;
            this.IsFileICB.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            this.IsFileICB.SmallImages = this.icResTypeSVG;
            this.icResTypeSVG.Add("NetSVG_16x16", "NetSVG_16x16", typeof(global::ProxyChecker2.Properties.Resources));
            this.icResTypeSVG.Add("BlackList1SVG_16x16", "BlackList1SVG_16x16", typeof(global::ProxyChecker2.Properties.Resources));
            this.icResTypeSVG.Add("NetBlueSVG_16x16", "NetBlueSVG_16x16", typeof(global::ProxyChecker2.Properties.Resources));
            this.icResTypeSVG.Add("WhiteListSVG_16x16", "WhiteListSVG_16x16", typeof(global::ProxyChecker2.Properties.Resources));
            // 
            // colsURI
            // 
            this.colsURI.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsURI.AppearanceCell.Options.UseFont = true;
            this.colsURI.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsURI.AppearanceHeader.Options.UseFont = true;
            this.colsURI.AppearanceHeader.Options.UseTextOptions = true;
            this.colsURI.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colsURI.Caption = ProxyChecker2StringResources.путь;
            this.colsURI.FieldName = "sURI";
            this.colsURI.Name = "colsURI";
            this.colsURI.OptionsColumn.AllowEdit = false;
            this.colsURI.OptionsColumn.AllowFocus = false;
            this.colsURI.OptionsFilter.AllowFilter = false;
            this.colsURI.ToolTip = ProxyChecker2StringResources.адрес_источника;
            this.colsURI.Visible = true;
            this.colsURI.VisibleIndex = 2;
            this.colsURI.Width = 209;
            // 
            // colsLabels
            // 
            this.colsLabels.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsLabels.AppearanceCell.Options.UseFont = true;
            this.colsLabels.AppearanceCell.Options.UseTextOptions = true;
            this.colsLabels.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colsLabels.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsLabels.AppearanceHeader.Options.UseFont = true;
            this.colsLabels.AppearanceHeader.Options.UseTextOptions = true;
            this.colsLabels.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colsLabels.Caption = ProxyChecker2StringResources.метки;
            this.colsLabels.FieldName = "sLabels";
            this.colsLabels.Name = "colsLabels";
            this.colsLabels.OptionsColumn.AllowEdit = false;
            this.colsLabels.OptionsColumn.AllowFocus = false;
            this.colsLabels.OptionsFilter.AllowFilter = false;
            this.colsLabels.ToolTip = ProxyChecker2StringResources.метки_ресурса;
            this.colsLabels.Visible = true;
            this.colsLabels.VisibleIndex = 3;
            this.colsLabels.Width = 65;
            // 
            // colsDownloadTimeout
            // 
            this.colsDownloadTimeout.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsDownloadTimeout.AppearanceCell.Options.UseFont = true;
            this.colsDownloadTimeout.AppearanceCell.Options.UseTextOptions = true;
            this.colsDownloadTimeout.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colsDownloadTimeout.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsDownloadTimeout.AppearanceHeader.Options.UseFont = true;
            this.colsDownloadTimeout.AppearanceHeader.Options.UseTextOptions = true;
            this.colsDownloadTimeout.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colsDownloadTimeout.Caption = ProxyChecker2StringResources.интервал_загрузки;
            this.colsDownloadTimeout.FieldName = "sDownloadTimeout";
            this.colsDownloadTimeout.Name = "colsDownloadTimeout";
            this.colsDownloadTimeout.OptionsColumn.AllowEdit = false;
            this.colsDownloadTimeout.OptionsColumn.AllowFocus = false;
            this.colsDownloadTimeout.OptionsColumn.ReadOnly = true;
            this.colsDownloadTimeout.OptionsFilter.AllowFilter = false;
            this.colsDownloadTimeout.ToolTip = ProxyChecker2StringResources.интервал_загрузки;
            this.colsDownloadTimeout.Width = 120;
            // 
            // colsNextDownloadTime
            // 
            this.colsNextDownloadTime.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsNextDownloadTime.AppearanceCell.Options.UseFont = true;
            this.colsNextDownloadTime.AppearanceCell.Options.UseTextOptions = true;
            this.colsNextDownloadTime.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colsNextDownloadTime.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsNextDownloadTime.AppearanceHeader.Options.UseFont = true;
            this.colsNextDownloadTime.AppearanceHeader.Options.UseTextOptions = true;
            this.colsNextDownloadTime.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colsNextDownloadTime.Caption = ProxyChecker2StringResources.следующая_загрузка;
            this.colsNextDownloadTime.FieldName = "sNextDownloadTime";
            this.colsNextDownloadTime.Name = "colsNextDownloadTime";
            this.colsNextDownloadTime.OptionsColumn.AllowEdit = false;
            this.colsNextDownloadTime.OptionsColumn.AllowFocus = false;
            this.colsNextDownloadTime.OptionsColumn.ReadOnly = true;
            this.colsNextDownloadTime.OptionsFilter.AllowFilter = false;
            this.colsNextDownloadTime.ToolTip = ProxyChecker2StringResources.время_до_следующей_загрузки_источ;
            this.colsNextDownloadTime.Width = 120;
            // 
            // colsIsJSTested
            // 
            this.colsIsJSTested.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsIsJSTested.AppearanceCell.Options.UseFont = true;
            this.colsIsJSTested.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsIsJSTested.AppearanceHeader.Options.UseFont = true;
            this.colsIsJSTested.ColumnEdit = this.testICB;
            this.colsIsJSTested.FieldName = "sIsJSTested";
            this.colsIsJSTested.ImageOptions.ImageIndex = 5;
            this.colsIsJSTested.MaxWidth = 40;
            this.colsIsJSTested.MinWidth = 40;
            this.colsIsJSTested.Name = "colsIsJSTested";
            this.colsIsJSTested.OptionsColumn.AllowEdit = false;
            this.colsIsJSTested.OptionsColumn.AllowFocus = false;
            this.colsIsJSTested.OptionsColumn.AllowSize = false;
            this.colsIsJSTested.OptionsColumn.FixedWidth = true;
            this.colsIsJSTested.OptionsColumn.ReadOnly = true;
            this.colsIsJSTested.OptionsFilter.AllowFilter = false;
            this.colsIsJSTested.ToolTip = ProxyChecker2StringResources.тестировали_ли_на_необходимость_j;
            this.colsIsJSTested.Width = 40;
            // 
            // testICB
            // 
            this.testICB.AppearanceReadOnly.Options.UseImage = true;
            this.testICB.AutoHeight = false;
            this.testICB.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.testICB.GlyphAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.testICB.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("0", 0, 0),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("1", 1, 1)});
            this.testICB.Name = "testICB";
            this.testICB.ReadOnly = true;
            this.testICB.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            this.testICB.SmallImages = this.testImgs;
            // 
            // testImgs
            // 
            this.testImgs.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("testImgs.ImageStream")));
            this.testImgs.Images.SetKeyName(0, "none.png");
            this.testImgs.Images.SetKeyName(1, "success.png");
            // 
            // colsUseJS
            // 
            this.colsUseJS.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsUseJS.AppearanceCell.Options.UseFont = true;
            this.colsUseJS.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsUseJS.AppearanceHeader.Options.UseFont = true;
            this.colsUseJS.ColumnEdit = this.testICB;
            this.colsUseJS.FieldName = "sUseJS";
            this.colsUseJS.ImageOptions.ImageIndex = 4;
            this.colsUseJS.MaxWidth = 40;
            this.colsUseJS.MinWidth = 40;
            this.colsUseJS.Name = "colsUseJS";
            this.colsUseJS.OptionsColumn.AllowEdit = false;
            this.colsUseJS.OptionsColumn.AllowFocus = false;
            this.colsUseJS.OptionsColumn.AllowSize = false;
            this.colsUseJS.OptionsColumn.FixedWidth = true;
            this.colsUseJS.OptionsColumn.ReadOnly = true;
            this.colsUseJS.OptionsFilter.AllowFilter = false;
            this.colsUseJS.ToolTip = ProxyChecker2StringResources.нужен_ли_javascript;
            this.colsUseJS.Width = 40;
            // 
            // cIsDownloading
            // 
            this.cIsDownloading.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cIsDownloading.AppearanceCell.Options.UseFont = true;
            this.cIsDownloading.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cIsDownloading.AppearanceHeader.Options.UseFont = true;
            this.cIsDownloading.Caption = " ";
            this.cIsDownloading.ColumnEdit = this.repositoryItemPictureEdit1;
            this.cIsDownloading.FieldName = "UsingStateImage";
            this.cIsDownloading.FieldNameSortGroup = "sLastState";
            this.cIsDownloading.ImageOptions.Alignment = System.Drawing.StringAlignment.Center;
            this.cIsDownloading.MaxWidth = 32;
            this.cIsDownloading.MinWidth = 32;
            this.cIsDownloading.Name = "cIsDownloading";
            this.cIsDownloading.OptionsColumn.AllowSize = false;
            this.cIsDownloading.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
            this.cIsDownloading.OptionsColumn.FixedWidth = true;
            this.cIsDownloading.OptionsFilter.AllowFilter = false;
            this.cIsDownloading.ToolTip = ProxyChecker2StringResources.статус_источника;
            this.cIsDownloading.Visible = true;
            this.cIsDownloading.VisibleIndex = 1;
            this.cIsDownloading.Width = 32;
            // 
            // repositoryItemPictureEdit1
            // 
            this.repositoryItemPictureEdit1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.repositoryItemPictureEdit1.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.Value;
            this.repositoryItemPictureEdit1.Name = "repositoryItemPictureEdit1";
            this.repositoryItemPictureEdit1.NullText = " ";
            // 
            // colsRating
            // 
            this.colsRating.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsRating.AppearanceCell.Options.UseFont = true;
            this.colsRating.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsRating.AppearanceHeader.Options.UseFont = true;
            this.colsRating.AppearanceHeader.Options.UseTextOptions = true;
            this.colsRating.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colsRating.Caption = ProxyChecker2StringResources.рейтинг;
            this.colsRating.ColumnEdit = this.ratingICB;
            this.colsRating.FieldName = "sRating";
            this.colsRating.MaxWidth = 90;
            this.colsRating.MinWidth = 90;
            this.colsRating.Name = "colsRating";
            this.colsRating.OptionsColumn.AllowEdit = false;
            this.colsRating.OptionsColumn.AllowFocus = false;
            this.colsRating.OptionsColumn.AllowSize = false;
            this.colsRating.OptionsColumn.FixedWidth = true;
            this.colsRating.OptionsColumn.ReadOnly = true;
            this.colsRating.OptionsFilter.AllowFilter = false;
            this.colsRating.ToolTip = ProxyChecker2StringResources.рейтинг_загрузки;
            this.colsRating.Width = 90;
            // 
            // ratingICB
            // 
            this.ratingICB.AppearanceReadOnly.Options.UseImage = true;
            this.ratingICB.AutoHeight = false;
            this.ratingICB.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ratingICB.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("1", "1", 1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("2", "2", 2),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("3", "3", 3),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("4", "4", 4),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("5", "5", 5)});
            this.ratingICB.Name = "ratingICB";
            this.ratingICB.ReadOnly = true;
            this.ratingICB.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            this.ratingICB.SmallImages = this.icRating;
            // 
            // icRating
            // 
            this.icRating.ImageSize = new System.Drawing.Size(84, 16);
            this.icRating.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icRating.ImageStream")));
            this.icRating.Images.SetKeyName(0, "0.png");
            this.icRating.Images.SetKeyName(1, "1.png");
            this.icRating.Images.SetKeyName(2, "2.png");
            this.icRating.Images.SetKeyName(3, "3.png");
            this.icRating.Images.SetKeyName(4, "4.png");
            this.icRating.Images.SetKeyName(5, "5.png");
            // 
            // colsAliveProxiesCount
            // 
            this.colsAliveProxiesCount.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsAliveProxiesCount.AppearanceCell.Options.UseFont = true;
            this.colsAliveProxiesCount.AppearanceCell.Options.UseTextOptions = true;
            this.colsAliveProxiesCount.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colsAliveProxiesCount.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsAliveProxiesCount.AppearanceHeader.Options.UseFont = true;
            this.colsAliveProxiesCount.AppearanceHeader.Options.UseTextOptions = true;
            this.colsAliveProxiesCount.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colsAliveProxiesCount.Caption = ProxyChecker2StringResources.живые3cb0f4fa_0953_4d1f_b7aa_97fe1fa83dea;
            this.colsAliveProxiesCount.FieldName = "sCountOfAliveProxies";
            this.colsAliveProxiesCount.MaxWidth = 120;
            this.colsAliveProxiesCount.MinWidth = 40;
            this.colsAliveProxiesCount.Name = "colsAliveProxiesCount";
            this.colsAliveProxiesCount.OptionsColumn.AllowEdit = false;
            this.colsAliveProxiesCount.OptionsColumn.AllowFocus = false;
            this.colsAliveProxiesCount.OptionsColumn.ReadOnly = true;
            this.colsAliveProxiesCount.OptionsFilter.AllowFilter = false;
            this.colsAliveProxiesCount.ToolTip = ProxyChecker2StringResources.число_живых_проксей_источника;
            this.colsAliveProxiesCount.Visible = true;
            this.colsAliveProxiesCount.VisibleIndex = 3;
            this.colsAliveProxiesCount.Width = 43;
            // 
            // colsProxiesCount
            // 
            this.colsProxiesCount.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsProxiesCount.AppearanceCell.Options.UseFont = true;
            this.colsProxiesCount.AppearanceCell.Options.UseTextOptions = true;
            this.colsProxiesCount.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colsProxiesCount.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.colsProxiesCount.AppearanceHeader.Options.UseFont = true;
            this.colsProxiesCount.AppearanceHeader.Options.UseTextOptions = true;
            this.colsProxiesCount.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colsProxiesCount.Caption = ProxyChecker2StringResources.всего;
            this.colsProxiesCount.FieldName = "sCountOfProxies";
            this.colsProxiesCount.MaxWidth = 120;
            this.colsProxiesCount.MinWidth = 40;
            this.colsProxiesCount.Name = "colsProxiesCount";
            this.colsProxiesCount.OptionsColumn.AllowEdit = false;
            this.colsProxiesCount.OptionsColumn.AllowFocus = false;
            this.colsProxiesCount.OptionsColumn.ReadOnly = true;
            this.colsProxiesCount.OptionsFilter.AllowFilter = false;
            this.colsProxiesCount.ToolTip = ProxyChecker2StringResources.число_проксей_источника;
            this.colsProxiesCount.Visible = true;
            this.colsProxiesCount.VisibleIndex = 4;
            this.colsProxiesCount.Width = 47;
            // 
            // headerImgs
            // 
            this.headerImgs.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("headerImgs.ImageStream")));
            this.headerImgs.Images.SetKeyName(0, "rset_clock.png");
            this.headerImgs.Images.SetKeyName(1, "rset_labels.png");
            this.headerImgs.Images.SetKeyName(2, "path.png");
            this.headerImgs.Images.SetKeyName(3, "result.png");
            this.headerImgs.Images.SetKeyName(4, "script_check.png");
            this.headerImgs.Images.SetKeyName(5, "script_question.png");
            this.headerImgs.Images.SetKeyName(6, "star.png");
            this.headerImgs.Images.SetKeyName(7, "state.png");
            this.headerImgs.Images.SetKeyName(8, "rset_time.png");
            this.headerImgs.Images.SetKeyName(9, "rset_zoom_16.png");
            // 
            // stateICB
            // 
            this.stateICB.AppearanceReadOnly.Options.UseImage = true;
            this.stateICB.AutoHeight = false;
            this.stateICB.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.stateICB.GlyphAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.stateICB.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("0", 0, 0),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("1", 1, 1)});
            this.stateICB.Name = "stateICB";
            this.stateICB.ReadOnly = true;
            this.stateICB.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            // 
            // lastStateICB
            // 
            this.lastStateICB.AppearanceReadOnly.Options.UseImage = true;
            this.lastStateICB.AutoHeight = false;
            this.lastStateICB.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lastStateICB.GlyphAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.lastStateICB.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("0", 1, 0),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("1", 1, 1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("2", 2, 2),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("3", 3, 3)});
            this.lastStateICB.Name = "lastStateICB";
            this.lastStateICB.ReadOnly = true;
            this.lastStateICB.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            this.lastStateICB.SmallImages = this.icStatusSVG;
            this.icStatusSVG.Add("NoneSVG_16x16", "NoneSVG_16x16", typeof(global::ProxyChecker2.Properties.Resources));
            this.icStatusSVG.Add("ErrorSVG_16x16", "ErrorSVG_16x16", typeof(global::ProxyChecker2.Properties.Resources));
            this.icStatusSVG.Add("WarningSVG_16x16", "WarningSVG_16x16", typeof(global::ProxyChecker2.Properties.Resources));
            this.icStatusSVG.Add("AcceptSVG_16x16", "AcceptSVG_16x16", typeof(global::ProxyChecker2.Properties.Resources));
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.AllowFocused = false;
            this.repositoryItemTextEdit1.AutoHeight = false;
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // repositoryItemHyperLinkEdit1
            // 
            this.repositoryItemHyperLinkEdit1.AutoHeight = false;
            this.repositoryItemHyperLinkEdit1.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(160)))), ((int)(((byte)(236)))));
            this.repositoryItemHyperLinkEdit1.Name = "repositoryItemHyperLinkEdit1";
            // 
            // imageCollection2
            // 
            this.imageCollection2.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection2.ImageStream")));
            this.imageCollection2.Images.SetKeyName(0, "none.png");
            this.imageCollection2.Images.SetKeyName(1, "1428950895_cancel-2-16.png");
            this.imageCollection2.Images.SetKeyName(2, "1428950897_attention-16.png");
            this.imageCollection2.Images.SetKeyName(3, "1428950894_checkmark-16.png");
            // 
            // lastStateImgs
            // 
            this.lastStateImgs.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("lastStateImgs.ImageStream")));
            this.lastStateImgs.Images.SetKeyName(0, "none.png");
            this.lastStateImgs.Images.SetKeyName(1, "Circle_Red.png");
            this.lastStateImgs.Images.SetKeyName(2, "Circle_Yellow.png");
            this.lastStateImgs.Images.SetKeyName(3, "Circle_Green.png");
            // 
            // popupMenuGrid
            // 
            this.popupMenuGrid.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItem2),
            new DevExpress.XtraBars.LinkPersistInfo(this.iLoadProxies),
            new DevExpress.XtraBars.LinkPersistInfo(this.iCheckNow),
            new DevExpress.XtraBars.LinkPersistInfo(this.iCheckNowAlive),
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItem1, true),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.popupItemForceDownload, DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItem3, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.iShowResource),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem1),
            new DevExpress.XtraBars.LinkPersistInfo(this.iEditResource),
            new DevExpress.XtraBars.LinkPersistInfo(this.iToBlackList),
            new DevExpress.XtraBars.LinkPersistInfo(this.iEnableResource),
            new DevExpress.XtraBars.LinkPersistInfo(this.iDisableResource),
            new DevExpress.XtraBars.LinkPersistInfo(this.iDeleteResource)});
            this.popupMenuGrid.Manager = this.barManager;
            this.popupMenuGrid.Name = "popupMenuGrid";
            // 
            // barStaticItem2
            // 
            this.barStaticItem2.Caption = ProxyChecker2StringResources.действия;
            this.barStaticItem2.Hint = ProxyChecker2StringResources.действия_над_источниками;
            this.barStaticItem2.Id = 7;
            this.barStaticItem2.ItemAppearance.Normal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.barStaticItem2.ItemAppearance.Normal.Options.UseFont = true;
            this.barStaticItem2.LeftIndent = 20;
            this.barStaticItem2.Name = "barStaticItem2";
            this.barStaticItem2.TextAlignment = System.Drawing.StringAlignment.Center;
            // 
            // iLoadProxies
            // 
            this.iLoadProxies.Caption = ProxyChecker2StringResources.загрузить_прокси;
            this.iLoadProxies.Id = 8;
            this.iLoadProxies.ImageOptions.ImageIndex = 2;
            this.iLoadProxies.Name = "iLoadProxies";
            this.iLoadProxies.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ILoadProxies_ItemClick);
            // 
            // iCheckNow
            // 
            this.iCheckNow.Caption = ProxyChecker2StringResources.проверить_прокси;
            this.iCheckNow.Id = 5;
            this.iCheckNow.ImageOptions.ImageIndex = 3;
            this.iCheckNow.Name = "iCheckNow";
            this.iCheckNow.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PopupItemCheckNow_ItemClick);
            // 
            // iCheckNowAlive
            // 
            this.iCheckNowAlive.Caption = ProxyChecker2StringResources.допроверить_живые;
            this.iCheckNowAlive.Id = 13;
            this.iCheckNowAlive.ImageOptions.ImageIndex = 8;
            this.iCheckNowAlive.Name = "iCheckNowAlive";
            this.iCheckNowAlive.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ICheckNowAlive_ItemClick);
            // 
            // barStaticItem1
            // 
            this.barStaticItem1.Caption = ProxyChecker2StringResources.авторежим;
            this.barStaticItem1.Hint = ProxyChecker2StringResources.опции_для_авторежима;
            this.barStaticItem1.Id = 6;
            this.barStaticItem1.ItemAppearance.Normal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.barStaticItem1.ItemAppearance.Normal.Options.UseFont = true;
            this.barStaticItem1.Name = "barStaticItem1";
            this.barStaticItem1.TextAlignment = System.Drawing.StringAlignment.Center;
            // 
            // popupItemForceDownload
            // 
            this.popupItemForceDownload.Caption = ProxyChecker2StringResources.форсировать_загрузку;
            this.popupItemForceDownload.Id = 2;
            this.popupItemForceDownload.ImageOptions.ImageIndex = 1;
            this.popupItemForceDownload.Name = "popupItemForceDownload";
            this.popupItemForceDownload.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PopupItemForceDownloadItemClick);
            // 
            // barStaticItem3
            // 
            this.barStaticItem3.Caption = ProxyChecker2StringResources.источник2d6c5ff1_543c_44a6_a372_67c7ed2b5553;
            this.barStaticItem3.Id = 12;
            this.barStaticItem3.Name = "barStaticItem3";
            this.barStaticItem3.TextAlignment = System.Drawing.StringAlignment.Center;
            // 
            // iShowResource
            // 
            this.iShowResource.Caption = ProxyChecker2StringResources.открыть_источник;
            this.iShowResource.Id = 4;
            this.iShowResource.ImageOptions.ImageIndex = 0;
            this.iShowResource.Name = "iShowResource";
            this.iShowResource.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.IShowResource_ItemClick);
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = ProxyChecker2StringResources.изменить_метки;
            this.barButtonItem1.Id = 14;
            this.barButtonItem1.ImageOptions.ImageIndex = 10;
            this.barButtonItem1.Name = "barButtonItem1";
            this.barButtonItem1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItem1_ItemClick);
            // 
            // iEditResource
            // 
            this.iEditResource.Caption = ProxyChecker2StringResources.настройки_источника;
            this.iEditResource.Id = 0;
            this.iEditResource.ImageOptions.ImageIndex = 9;
            this.iEditResource.Name = "iEditResource";
            this.iEditResource.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PopupItemEditItemClick);
            // 
            // iToBlackList
            // 
            this.iToBlackList.Caption = ProxyChecker2StringResources.добавить_в_чрный_список;
            this.iToBlackList.Id = 15;
            this.iToBlackList.ImageOptions.SvgImage = global::ProxyChecker2.Properties.Resources.BlackList1SVG_16x16;
            this.iToBlackList.Name = "iToBlackList";
            this.iToBlackList.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.IToBlackList_ItemClick);
            // 
            // iEnableResource
            // 
            this.iEnableResource.Caption = ProxyChecker2StringResources.включить;
            this.iEnableResource.Id = 9;
            this.iEnableResource.ImageOptions.ImageIndex = 4;
            this.iEnableResource.Name = "iEnableResource";
            // 
            // iDisableResource
            // 
            this.iDisableResource.Caption = ProxyChecker2StringResources.выключить;
            this.iDisableResource.Id = 10;
            this.iDisableResource.ImageOptions.ImageIndex = 5;
            this.iDisableResource.Name = "iDisableResource";
            // 
            // iDeleteResource
            // 
            this.iDeleteResource.Caption = ProxyChecker2StringResources.удалить;
            this.iDeleteResource.Id = 1;
            this.iDeleteResource.ImageOptions.ImageIndex = 7;
            this.iDeleteResource.Name = "iDeleteResource";
            this.iDeleteResource.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PopupItemDeleteItemClick);
            // 
            // barManager
            // 
            this.barManager.Controller = this.barAndDockingController;
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Images = this.icMenu;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.iEditResource,
            this.iDeleteResource,
            this.popupItemForceDownload,
            this.barLargeButtonItem1,
            this.iShowResource,
            this.iCheckNow,
            this.barStaticItem1,
            this.barStaticItem2,
            this.iLoadProxies,
            this.iEnableResource,
            this.iDisableResource,
            this.barButtonItem3,
            this.barStaticItem3,
            this.iCheckNowAlive,
            this.barButtonItem1,
            this.iToBlackList});
            this.barManager.MaxItemId = 16;
            // 
            // barAndDockingController
            // 
            this.barAndDockingController.PropertiesBar.AllowLinkLighting = false;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(1, 1);
            this.barDockControlTop.Manager = this.barManager;
            this.barDockControlTop.Size = new System.Drawing.Size(846, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(1, 508);
            this.barDockControlBottom.Manager = this.barManager;
            this.barDockControlBottom.Size = new System.Drawing.Size(846, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(1, 1);
            this.barDockControlLeft.Manager = this.barManager;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 507);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(847, 1);
            this.barDockControlRight.Manager = this.barManager;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 507);
            // 
            // icMenu
            // 
            this.icMenu.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icMenu.ImageStream")));
            this.icMenu.Images.SetKeyName(0, "1405970130_book-open-list.png");
            this.icMenu.Images.SetKeyName(1, "1434047573_download.png");
            this.icMenu.Images.SetKeyName(2, "1434047619_download.png");
            this.icMenu.Images.SetKeyName(3, "1434047622_tick.png");
            this.icMenu.Images.SetKeyName(4, "1434051268_checkbox_yes.png");
            this.icMenu.Images.SetKeyName(5, "1434051269_checkbox_no.png");
            this.icMenu.Images.SetKeyName(6, "1434052171_page_white_edit.png");
            this.icMenu.Images.SetKeyName(7, "1434052387_page_white_delete.png");
            this.icMenu.Images.SetKeyName(8, "1435769054_page_refresh.png");
            this.icMenu.Images.SetKeyName(9, "1435768761_page_white_gear.png");
            this.icMenu.Images.SetKeyName(10, "1435774276_note.png");
            // 
            // barLargeButtonItem1
            // 
            this.barLargeButtonItem1.Caption = "barLargeButtonItem1";
            this.barLargeButtonItem1.Id = 3;
            this.barLargeButtonItem1.Name = "barLargeButtonItem1";
            // 
            // barButtonItem3
            // 
            this.barButtonItem3.Caption = "barButtonItem3";
            this.barButtonItem3.Id = 11;
            this.barButtonItem3.Name = "barButtonItem3";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tManualLoad, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tStatusBar, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.gridControl1, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.tManualCheck, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(846, 507);
            this.tableLayoutPanel1.TabIndex = 6;
            // 
            // tManualLoad
            // 
            this.tManualLoad.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tManualLoad.ColumnCount = 4;
            this.tManualLoad.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tManualLoad.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tManualLoad.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tManualLoad.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tManualLoad.Controls.Add(this.lWaitingLoadNote, 0, 0);
            this.tManualLoad.Controls.Add(this.labelControl3, 0, 0);
            this.tManualLoad.Controls.Add(this.bAbortManualLoad, 3, 0);
            this.tManualLoad.Controls.Add(this.pbLoadProgress, 2, 0);
            this.tManualLoad.Location = new System.Drawing.Point(3, 27);
            this.tManualLoad.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.tManualLoad.Name = "tManualLoad";
            this.tManualLoad.RowCount = 1;
            this.tManualLoad.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tManualLoad.Size = new System.Drawing.Size(840, 28);
            this.tManualLoad.TabIndex = 11;
            this.tManualLoad.Visible = false;
            // 
            // lWaitingLoadNote
            // 
            this.lWaitingLoadNote.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lWaitingLoadNote.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lWaitingLoadNote.Appearance.Options.UseFont = true;
            this.lWaitingLoadNote.Location = new System.Drawing.Point(133, 7);
            this.lWaitingLoadNote.Name = "lWaitingLoadNote";
            this.lWaitingLoadNote.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lWaitingLoadNote.Size = new System.Drawing.Size(141, 14);
            this.lWaitingLoadNote.TabIndex = 6;
            this.lWaitingLoadNote.Text = ProxyChecker2StringResources.подготовка_к_загрузке;
            this.lWaitingLoadNote.Visible = false;
            // 
            // labelControl3
            // 
            this.labelControl3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.labelControl3.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelControl3.Appearance.Options.UseFont = true;
            this.labelControl3.Location = new System.Drawing.Point(3, 7);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.labelControl3.Size = new System.Drawing.Size(124, 14);
            this.labelControl3.TabIndex = 5;
            this.labelControl3.Text = ProxyChecker2StringResources.загрузка_источниковca703bb4_9e04_430f_b688_f6bd8e721bbc;
            // 
            // bAbortManualLoad
            // 
            this.bAbortManualLoad.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.bAbortManualLoad.Location = new System.Drawing.Point(757, 4);
            this.bAbortManualLoad.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            this.bAbortManualLoad.Name = "bAbortManualLoad";
            this.bAbortManualLoad.Size = new System.Drawing.Size(80, 21);
            this.bAbortManualLoad.TabIndex = 7;
            this.bAbortManualLoad.Text = ProxyChecker2StringResources.отмена;
            this.bAbortManualLoad.ToolTip = ProxyChecker2StringResources.перейти_к_настройке_правил;
            this.bAbortManualLoad.Click += new System.EventHandler(this.BAbortManualLoad_Click);
            // 
            // pbLoadProgress
            // 
            this.pbLoadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pbLoadProgress.EditValue = 70;
            this.pbLoadProgress.Location = new System.Drawing.Point(280, 5);
            this.pbLoadProgress.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            this.pbLoadProgress.MenuManager = this.barManager;
            this.pbLoadProgress.Name = "pbLoadProgress";
            this.pbLoadProgress.Properties.LookAndFeel.SkinName = "Office 2010 Blue";
            this.pbLoadProgress.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pbLoadProgress.Properties.Maximum = 1000;
            this.pbLoadProgress.Properties.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Solid;
            this.pbLoadProgress.Properties.ShowTitle = true;
            this.pbLoadProgress.Properties.Step = 1;
            this.pbLoadProgress.Size = new System.Drawing.Size(471, 19);
            this.pbLoadProgress.TabIndex = 8;
            // 
            // tStatusBar
            // 
            this.tStatusBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tStatusBar.ColumnCount = 6;
            this.tStatusBar.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tStatusBar.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tStatusBar.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tStatusBar.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tStatusBar.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tStatusBar.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tStatusBar.Controls.Add(this.labelControl1, 2, 0);
            this.tStatusBar.Controls.Add(this.labelControl5, 0, 0);
            this.tStatusBar.Controls.Add(this.lResourcesCount, 1, 0);
            this.tStatusBar.Controls.Add(this.cbLoad, 3, 0);
            this.tStatusBar.Controls.Add(this.cbCheck, 5, 0);
            this.tStatusBar.Controls.Add(this.cbAutosearch, 4, 0);
            this.tStatusBar.Location = new System.Drawing.Point(0, 0);
            this.tStatusBar.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.tStatusBar.Name = "tStatusBar";
            this.tStatusBar.RowCount = 1;
            this.tStatusBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tStatusBar.Size = new System.Drawing.Size(846, 24);
            this.tStatusBar.TabIndex = 1;
            this.tStatusBar.Visible = false;
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Location = new System.Drawing.Point(436, 4);
            this.labelControl1.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(89, 16);
            this.labelControl1.TabIndex = 11;
            this.labelControl1.Text = ProxyChecker2StringResources.авторежимa6d66208_d036_492d_bd3a_3f4099104298;
            // 
            // labelControl5
            // 
            this.labelControl5.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelControl5.Appearance.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelControl5.Appearance.Options.UseFont = true;
            this.labelControl5.Location = new System.Drawing.Point(10, 4);
            this.labelControl5.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(78, 16);
            this.labelControl5.TabIndex = 4;
            this.labelControl5.Text = ProxyChecker2StringResources.источники0e81e89c_c554_4db3_8c7b_ed9b1a6e16cb;
            // 
            // lResourcesCount
            // 
            this.lResourcesCount.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lResourcesCount.Appearance.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lResourcesCount.Appearance.Options.UseFont = true;
            this.lResourcesCount.Location = new System.Drawing.Point(94, 4);
            this.lResourcesCount.Name = "lResourcesCount";
            this.lResourcesCount.Size = new System.Drawing.Size(8, 16);
            this.lResourcesCount.TabIndex = 0;
            this.lResourcesCount.Text = "0";
            // 
            // cbLoad
            // 
            this.cbLoad.AllowFocus = false;
            this.cbLoad.ImageOptions.SvgImage = global::ProxyChecker2.Properties.Resources.DownloadSVG_16x16;
            this.cbLoad.Location = new System.Drawing.Point(531, 2);
            this.cbLoad.Margin = new System.Windows.Forms.Padding(3, 2, 3, 1);
            this.cbLoad.Name = "cbLoad";
            this.cbLoad.Size = new System.Drawing.Size(100, 21);
            this.cbLoad.TabIndex = 12;
            this.cbLoad.Text = ProxyChecker2StringResources.загрузка;
            this.cbLoad.ToolTip = ProxyChecker2StringResources.включить_автоматическую_загрузку_;
            // 
            // cbCheck
            // 
            this.cbCheck.AllowFocus = false;
            this.cbCheck.ImageOptions.SvgImage = global::ProxyChecker2.Properties.Resources.CheckSVG_16x16;
            this.cbCheck.Location = new System.Drawing.Point(743, 2);
            this.cbCheck.Margin = new System.Windows.Forms.Padding(3, 2, 3, 1);
            this.cbCheck.Name = "cbCheck";
            this.cbCheck.Size = new System.Drawing.Size(100, 21);
            this.cbCheck.TabIndex = 13;
            this.cbCheck.Text = ProxyChecker2StringResources.проверка;
            this.cbCheck.ToolTip = ProxyChecker2StringResources.включить_автоматическую_проверку_;
            // 
            // cbAutosearch
            // 
            this.cbAutosearch.AllowFocus = false;
            this.cbAutosearch.ImageOptions.SvgImage = global::ProxyChecker2.Properties.Resources.SearchSVG_16x16;
            this.cbAutosearch.Location = new System.Drawing.Point(637, 2);
            this.cbAutosearch.Margin = new System.Windows.Forms.Padding(3, 2, 3, 1);
            this.cbAutosearch.Name = "cbAutosearch";
            this.cbAutosearch.Size = new System.Drawing.Size(100, 21);
            this.cbAutosearch.TabIndex = 14;
            this.cbAutosearch.Text = ProxyChecker2StringResources.автопоиск;
            this.cbAutosearch.ToolTip = ProxyChecker2StringResources.включает_автоматический_поиск_в_и;
            // 
            // tManualCheck
            // 
            this.tManualCheck.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tManualCheck.ColumnCount = 4;
            this.tManualCheck.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tManualCheck.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tManualCheck.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tManualCheck.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tManualCheck.Controls.Add(this.lWaitingCheckNote, 0, 0);
            this.tManualCheck.Controls.Add(this.lResourceRuleTitle, 0, 0);
            this.tManualCheck.Controls.Add(this.bAbortManualCheck, 3, 0);
            this.tManualCheck.Controls.Add(this.pbCheckProgress, 2, 0);
            this.tManualCheck.Location = new System.Drawing.Point(3, 58);
            this.tManualCheck.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.tManualCheck.Name = "tManualCheck";
            this.tManualCheck.RowCount = 1;
            this.tManualCheck.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tManualCheck.Size = new System.Drawing.Size(840, 28);
            this.tManualCheck.TabIndex = 2;
            this.tManualCheck.Visible = false;
            // 
            // lWaitingCheckNote
            // 
            this.lWaitingCheckNote.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lWaitingCheckNote.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lWaitingCheckNote.Appearance.Options.UseFont = true;
            this.lWaitingCheckNote.Location = new System.Drawing.Point(114, 7);
            this.lWaitingCheckNote.Name = "lWaitingCheckNote";
            this.lWaitingCheckNote.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lWaitingCheckNote.Size = new System.Drawing.Size(148, 14);
            this.lWaitingCheckNote.TabIndex = 6;
            this.lWaitingCheckNote.Text = ProxyChecker2StringResources.подготовка_к_проверке;
            this.lWaitingCheckNote.Visible = false;
            // 
            // lResourceRuleTitle
            // 
            this.lResourceRuleTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lResourceRuleTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lResourceRuleTitle.Appearance.Options.UseFont = true;
            this.lResourceRuleTitle.Location = new System.Drawing.Point(3, 7);
            this.lResourceRuleTitle.Name = "lResourceRuleTitle";
            this.lResourceRuleTitle.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lResourceRuleTitle.Size = new System.Drawing.Size(105, 14);
            this.lResourceRuleTitle.TabIndex = 5;
            this.lResourceRuleTitle.Text = ProxyChecker2StringResources.проверка_проксиe261d7e6_6ff0_4a1b_9077_06c35bcc4190;
            // 
            // bAbortManualCheck
            // 
            this.bAbortManualCheck.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.bAbortManualCheck.Location = new System.Drawing.Point(757, 4);
            this.bAbortManualCheck.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            this.bAbortManualCheck.Name = "bAbortManualCheck";
            this.bAbortManualCheck.Size = new System.Drawing.Size(80, 21);
            this.bAbortManualCheck.TabIndex = 7;
            this.bAbortManualCheck.Text = ProxyChecker2StringResources.отмена;
            this.bAbortManualCheck.ToolTip = ProxyChecker2StringResources.перейти_к_настройке_правил;
            this.bAbortManualCheck.Click += new System.EventHandler(this.BCancelManualMode_Click);
            // 
            // pbCheckProgress
            // 
            this.pbCheckProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pbCheckProgress.EditValue = 70;
            this.pbCheckProgress.Location = new System.Drawing.Point(268, 5);
            this.pbCheckProgress.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            this.pbCheckProgress.MenuManager = this.barManager;
            this.pbCheckProgress.Name = "pbCheckProgress";
            this.pbCheckProgress.Properties.LookAndFeel.SkinName = "Office 2010 Blue";
            this.pbCheckProgress.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pbCheckProgress.Properties.Maximum = 1000;
            this.pbCheckProgress.Properties.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Solid;
            this.pbCheckProgress.Properties.ShowTitle = true;
            this.pbCheckProgress.Properties.StartColor = System.Drawing.Color.WhiteSmoke;
            this.pbCheckProgress.Properties.Step = 1;
            this.pbCheckProgress.Size = new System.Drawing.Size(483, 19);
            this.pbCheckProgress.TabIndex = 8;
            // 
            // timerCheckProgress
            // 
            this.timerCheckProgress.Interval = 20;
            this.timerCheckProgress.Tick += new System.EventHandler(this.TimerProgress_Tick);
            // 
            // timerLoadProgress
            // 
            this.timerLoadProgress.Interval = 20;
            this.timerLoadProgress.Tick += new System.EventHandler(this.TimerLoadProgress_Tick);
            // 
            // ResourceGridControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "ResourceGridControl";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(848, 509);
            this.Load += new System.EventHandler(this.ResourceGridControlLoad);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditUseRes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IsFileICB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.icResTypeSVG)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.testICB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.testImgs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ratingICB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.icRating)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.headerImgs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stateICB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lastStateICB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.icStatusSVG)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemHyperLinkEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lastStateImgs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.icMenu)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tManualLoad.ResumeLayout(false);
            this.tManualLoad.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLoadProgress.Properties)).EndInit();
            this.tStatusBar.ResumeLayout(false);
            this.tStatusBar.PerformLayout();
            this.tManualCheck.ResumeLayout(false);
            this.tManualCheck.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbCheckProgress.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #region Auxiliary Classes

        /// <summary>
        /// Carries one int. SelectedChanged uses it for the number of selected grid rows.
        /// </summary>
        public class IntEventArgs : EventArgs
        {
            #region Constructors

            public IntEventArgs(int value)
            {
                Value = value;
            }

            #endregion

            #region Instance Properties

            public int Value { get; set; }

            #endregion
        }

        //Событие для показа рабочих прокси источника
        public class ShowAliveProxiesEventArgs : EventArgs
        {
            #region Instance Properties

            /// <summary>
            /// The one resource whose alive-count cell was clicked, set by GridView1MouseUp.
            /// </summary>
            public Resource Resource { get; set; }

            #endregion
        }
        #endregion
    }
}
