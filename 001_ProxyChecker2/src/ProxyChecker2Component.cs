/*
 * Runs the main ribbon window of the proxy checker, or lends its parts to a host window. Each
 * ribbon page maps to one of seven content controls, which ShowPanel swaps into panelMain. Paired
 * switches on the management and resources controls are kept equal to each other and to
 * GlobalManager.PCSettings, with _ignoreEvents blocking echo events while one handler updates the
 * others. A 50 ms UI timer refreshes counters, status bar text and grids, and a 5 s thread-pool
 * timer runs the proxy provider's tasks. Once the window handle exists, proxy-service DLLs beside
 * the executable are registered as resources. On close or dispose, data is saved, the managers are
 * stopped and the process is killed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Global.SpecialForms;
using Global.IE;
using NLog;
using ProxyChecker2.Design.Controls;
using ProxyChecker2.Design.Diagram;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Design.Wizards;
using ProxyChecker2.ProxyResources;
using ProxyChecker2.Properties;
using ProxyChecker2.Managers;
using ProxyChecker2.Configuration;
using CommonTypes;
using Global;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars;
using CyneRex.UniPacker;
using ProxyChecker2.TestSystem;
using CyneRex.ProductAuth.Availability;
using System.Timers;
using StringRes = ProxyChecker2.Properties.ProxyChecker2StringResources;

namespace ProxyChecker2
{
    public class ProxyChecker2Component : RibbonForm
    {
        /// <summary>
        /// One logger for the class, used for trace and debug output from the timers, dispose and
        /// service discovery.
        /// </summary>
        private static readonly Logger _log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Counts TimerTick calls; TimerTick uses its remainders to run some work every 20 or 40
        /// ticks instead of on every tick.
        /// </summary>
        private long _timerIndex;
        /// <summary>
        /// Lock that TimerTick holds for its whole body, so two ticks never run their refresh work
        /// at the same time.
        /// </summary>
        private readonly object _timerSync = new object();
        /// <summary>
        /// The seven content controls are created once and reused; ShowPanel only moves them in and
        /// out of panelMain, so each keeps its state between page switches.
        /// </summary>
        private readonly ManagementControl _managementControl = new ManagementControl();
        private readonly ResourceGridControl _resourcesControl = new ResourceGridControl();
        private readonly FiltersControl _filtersControl = new FiltersControl();
        private readonly RulesControl _rulesControl = new RulesControl();
        private readonly ProxyControl _proxyControl = new ProxyControl();
        private readonly StatsControl _statsControl = new StatsControl();
        private readonly OutputControl _outputControl = new OutputControl();
        /// <summary>
        /// One blacklist editor reused for every opening; IResourceBlackList_ItemClick fills its
        /// Values before it is shown and resets them afterwards.
        /// </summary>
        private readonly EditBlackListForm _editBlackListForm = new EditBlackListForm();
        /// <summary>
        /// Set while a handler copies a switch value to its twin controls and to the settings; the
        /// CheckedChanged handlers return at once while it is set, so the copies do not start a
        /// chain of handlers.
        /// </summary>
        private bool _ignoreEvents;
        /// <summary>
        /// The last page passed to ShowPanel, GetControlByPageName or ShowPanelForPoster; TimerTick
        /// refreshes the resources grid only while this is the resources page.
        /// </summary>
        private RibbonPage _selectedPage;
        private PanelControl _contentPanelControl = new PanelControl();
        private Form _contentFormControl = new Form();
        private bool _isFullZPC;
        private bool _isManualLoad;
        private bool _isManualChecking;
        /// <summary>
        /// Set by TimerTick when the packer's sequential error count reaches 3, and cleared on a
        /// later check that finds fewer errors.
        /// </summary>
        private bool _connectionToTheServerTerminated;
        /// <summary>
        /// Thread-pool timer that calls ProxiesProvider.ExecuteTasks every 5000 ms, independent of
        /// the UI timer.
        /// </summary>
        private System.Timers.Timer _proxyProviderTimer;
        /// <summary>
        /// Holds one slot, so a provider run that takes longer than 5 s makes the next Elapsed call
        /// skip rather than run in parallel.
        /// </summary>
        SemaphoreSlim _proxyProviderTimerSync = new SemaphoreSlim(1, 1);

        private System.ComponentModel.IContainer components;
        private OpenFileDialog openFileDialog;
        private System.Windows.Forms.Timer timerMain;
        private RibbonControl ribbonControl1;
        private RibbonPage pageMain;
        private RibbonPage pageResources;
        private RibbonPage pageFilters;
        private RibbonPage pageRules;
        private RibbonPage pageProxies;
        private BarButtonItem buttonResourceHelper;
        private BarButtonItem buttonResourceAdd;
        private BarButtonItem buttonResourceEdit;
        private BarButtonItem buttonResourceRemove;
        private RibbonPageGroup pageGroupTable;
        private BarButtonItem buttonResourcesSave;
        private BarButtonItem buttonFullStart;
        private BarButtonItem buttonFullStop;
        private RibbonPageGroup pageGroupState;
        private BarButtonItem buttonFilterNew;
        private BarButtonItem buttonFilterSave;
        private BarButtonItem buttonFilterClear;
        private BarButtonItem buttonFilterListLoad;
        private BarButtonItem buttonFilterListDelete;
        private RibbonPageGroup ribbonPageGroup1;
        private RibbonPageGroup ribbonPageGroup2;
        private RibbonPage pageStats;
        private BarButtonItem buttonRuleNew;
        private BarButtonItem buttonRuleSave;
        private BarButtonItem buttonRuleClear;
        private BarButtonItem buttonRuleListLoad;
        private BarButtonItem buttonRuleListDelete;
        private RibbonPageGroup ribbonPageGroup3;
        private RibbonPageGroup ribbonPageGroup4;
        private SaveFileDialog saveFileDialog;
        private BarButtonItem barButtonStart;
        private BarButtonItem barButtonStop;
        private BarButtonItem buttonHelp;
        private RibbonPageGroup pageGroupHelp;
        private RibbonPage pageOutput;
        private BarButtonItem buttonOutputTaskNew;
        private BarButtonItem buttonOutputTaskEdit;
        private BarButtonItem buttonOutputTaskDelete;
        private RibbonPageGroup ribbonPageGroup5;
        private BarButtonItem buttonProxySave;
        private RibbonPageGroup ribbonPageGroup6;
        private BarManager barManager1;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem buttonResourceRegExps;
        private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar repositoryItemProgressBar1;
        private BarButtonItem buttonNetworkMonitor;
        private BarButtonItem barButtonNetworkMonitor;
        private BarEditItem barChannelTest;
        private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar repositoryItemProgressBar2;
        private RibbonStatusBar ribbonStatusBar1;
        private Bar bar1;
        private BarButtonItem barLabelAlarm;
        private BarStaticItem barLabelConnect;
        private BarStaticItem barLabelResources;
        private BarStaticItem barLabelProxies;
        private PanelControl panelMain;
        private NotifyIcon notifyIcon1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem tsStart;
        private ToolStripMenuItem tsStop;
        private BarButtonItem buttonResourceDeleteProxies;
        private BarButtonItem buttonProxiesDeleteAlive;
        private BarCheckItem checkResourceAutoAdd;
        private BarCheckItem barCheckItem1;
        private BarCheckItem iProxyDemoRules;
        private BarCheckItem iProxyShowRating;
        private RibbonPageGroup ribbonPageGroup8;
        private BarCheckItem iProxyShowAdd;
        private BarButtonItem bAddProxies;
        private BarButtonItem bCheckNow;
        private RibbonPageGroup ribbonPageGroup9;
        private BarCheckItem buttonFilters;
        private BarCheckItem buttonRules;
        private BarButtonItem bLoadNow;
        private RibbonPageGroup ribbonPageGroup11;
        private ProxyCheckerSettingsControl proxyCheckerSettingsControl1;
        private BackstageViewControl backstageViewControl1;
        private BackstageViewClientControl backstageViewClientControl1;
        private BackstageViewTabItem backstageViewTabItem2;
        private BackstageViewClientControl backstageViewClientControl2;
        private BackstageViewTabItem backstageViewTabItem1;
        private TableLayoutPanel tableLayoutPanel1;
        private LabelControl labelControl2;
        private CheckEdit ceIsMinimizeToTray;
        private CheckEdit ceIsDiasebleErrorReports;
        private LabelControl labelControl1;
        private BarButtonItem buttonProxyCopy;
        private BarCheckItem iResourceDownloadParams;
        private BarButtonItem iResourceExpand;
        private BarButtonItem iResourceCollapse;
        private BarButtonItem bCheckNowAlive;
        private BarCheckItem iResourceIsShowStatusBar;
        private BarButtonItem iRulesRestoreDefault;
        private BarButtonItem iResourceBlackList;
        private BarButtonItem iAwmProxy;
        private RibbonPageGroup ribbonPageGroupAwm;

        /// <summary>
        /// Set to this window at the end of the constructor, so other code can reach the last
        /// constructed instance.
        /// </summary>
        public static Form MainForm { get; private set; }

        /// <summary>
        /// When a host sets this, page-navigation handlers select pages on the host's ribbon
        /// instead of ribbonControl1; null means the window shows its own ribbon.
        /// </summary>
        public RibbonControl ParentRibbon { get; set; }

        /// <summary>
        /// Short form for the shared settings object; reading it each time gives whatever object
        /// GlobalManager holds at that moment.
        /// </summary>
        private Configuration.ProxyCheckerSettings PSet { get { return GlobalManager.PCSettings; } }

        /// <summary>
        /// Sealed, so the Text assignments made from the constructor through InitTitles and
        /// InitializeComponent cannot reach an override in a derived class.
        /// </summary>
        public sealed override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        /// <summary>
        /// Raised with null sender and arguments when the availability check in
        /// CheckProxyCheckerAvailability succeeds.
        /// </summary>
        public event EventHandler HasFullProxyChecker;

        /// <summary>
        /// isPanel true means the component is embedded in another window; then the current
        /// thread's priority is left untouched.
        /// </summary>
        public ProxyChecker2Component(bool isPanel = false)
        {
            // Priority is raised to Highest first; the setting read below may lower it, and a
            // value other than 0 or 1 leaves it at Highest.
            if (!isPanel)
                Thread.CurrentThread.Priority = ThreadPriority.Highest;

            // Creates the Settings and Data folders before the designer code and the managers
            // start, so later loads and saves find them.
            CheckWorkDirectories();
            InitializeComponent();
            InitTitles();

            // Filters and Rules pages start hidden; the buttonFilters and buttonRules check items
            // show them on demand.
            pageFilters.Visible = false;
            pageRules.Visible = false;

            if (!isPanel)
            {
                // Setting value 0 lowers the thread to Normal and 1 to AboveNormal; for example a
                // stored 2 falls through the switch and keeps Highest.
                switch (Global.GlobalSettings.Settings.ReadSetting<int>("ZenviRex", "Threads", "ThreadPriority", 0, false))
                {
                    case 0:
                        Thread.CurrentThread.Priority = ThreadPriority.Normal;
                        break;
                    case 1:
                        Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
                        break;
                }
            }

            // Fill docking lets whichever control ShowPanel adds take all of panelMain; it is
            // skipped while the designer hosts the form.
            if (!DesignMode)
            {
                _managementControl.Dock = DockStyle.Fill;
                _resourcesControl.Dock = DockStyle.Fill;
                _filtersControl.Dock = DockStyle.Fill;
                _rulesControl.Dock = DockStyle.Fill;
                _proxyControl.Dock = DockStyle.Fill;
                _statsControl.Dock = DockStyle.Fill;
                _outputControl.Dock = DockStyle.Fill;
            }

            ribbonPageGroup6.Visible = true;
            buttonProxySave.Visibility = BarItemVisibility.Always;

            pageOutput.Visible = true;
            pageStats.Visible = false;

            // From here on every page change on ribbonControl1 swaps the panel content; the
            // explicit call below fills the panel for the initial page.
            ribbonControl1.SelectedPageChanged += delegate { ShowPanel(ribbonControl1.SelectedPage); };
            panelMain.Dock = DockStyle.Fill;
            ShowPanel(pageMain);

            // Managers and output tasks are started before the resource queue is loaded and the UI
            // timer starts, so the first ticks already find running managers.
            GlobalManager.Start();
            GlobalManager.StartOutputTasks();

            iResourceIsShowStatusBar.Checked = GlobalManager.PCSettings.IsShowStatusBarInResourcesControl;

            // Either autoload switch enables or disables both autosearch switches: with autoload
            // off, auto-search cannot be toggled on either control.
            List<CheckButton> checkButtons = new List<CheckButton> { _managementControl.cbAutoload, _resourcesControl.cbLoad, };
            checkButtons.ForEach(cb => cb.CheckedChanged += delegate
            {
                _resourcesControl.cbAutosearch.Enabled = _managementControl.cbAutosearch.Enabled = cb.Checked;
            });
            // The clear switch starts unchecked and disabled, so CbClear_Click only runs if other
            // code enables it.
            _managementControl.cbClear.Checked = false;
            _managementControl.cbClear.Enabled = false;

            // Ribbon and control events are wired only after the controls and managers exist,
            // because several handlers read from them at once.
            BindButtons();

            GlobalManager.RQManager.Load();
            timerMain.Start();
            // Each editor is tied to its own manager: filters edit the pre-filter manager, rules
            // the post-filter manager.
            _filtersControl.BindToManager(GlobalManager.PreFilterManager);
            _rulesControl.BindToManager(GlobalManager.PostFilterManager);
            checkResourceAutoAdd.Checked = false;
            // Start buttons begin disabled; TimerTick also disables them when the server error
            // count reaches 3.
            AllowUIControls(false);
            MainForm = this;

            if (Variables.IsTestSystem)
            {
                // In test-system mode the service is initialised and every settings change it
                // reports is marshalled back to the UI thread with BeginInvoke before ShowSettings
                // updates the controls.
                ProxyCheckerService.Instance.Init();
                ProxyCheckerService.OnSettingChange += delegate { BeginInvoke(new Action(ShowSettings)); };
            }

            buttonProxyCopy.Visibility = buttonProxySave.Visibility = BarItemVisibility.Always;

            // Runs after BindButtons, under _ignoreEvents, so loading the saved switch states does
            // not write them back through the sync handlers.
            ShowSettings();

            ceIsMinimizeToTray.Checked = PSet.IsMinimazeToTray;
            // The box is checked when the current reporting status is Disabled; its change handler
            // below turns reporting on or off to match.
            ceIsDiasebleErrorReports.Checked = Preparing.ManageErrorReporting(ActionType.GetCurStatus) == Condition.Disabled;

            // Handlers are attached after the initial values are set, so filling the boxes does
            // not write the same values straight back.
            ceIsMinimizeToTray.CheckedChanged += CeIsMinimizeToTray_CheckedChanged;
            ceIsDiasebleErrorReports.CheckedChanged += CeErrorReports_CheckedChanged;

            _resourcesControl.ShowAliveProxies += ResourcesControl_ShowAliveProxies;
            Load += ProxyChecker2Component_Load;
            Shown += ProxyChecker2Component_Shown;
            GlobalManager.PCManager.ManualCheckingProgressInfo += PCManager_ManualCheckingProgressInfo;
            GlobalManager.RQManager.ManualLoadProgress += RQManager_ManualLoadProgress;

            // Service discovery waits for the window handle, because it resumes on the UI thread
            // after its background scan finishes.
            HandleCreated += OnHandleCreated;

            // Interval is in milliseconds: 5000 gives one ExecuteTasks attempt every 5 s on a
            // thread-pool thread.
            _proxyProviderTimer = new System.Timers.Timer(5000);
            _proxyProviderTimer.Elapsed += ProxyProviderTimer_Elapsed;
            _proxyProviderTimer.Start();
        }

        /// <summary>
        /// Shows the saved switches, their labels and the thread counts: at start, and again when the
        /// test service changes the settings. _ignoreEvents keeps the sync handlers out, as in
        /// ButtonFullStartItemClick.
        /// </summary>
        private void ShowSettings()
        {
            _ignoreEvents = true;
            _managementControl.cbAutoload.Checked = _resourcesControl.cbLoad.Checked = GlobalManager.PCSettings.AutoLoadChecked;
            _managementControl.cbCheck.Checked = _resourcesControl.cbCheck.Checked = GlobalManager.PCSettings.AutoCheckChecked;
            _managementControl.UpdateLabels();
            _ignoreEvents = false;
            proxyCheckerSettingsControl1.Init();
        }

        /// <summary>
        /// Stores the tray choice straight into the shared settings; ProxyChecker2ComponentResize
        /// and NotifyIcon1MouseClick read it on each event.
        /// </summary>
        private void CeIsMinimizeToTray_CheckedChanged(object sender, EventArgs e)
        {
            PSet.IsMinimazeToTray = ceIsMinimizeToTray.Checked;
        }

        /// <summary>
        /// A checked box means reporting is turned off; unchecking turns it back on.
        /// </summary>
        private void CeErrorReports_CheckedChanged(object sender, EventArgs e)
        {
            Preparing.ManageErrorReporting(ceIsDiasebleErrorReports.Checked ? ActionType.Disable : ActionType.Enable);
        }

        /// <summary>
        /// Filters the proxy control to the resource from the event, then switches to the proxies
        /// page on the host ribbon if there is one, otherwise on the own ribbon.
        /// </summary>
        private void ResourcesControl_ShowAliveProxies(object sender, ResourceGridControl.ShowAliveProxiesEventArgs e)
        {
            _proxyControl.ShowResourceRule(e.Resource);
            if (ParentRibbon != null)
                ParentRibbon.SelectedPage = pageProxies;
            else
                ribbonControl1.SelectedPage = pageProxies;
        }

        /// <summary>
        /// Repeats the resources refresh and expand from Load, then closes the start-up splash if
        /// the program created one.
        /// </summary>
        private void ProxyChecker2Component_Shown(object sender, EventArgs e)
        {
            _resourcesControl.Refresh();
            _resourcesControl.RefreshData();
            // Null arguments are passed because the expand handler is called directly here, not
            // from a ribbon click.
            _resourcesControl.IResourceExpand_ItemClick(null, null);

            if (Program.SplashF != null)
                Global.SpecialForms.Splash.SplashForm.Hide();
        }

        /// <summary>
        /// Refreshes the resources grid and expands its rows before the window first appears.
        /// </summary>
        private void ProxyChecker2Component_Load(object sender, EventArgs e)
        {
            _resourcesControl.Refresh();
            _resourcesControl.RefreshData();
            _resourcesControl.IResourceExpand_ItemClick(null, null);
        }

        /// <summary>
        /// Waits 5 s on the calling thread before asking the availability service, and raises
        /// HasFullProxyChecker only on a positive answer.
        /// </summary>
        private void CheckProxyCheckerAvailability()
        {
            Thread.Sleep(5000);

            if (ProxyCheckerAvailability.Instance.CheckProxyCheckerAvailability())
            {
                HasFullProxyChecker?.Invoke(null, null);
            }
        }

        private void ProxyChecker2Component_HasFullProxyChecker(object sender, EventArgs e)
        {
        }

        private void Cb_CheckedChanged(object sender, EventArgs e)
        {
            CheckButton b = (CheckButton)sender;
            b.LookAndFeel.UseDefaultLookAndFeel = !b.Checked;
        }

        /// <summary>
        /// Appends the executing assembly's version to the caption set by the designer.
        /// </summary>
        private void InitTitles()
        {
            Text = string.Format("{0} Demo v{1} by vendor.example", Text, Assembly.GetExecutingAssembly().GetName().Version);
        }

        /// <summary>
        /// AppPath is joined to the folder names with no separator, so it must already end with
        /// one; for example a path ending in a backslash gives its Settings subfolder.
        /// </summary>
        private static void CheckWorkDirectories()
        {
            try
            {
                if (!Directory.Exists(GlobalManager.AppPath + "Settings"))
                    Directory.CreateDirectory(GlobalManager.AppPath + "Settings");

                if (!Directory.Exists(GlobalManager.AppPath + "Data"))
                    Directory.CreateDirectory(GlobalManager.AppPath + "Data");
            }
            catch (Exception)
            {
                // Any failure to create the folders is reported in a message box and start-up
                // continues.
                XtraMessageBox.Show(StringRes.нет_доступа_к_директории_программ,
                                    StringRes.ошибка, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Several pairs of items share one handler: the ribbon and quick-toolbar start buttons,
        /// the two stop buttons and the two network-monitor buttons.
        /// </summary>
        private void BindButtons()
        {
            barButtonStart.ItemClick += ButtonFullStartItemClick;
            buttonFullStart.ItemClick += ButtonFullStartItemClick;
            barButtonStop.ItemClick += ButtonFullStopItemClick;
            buttonFullStop.ItemClick += ButtonFullStopItemClick;
            buttonHelp.ItemClick += ButtonHelp_ItemClick;
            buttonNetworkMonitor.ItemClick += ButtonNetworkMonitor_ItemClick;
            barButtonNetworkMonitor.ItemClick += ButtonNetworkMonitor_ItemClick;

            buttonResourceHelper.ItemClick += ButtonResourceHelperItemClick;
            buttonResourceAdd.ItemClick += ButtonResourceAddItemClick;
            bAddProxies.ItemClick += BAddProxies_ItemClick;
            bCheckNow.ItemClick += BCheckNow_ItemClick;
            buttonResourceEdit.ItemClick += ButtonResourceEditItemClick;
            buttonResourceRemove.ItemClick += ButtonResourceRemoveItemClick;
            buttonResourcesSave.ItemClick += ButtonResourcesSaveItemClick;
            iResourceDownloadParams.CheckedChanged += IResourceDownloadParams_CheckedChanged;
            // Expand and collapse go straight to the resources control's own handlers, with no
            // code of this class in between.
            iResourceCollapse.ItemClick += _resourcesControl.IResourceCollapse_ItemClick;
            iResourceExpand.ItemClick += _resourcesControl.IResourceExpand_ItemClick;

            buttonFilterNew.ItemClick += ButtonFilterNew_ItemClick;
            buttonFilterClear.ItemClick += ButtonFilterClear_ItemClick;
            buttonFilterSave.ItemClick += ButtonFilterSave_ItemClick;
            buttonFilterListLoad.ItemClick += ButtonFilterListLoad_ItemClick;
            buttonFilterListDelete.ItemClick += ButtonFilterListDelete_ItemClick;

            buttonRuleNew.ItemClick += ButtonRuleNew_ItemClick;
            buttonRuleClear.ItemClick += ButtonRuleClear_ItemClick;
            buttonRuleSave.ItemClick += ButtonRuleSave_ItemClick;
            buttonRuleListLoad.ItemClick += ButtonRuleListLoad_ItemClick;
            buttonRuleListDelete.ItemClick += ButtonRuleListDelete_ItemClick;

            // These view toggles go straight to the proxy control's handlers as well.
            iProxyDemoRules.ItemClick += _proxyControl.ProxyDemoRulesItemClick;
            buttonProxySave.ItemClick += ButtonProxySave_ItemClick;
            buttonProxyCopy.ItemClick += ButtonProxyCopy_ItemClick;
            iProxyShowRating.ItemClick += _proxyControl.ProxyShowRatingItemClick;
            iProxyShowAdd.ItemClick += _proxyControl.ProxyShowAddItemClick;

            buttonOutputTaskNew.ItemClick += ButtonOutputTaskNew_ItemClick;
            buttonOutputTaskEdit.ItemClick += ButtonOutputTaskEdit_ItemClick;
            buttonOutputTaskDelete.ItemClick += ButtonOutputTaskDelete_ItemClick;

            // Management control icons and buttons mostly navigate to other pages or change the
            // shared switches.
            _managementControl.ResourcesIconClick += ManagementControl_ResourcesIconClick;
            _managementControl.AliveProxiesIconClick += ManagementControl_AliveProxiesIconClick;
            _managementControl.bOutputProxies.Click += BOutputProxies_Click;
            _managementControl.cbAutoload.CheckedChanged += Mc_cbAutoload_CheckedChanged;
            _managementControl.awmFreeProxy.Click += Mc_awmFreeProxy_Click;
            _managementControl.cbAutosearch.CheckedChanged += Mc_CheckResourceAutoAddItemCheckedChanged;
            _managementControl.cbCheck.CheckedChanged += Mc_cbCheck_CheckedChanged;
            _managementControl.cbClear.CheckedChanged += CbClear_Click;

            // Each switch on the resources control has a twin on the management control; the
            // paired handlers copy values both ways.
            _resourcesControl.LabelThreadsClick += ResourcesControl_LabelThreadsClick;
            _resourcesControl.cbLoad.CheckedChanged += Rc_cbLoad_CheckedChanged;
            _resourcesControl.cbAutosearch.CheckedChanged += Rc_cbAutosearch_CheckedChanged;
            _resourcesControl.cbCheck.CheckedChanged += Rc_cbCheck_CheckedChanged;

            // The proxy control drives the enabled state of Save and Copy and can ask for the
            // rules page or the rules panel.
            _proxyControl.ButtonsEnabledChanged += ProxyControl_ButtonsEnabledChanged;
            _proxyControl.SelectRulesTab += ProxyControl_SelectRulesTab;
            _proxyControl.CheckShowRulesButton += ProxyControl_CheckShowRulesButton;
        }

        /// <summary>
        /// Checks the rules toggle and calls its handler with the item's first link; that link
        /// exists because InitializeComponent places the item in a page group.
        /// </summary>
        private void ProxyControl_CheckShowRulesButton(object sender, EventArgs e)
        {
            iProxyDemoRules.Checked = true;
            _proxyControl.ProxyDemoRulesItemClick(this, new ItemClickEventArgs(iProxyDemoRules, iProxyDemoRules.Links[0]));
        }

        private void IResourceDownloadParams_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            _resourcesControl.ShowDownloadColumns(iResourceDownloadParams.Checked);
        }

        /// <summary>
        /// If the rules toggle is already checked, setting Checked again would raise no change
        /// event, so the handler is called directly to select the rules page.
        /// </summary>
        private void ProxyControl_SelectRulesTab(object sender, EventArgs e)
        {
            if (buttonRules.Checked)
                ButtonRules_CheckedChanged(null, null);
            else
                buttonRules.Checked = true;
        }

        /// <summary>
        /// Save and Copy are enabled or disabled together, as the proxy control reports.
        /// </summary>
        private void ProxyControl_ButtonsEnabledChanged(object sender, ProxyControl.ButtonsEnabledEventArgs e)
        {
            buttonProxySave.Enabled = buttonProxyCopy.Enabled = e.IsEnabled;
        }

        /// <summary>
        /// The threads label on the resources control leads to the main page, on the host ribbon
        /// when one is set.
        /// </summary>
        private void ResourcesControl_LabelThreadsClick(object sender, EventArgs e)
        {
            if (ParentRibbon != null)
                ParentRibbon.SelectedPage = pageMain;
            else
                ribbonControl1.SelectedPage = pageMain;
        }

        private void ManagementControl_AliveProxiesIconClick(object sender, EventArgs e)
        {
            if (ParentRibbon != null)
                ParentRibbon.SelectedPage = pageProxies;
            else
                ribbonControl1.SelectedPage = pageProxies;
        }

        private void ManagementControl_ResourcesIconClick(object sender, EventArgs e)
        {
            if (ParentRibbon != null)
                ParentRibbon.SelectedPage = pageResources;
            else
                ribbonControl1.SelectedPage = pageResources;
        }

        /// <summary>
        /// After the components and the base form are disposed, ActionsBeforeExit saves data, stops
        /// the managers and kills the process, so no code after disposal continues in this process.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _log.Trace("enter dispose");

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            ActionsBeforeExit();
        }

        /// <summary>
        /// Gives a host access to the status bar so it can show the same labels.
        /// </summary>
        public DevExpress.XtraBars.Ribbon.RibbonStatusBar ReturnStatusBar()
        {
            return ribbonStatusBar1;
        }

        /// <summary>
        /// Turns both auto modes on: the chained assignment sets AutoCheckChecked and
        /// AutoLoadChecked to true and gives that value to each of the four switches.
        /// </summary>
        private void ButtonFullStartItemClick(object sender, ItemClickEventArgs e)
        {
            // Guard set so the four Checked assignments do not start the sync handlers, which
            // would copy the values again.
            _ignoreEvents = true;
            CheckButton[] checkButtons = new[]
                    {
                        _managementControl.cbCheck,
                        _managementControl.cbAutoload,
                        _resourcesControl.cbCheck,
                        _resourcesControl.cbLoad,
                    };

            foreach (var b in checkButtons)
                b.Checked = GlobalManager.PCSettings.AutoCheckChecked = GlobalManager.PCSettings.AutoLoadChecked = true;

            _managementControl.UpdateLabels();
            _ignoreEvents = false;
        }

        /// <summary>
        /// Mirror of the start handler: the chained assignment turns both auto modes and all four
        /// switches off.
        /// </summary>
        private void ButtonFullStopItemClick(object sender, ItemClickEventArgs e)
        {
            _ignoreEvents = true;
            CheckButton[] checkButtons = new[]
                    {
                        _managementControl.cbCheck,
                        _managementControl.cbAutoload,
                        _resourcesControl.cbCheck,
                        _resourcesControl.cbLoad,
                    };
            foreach (var b in checkButtons)
                b.Checked = GlobalManager.PCSettings.AutoCheckChecked = GlobalManager.PCSettings.AutoLoadChecked = false;
            _managementControl.UpdateLabels();
            _ignoreEvents = false;
        }

        /// <summary>
        /// Copies the management autoload switch to the resources load switch and to
        /// AutoLoadChecked, then updates the labels; the guard stops the resources handler from
        /// copying it back.
        /// </summary>
        private void Mc_cbAutoload_CheckedChanged(object sender, EventArgs e)
        {
            if (_ignoreEvents)
            {
                return;
            }
            _ignoreEvents = true;
            GlobalManager.PCSettings.AutoLoadChecked = _resourcesControl.cbLoad.Checked = _managementControl.cbAutoload.Checked;
            _managementControl.UpdateLabels();
            _ignoreEvents = false;
        }

        /// <summary>
        /// Adds the free-proxy source from the dialog's URL as a private-proxy resource with a
        /// 20-minute download timeout and deletion of old proxies, replacing any resource with the
        /// same name.
        /// </summary>
        private void Mc_awmFreeProxy_Click(object sender, EventArgs e)
        {
            if (_ignoreEvents)
            {
                return;
            }
            bool hasNewSources = false;
            _ignoreEvents = true;
            AddAwmProxyResource dlg = new AddAwmProxyResource();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                string nameResource = StringRes.бесплатные_публичные_прокси_awmpr;
                ResourceSettings rsApplyConf = ResourceSettings.CreatePredefined(ProvidedProxyTypeEnum.PrivateProxy);
                rsApplyConf.DownloadTimeOut = new TimeSpan(0, 20, 0);
                rsApplyConf.IsDeleteOld = CheckState.Checked;
                rsApplyConf.URI = dlg.Url;
                rsApplyConf.AnonymousName = nameResource;
                rsApplyConf.Labels.Add("AWM");
                ProxySettings psApplyConf = ProxySettings.CreatePredefined(ProvidedProxyTypeEnum.PrivateProxy);
                Resource resource = new Resource { ResourceSettings = rsApplyConf, ProxySettings = psApplyConf };
                List<Resource> newResources = GlobalManager.RQManager.GetNewResources(new List<Resource> { resource });
                // Only a result of exactly one new resource counts; if GetNewResources returns
                // none, nothing is replaced or added and the method ends after updating labels.
                if (newResources.Count == 1)
                {
                    List<Resource> oldResources = GlobalManager.RQManager.GetAdsResourcesByName(nameResource);
                    if (oldResources.Count > 0)
                    {
                        GlobalManager.RQManager.DeleteResources(oldResources);
                    }
                    GlobalManager.RQManager.AddResources(newResources);
                    _resourcesControl.RefreshData();
                    hasNewSources = true;
                }
            }
            // The guard is cleared before the two switches are set below, so their handlers copy
            // the new values to the resources control and to the settings.
            _managementControl.UpdateLabels();
            _ignoreEvents = false;
            if (!hasNewSources)
            {
                return;
            }
            _managementControl.cbAutoload.Checked = true;
            _managementControl.cbCheck.Checked = true;
            ManagementControl_ResourcesIconClick(this, EventArgs.Empty);
            XtraMessageBox.Show(StringRes.добавлен_новый_источник_прокси_от, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Copies the resources load switch to the management autoload switch and to
        /// AutoLoadChecked, the reverse of Mc_cbAutoload_CheckedChanged.
        /// </summary>
        private void Rc_cbLoad_CheckedChanged(object sender, EventArgs e)
        {
            if (_ignoreEvents)
            {
                return;
            }
            _ignoreEvents = true;
            GlobalManager.PCSettings.AutoLoadChecked = _managementControl.cbAutoload.Checked = _resourcesControl.cbLoad.Checked;
            _managementControl.UpdateLabels();
            _ignoreEvents = false;
        }

        /// <summary>
        /// Copies the management autosearch switch to its twin and to AutoAddingResources; no
        /// labels are updated for this switch.
        /// </summary>
        private void Mc_CheckResourceAutoAddItemCheckedChanged(object sender, EventArgs e)
        {
            if (_ignoreEvents)
            {
                return;
            }
            _ignoreEvents = true;
            GlobalManager.PCSettings.AutoAddingResources = _resourcesControl.cbAutosearch.Checked = _managementControl.cbAutosearch.Checked;
            _ignoreEvents = false;
        }

        /// <summary>
        /// Reverse direction of the autosearch sync: the resources switch drives the management one
        /// and the setting.
        /// </summary>
        private void Rc_cbAutosearch_CheckedChanged(object sender, EventArgs e)
        {
            if (_ignoreEvents)
            {
                return;
            }
            _ignoreEvents = true;
            GlobalManager.PCSettings.AutoAddingResources = _managementControl.cbAutosearch.Checked = _resourcesControl.cbAutosearch.Checked;
            _ignoreEvents = false;
        }

        /// <summary>
        /// Copies the management check switch to its twin and to AutoCheckChecked, then updates the
        /// labels.
        /// </summary>
        private void Mc_cbCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (_ignoreEvents)
            {
                return;
            }
            _ignoreEvents = true;
            GlobalManager.PCSettings.AutoCheckChecked = _resourcesControl.cbCheck.Checked = _managementControl.cbCheck.Checked;
            _managementControl.UpdateLabels();
            _ignoreEvents = false;
        }

        /// <summary>
        /// Reverse direction of the check sync: the resources switch drives the management one and
        /// the setting.
        /// </summary>
        private void Rc_cbCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (_ignoreEvents)
            {
                return;
            }
            _ignoreEvents = true;
            GlobalManager.PCSettings.AutoCheckChecked = _managementControl.cbCheck.Checked = _resourcesControl.cbCheck.Checked;
            _managementControl.UpdateLabels();
            _ignoreEvents = false;
        }

        /// <summary>
        /// Has no twin and no guard: it writes the clear switch to ClearProxiesChecked and updates
        /// the labels.
        /// </summary>
        private void CbClear_Click(object sender, EventArgs e)
        {
            GlobalManager.PCSettings.ClearProxiesChecked = _managementControl.cbClear.Checked;
            _managementControl.UpdateLabels();
        }

        /// <summary>
        /// The output-proxies button on the management control opens the output page.
        /// </summary>
        private void BOutputProxies_Click(object sender, EventArgs e)
        {
            if (ParentRibbon != null)
                ParentRibbon.SelectedPage = pageOutput;
            else
                ribbonControl1.SelectedPage = pageOutput;
        }

        private void ButtonNetworkMonitor_ItemClick(object sender, ItemClickEventArgs e)
        {
            DiagramForm.ShowForm();
        }

        private void ButtonHelp_ItemClick(object sender, ItemClickEventArgs e)
        {
            Process.Start(Program.URLPRODUCTHELP);
        }

        /// <summary>
        /// Builds resources from the wizard: one per URI when URIs are returned, otherwise a single
        /// nameless resource from the pasted text.
        /// </summary>
        private void ButtonResourceHelperItemClick(object sender, ItemClickEventArgs e)
        {
            WzAddResources wzAddResources = new WzAddResources();
            wzAddResources.ShowWizard();

            // Leaves when the wizard was cancelled or returned neither URIs nor text.
            if (!wzAddResources.IsOK || (wzAddResources.WizardResults.Count == 0 && string.IsNullOrEmpty(wzAddResources.TextResults)))
                return;

            List<Resource> resourses = new List<Resource>();
            if (wzAddResources.WizardResults.Count != 0)
            {
                foreach (Uri uri in wzAddResources.WizardResults)
                    resourses.Add(Resource.CreatePredefined(uri, wzAddResources.ProvidedProxyType));
            }
            else
                resourses.Add(Resource.CreatePredefined(string.Empty, wzAddResources.TextResults, wzAddResources.ProvidedProxyType));

            // GetNewResources filters against existing resources, then Distinct with
            // ResourceEqualityComparer drops duplicates within the batch; for example two equal
            // URIs in one wizard run become one resource.
            List<Resource> newResourses = GlobalManager.RQManager.GetNewResources(resourses);
            newResourses = new List<Resource>(newResourses.Distinct(new ResourceEqualityComparer()));

            // Only public-proxy batches get the global automatic resource and proxy settings;
            // private ones keep their predefined settings.
            if (wzAddResources.ProvidedProxyType == ProvidedProxyTypeEnum.PublicProxy)
            {
                SetGlobalSettings(newResourses);
            }

            if (newResourses.Count == 0)
            {
                XtraMessageBox.Show(StringRes.добавлено_новых_источников_0, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The count in the message is the value AddResources returns, which can differ from
            // the number of resources passed in.
            using (new Splash(StringRes.добавление_источников, true))
            {
                int count = GlobalManager.RQManager.AddResources(newResourses);
                _resourcesControl.RefreshData();
                XtraMessageBox.Show(string.Format(StringRes.добавлено_новых_источников_0c4f8660a_a640_4f0e_b116_2a092516f610, count), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            // When the wizard asks for it, the added resources are opened together in the
            // multi-edit settings dialog.
            if (wzAddResources.IsEditNow)
            {
                ResSettingsDialog dlg = new ResSettingsDialog();
                dlg.ShowForEditMulti(newResourses);
            }
        }

        /// <summary>
        /// Adds pasted proxies as one public-proxy resource; an empty name or empty text ends the
        /// method with no message.
        /// </summary>
        private void BAddProxies_ItemClick(object sender, ItemClickEventArgs e)
        {
            AddAnonymousResource add = new AddAnonymousResource();
            add.Init();
            if (add.ShowDialog() == DialogResult.OK)
            {
                if (string.IsNullOrEmpty(add.TextResult) || string.IsNullOrEmpty(add.NameResuorce))
                    return;


                List<Resource> resources = new List<Resource>
                    {
                        Resource.CreatePredefined(add.NameResuorce, add.TextResult, ProvidedProxyTypeEnum.PublicProxy)
                    };
                List<Resource> newResources = GlobalManager.RQManager.GetNewResources(resources);
                newResources = new List<Resource>(newResources.Distinct(new ResourceEqualityComparer()));
                // Pasted proxies always get the global automatic settings, unlike the wizard path,
                // which applies them only to public proxies.
                SetGlobalSettings(newResources);
                if (newResources.Count == 0)
                {
                    XtraMessageBox.Show(StringRes.добавлено_новых_источников_0, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                using (new Splash(StringRes.добавление_источников, true))
                {
                    int count = GlobalManager.RQManager.AddResources(newResources);
                    _resourcesControl.RefreshData();
                    XtraMessageBox.Show(string.Format(StringRes.добавлено_новых_источников_0c4f8660a_a640_4f0e_b116_2a092516f610, count), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void BCheckNow_ItemClick(object sender, ItemClickEventArgs e)
        {
        }

        /// <summary>
        /// Opens the settings dialog on a new public-proxy resource that already has the global
        /// automatic settings applied.
        /// </summary>
        private void ButtonResourceAddItemClick(object sender, ItemClickEventArgs e)
        {
            ResSettingsDialog dlg = new ResSettingsDialog();
            ResourceSettings rsApplyConf = ResourceSettings.CreatePredefined(ProvidedProxyTypeEnum.PublicProxy);
            ProxySettings psApplyConf = ProxySettings.CreatePredefined(ProvidedProxyTypeEnum.PublicProxy);
            Resource resource = new Resource { ResourceSettings = rsApplyConf, ProxySettings = psApplyConf };
            SetGlobalSettings(resource);
            if (dlg.ShowForEditOne(resource) == DialogResult.OK && dlg.ResourceOut != null)
            {
                List<Resource> newResources = GlobalManager.RQManager.GetNewResources(new List<Resource> { dlg.ResourceOut });
                // The resource is added only when GetNewResources returns it as new; the message
                // reports 0 otherwise.
                if (newResources.Count == 1)
                {
                    GlobalManager.RQManager.AddResources(newResources);
                    _resourcesControl.RefreshData();
                }
                XtraMessageBox.Show(string.Format(StringRes.добавлено_новых_источников_0c4f8660a_a640_4f0e_b116_2a092516f610, newResources.Count), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Edit and delete act on the grid selection, then the grid is reloaded to show the result.
        /// </summary>
        private void ButtonResourceEditItemClick(object sender, ItemClickEventArgs e)
        {
            _resourcesControl.EditSelected();
            _resourcesControl.RefreshData();
        }

        private void ButtonResourceRemoveItemClick(object sender, ItemClickEventArgs e)
        {
            // Null is passed as the argument to DeleteSelected.
            _resourcesControl.DeleteSelected(null);
            _resourcesControl.RefreshData();
        }

        private void ButtonResourcesSaveItemClick(object sender, ItemClickEventArgs e)
        {
        }

        private void ButtonSelectAllResourcesItemClick(object sender, ItemClickEventArgs e)
        {
            _resourcesControl.SelectSelected();
            _resourcesControl.RefreshData();
        }

        private void ButtonUnselectAllResourcesItemClick(object sender, ItemClickEventArgs e)
        {
            _resourcesControl.UnselectSelected();
            _resourcesControl.RefreshData();
        }

        private void ButtonFilterNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            _filtersControl.FilterNewClick();
        }

        private void ButtonFilterSave_ItemClick(object sender, ItemClickEventArgs e)
        {
            _filtersControl.FilterSaveClick();
        }

        private void ButtonFilterClear_ItemClick(object sender, ItemClickEventArgs e)
        {
            _filtersControl.FilterClearClick();
        }

        private void ButtonFilterListLoad_ItemClick(object sender, ItemClickEventArgs e)
        {
            _filtersControl.LoadFilterListClick();
        }

        private void ButtonFilterListDelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            _filtersControl.DeleteListClick();
        }

        private void ButtonRuleNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            _rulesControl.FilterNewClick();
        }

        private void ButtonRuleSave_ItemClick(object sender, ItemClickEventArgs e)
        {
            _rulesControl.FilterSaveClick();
        }

        private void ButtonRuleClear_ItemClick(object sender, ItemClickEventArgs e)
        {
            _rulesControl.FilterClearClick();
        }

        private void ButtonRuleListLoad_ItemClick(object sender, ItemClickEventArgs e)
        {
            _rulesControl.LoadFilterListClick();
        }

        private void ButtonRuleListDelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            _rulesControl.DeleteListClick();
        }

        /// <summary>
        /// Save and Copy both act on the proxies the grid currently shows.
        /// </summary>
        private void ButtonProxySave_ItemClick(object sender, ItemClickEventArgs e)
        {
            _proxyControl.SaveShowInGridProxies();
        }

        private void ButtonProxyCopy_ItemClick(object sender, ItemClickEventArgs e)
        {
            _proxyControl.CopyShowInGridProxies();
        }

        private void ButtonOutputTaskNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            _outputControl.AddNewTask();
        }

        private void ButtonOutputTaskEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            _outputControl.EditSelected();
        }

        private void ButtonOutputTaskDelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            _outputControl.DeleteSelected();
        }

        private void BarLabelAlarm_ItemClick(object sender, ItemClickEventArgs e)
        {
            DiagramForm.ShowForm();
        }

        /// <summary>
        /// Runs on a thread-pool thread; Wait(0) returns false at once if the previous run still
        /// holds the semaphore, so that tick is skipped.
        /// </summary>
        private void ProxyProviderTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (this._proxyProviderTimerSync.Wait(0))
            {
                try
                {
                    // Failures are logged at debug level and the timer keeps running; Release in
                    // finally frees the slot even after an exception.
                    GlobalManager.ProxiesProvider.ExecuteTasks();
                }
                catch (Exception ex)
                {
                    _log.Debug(ex, "Error in ProxyProviderTimer");
                }
                finally
                {
                    _proxyProviderTimerSync.Release();
                }
            }
        }


        /// <summary>
        /// Runs on the UI thread every 50 ms; status work runs every 20 ticks (1 s) and the
        /// auto-adding flag reset every 40 ticks (2 s).
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            // Skips the tick while the form is being disposed, so the refresh does not reach
            // disposed controls.
            if (Disposing)
            {
                return;
            }
            lock (_timerSync)
            {
                try
                {
                    _timerIndex++;
                    // Every 40 ticks AutoAddingSource is set to false; for example at ticks 40, 80
                    // and 120, that is every 2 s.
                    if (_timerIndex % 40 == 0)
                    {
                        GlobalManager.RQManager.AutoAddingSource = false;
                    }
                    if (_timerIndex % 20 == 0)
                    {
                        // Three or more sequential packer errors mark the connection as terminated
                        // and disable the start controls; below 3, only the flag is cleared.
                        if (RsaUniPacker.SequentalErrors >= 3)
                        {
                            _connectionToTheServerTerminated = true;
                            AllowUIControls(false);
                        }
                        else if (_connectionToTheServerTerminated)
                        {
                            _connectionToTheServerTerminated = false;
                        }

                        // The resources grid is refreshed only while its page is selected; the
                        // proxies grid is refreshed every second regardless.
                        if (_selectedPage != null &&
                            _selectedPage.Name == pageResources.Name)
                        {
                            _resourcesControl.RefreshData();
                        }
                        _proxyControl.RefreshData();
                        barLabelResources.Caption = _managementControl.TextForStatusResources;
                        barLabelProxies.Caption = _managementControl.TextForStatusProxies;
                        // The error count is read again here, so the caption reflects the count at
                        // this moment, which can differ from the check above.
                        bool terminated = RsaUniPacker.SequentalErrors >= 3;
                        string strConnect = terminated ? StringRes.соединение_отключено : StringRes.соединение_подключено;
                        string strServer = StringRes.сервер_проверки_прокси_недоступен;
                        try
                        {
                            // Status 3 chooses the glyph from the error count and uses the
                            // reachable-server text; status 2 shows the no-server glyph; any other
                            // value shows the no-connection glyph and the disconnected text.
                            if (_managementControl.ValueForConnectStatus == 3)
                            {
                                barLabelConnect.Glyph = terminated ? Resources.connect_noserver : Resources.connect_success;
                                strServer = StringRes.сервер_проверки_прокси_доступен;
                            }
                            else if (_managementControl.ValueForConnectStatus == 2)
                            {
                                barLabelConnect.Glyph = Resources.connect_noserver;
                            }
                            else
                            {
                                barLabelConnect.Glyph = Resources.connect_noconnect;
                                strConnect = StringRes.соединение_отключено;
                            }
                        }
                        catch (Exception ex)
                        {
                            _log.Trace(ex, "Error set server connect glyph");
                        }
                        // Caption is the connection text, a slash and the server text; for example
                        // status 3 with fewer than 3 errors gives the connected and reachable
                        // texts.
                        barLabelConnect.Caption = strConnect + " / " + strServer;

                        _outputControl.RefreshList();
                        GlobalManager.ProxiesProvider.RefreshStatus();
                    }
                    // These three refreshes run on every 50 ms tick, outside the 20-tick block.
                    _managementControl.RefreshData();
                    _managementControl.RefreshDiagrams();
                    _statsControl.RefreshList();
                }
                catch (Exception ex)
                {
                    // Any failure in a tick is logged and the next tick runs normally.
                    _log.Debug(ex, "Error in ProxyChecker2Component.TimerTick");
                }
            }
        }

        /// <summary>
        /// Controls the ribbon start button, the quick-toolbar start button and the management
        /// control's own controls together; the stop buttons are not affected.
        /// </summary>
        public void AllowUIControls(bool isEnabled)
        {
            barButtonStart.Enabled = isEnabled;
            buttonFullStart.Enabled = isEnabled;
            _managementControl.AllowControl(isEnabled);
        }

        /// <summary>
        /// A null page is recorded and the method returns without clearing the panel; otherwise the
        /// panel is emptied and the control whose page name matches is added.
        /// </summary>
        public void ShowPanel(RibbonPage ribbonPage)
        {
            _selectedPage = ribbonPage;
            if (_selectedPage == null)
            {
                return;
            }
            Control.ControlCollection controls = panelMain.Controls;
            controls.Clear();
            // Pages are matched by Name, not by reference, so a page object from a host ribbon
            // with the same name selects the same control.
            if (ribbonPage.Name == pageMain.Name)
            {
                controls.Add(_managementControl);
            }
            if (ribbonPage.Name == pageResources.Name)
            {
                // The resources grid is reloaded each time its page is opened, and the rules list
                // is rebuilt before the rules control is shown.
                controls.Add(_resourcesControl);
                _resourcesControl.RefreshData();
            }
            if (ribbonPage.Name == pageFilters.Name)
            {
                controls.Add(_filtersControl);
            }
            if (ribbonPage.Name == pageRules.Name)
            {
                _rulesControl.UpdateFilterList();
                controls.Add(_rulesControl);
            }
            if (ribbonPage.Name == pageProxies.Name)
            {
                controls.Add(_proxyControl);
            }
            if (ribbonPage.Name == pageOutput.Name)
            {
                controls.Add(_outputControl);
            }
            if (ribbonPage.Name == pageStats.Name)
            {
                controls.Add(_statsControl);
            }
        }

        /// <summary>
        /// Adds all seven content controls to a host form; a control has one parent, so this moves
        /// them out of panelMain.
        /// </summary>
        public void AppendToForm(Form ribbonForm)
        {
            ribbonForm.Controls.Add(_managementControl);
            ribbonForm.Controls.Add(_resourcesControl);
            ribbonForm.Controls.Add(_filtersControl);
            ribbonForm.Controls.Add(_rulesControl);
            ribbonForm.Controls.Add(_proxyControl);
            ribbonForm.Controls.Add(_outputControl);
            ribbonForm.Controls.Add(_statsControl);
        }

        /// <summary>
        /// Moves all seven ribbon pages, in their ribbon order, into a host's page category.
        /// </summary>
        public void AppendToForm(RibbonPageCategory ribbonForm)
        {
            ribbonForm.Pages.Add(pageMain);
            ribbonForm.Pages.Add(pageResources);
            ribbonForm.Pages.Add(pageFilters);
            ribbonForm.Pages.Add(pageRules);
            ribbonForm.Pages.Add(pageProxies);
            ribbonForm.Pages.Add(pageOutput);
            ribbonForm.Pages.Add(pageStats);
        }

        /// <summary>
        /// Adds the host's close button to the settings group on the main page.
        /// </summary>
        public void AppendCloseButton(BarButtonItem closeButton)
        {
            pageGroupHelp.ItemLinks.Add(closeButton);
        }

        /// <summary>
        /// For a host: returns the control for a page name and records that page so TimerTick's
        /// resources refresh follows it; an unknown name returns null and leaves the selection
        /// unchanged.
        /// </summary>
        public Control GetControlByPageName(string pageName)
        {
            if (pageName == pageMain.Name)
            {
                _selectedPage = pageMain;
                return _managementControl;
            }
            if (pageName == pageResources.Name)
            {
                _selectedPage = pageResources;
                return _resourcesControl;
            }
            if (pageName == pageFilters.Name)
            {
                _selectedPage = pageFilters;
                return _filtersControl;
            }
            if (pageName == pageRules.Name)
            {
                _selectedPage = pageRules;
                return _rulesControl;
            }
            if (pageName == pageProxies.Name)
            {
                _selectedPage = pageProxies;
                return _proxyControl;
            }
            if (pageName == pageOutput.Name)
            {
                _selectedPage = pageOutput;
                return _outputControl;
            }
            if (pageName == pageStats.Name)
            {
                _selectedPage = pageStats;
                return _statsControl;
            }
            return null;
        }

        /// <summary>
        /// Gives a host the main page to start with.
        /// </summary>
        public RibbonPage ShowMainPanelForPoster()
        {
            return pageMain;
        }

        public void HidePanelForPoster()
        {
        }

        /// <summary>
        /// Records the page and hides the matching control, then makes it visible again at the end;
        /// with no match, only a new unattached Control is made visible.
        /// </summary>
        public void ShowPanelForPoster(RibbonPage ribbonPage)
        {
            _selectedPage = ribbonPage;
            Control control = new Control();
            if (ribbonPage.Name == pageMain.Name)
            {
                control = _managementControl;
                _managementControl.Visible = false;
            }
            if (ribbonPage.Name == pageResources.Name)
            {
                control = _resourcesControl;
                _resourcesControl.Visible = false;
            }
            if (ribbonPage.Name == pageFilters.Name)
            {
                control = _filtersControl;
                _filtersControl.Visible = false;
            }
            if (ribbonPage.Name == pageRules.Name)
            {
                _rulesControl.UpdateFilterList();
                control = _rulesControl;
                _rulesControl.Visible = false;
            }
            if (ribbonPage.Name == pageProxies.Name)
            {
                control = _proxyControl;
                _proxyControl.Visible = false;
            }
            if (ribbonPage.Name == pageOutput.Name)
            {
                control = _outputControl;
                _outputControl.Visible = false;
            }
            if (ribbonPage.Name == pageStats.Name)
            {
                control = _statsControl;
                _statsControl.Visible = false;
            }
            control.Visible = true;
        }

        /// <summary>
        /// The setter clears the old panel's children before the new panel replaces it.
        /// </summary>
        public PanelControl ContentPanelControl
        {
            get
            {
                return _contentPanelControl;
            }
            set
            {
                _contentPanelControl.Controls.Clear();
                _contentPanelControl = value;
            }
        }

        /// <summary>
        /// Same pattern as ContentPanelControl: the old form is emptied, then replaced.
        /// </summary>
        public Form ContentFormControl
        {
            get
            {
                return _contentFormControl;
            }
            set
            {
                _contentFormControl.Controls.Clear();
                _contentFormControl = value;
            }
        }

        /// <summary>
        /// Appends the text to every page caption of the form's Ribbon; calling it twice appends it
        /// twice.
        /// </summary>
        public void UpdateRibbonTitles(string appendix)
        {
            foreach (RibbonPage ribbonForm in Ribbon.Pages)
            {
                ribbonForm.Text += appendix;
            }
        }

        /// <summary>
        /// Order matters: the close-pending flag is set and directories ensured, then the queue is
        /// saved, the UI timer stopped, the managers stopped, and finally the process is killed, so
        /// nothing runs after this method.
        /// </summary>
        private void ActionsBeforeExit()
        {
            Global.Variables.IsClosePending = true;
            SettingsPathPC.CreateDirectories();
            using (new AsyncSplash(StringRes.сохранение_данных, true))
            {
                GlobalManager.RQManager.Save();
            }

            timerMain.Stop();
            using (new AsyncSplash(StringRes.завершение_работы, true))
            {
                GlobalManager.Stop();
            }

            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// As an MDI child, closing is cancelled and the window stays open; a top-level window runs
        /// the exit steps, which end the process.
        /// </summary>
        private void ProxyChecker2ComponentFormClosing(object sender, FormClosingEventArgs e)
        {
            if (MdiParent != null)
            {
                e.Cancel = true;
                return;
            }
            ActionsBeforeExit();
        }

        /// <summary>
        /// With tray mode on, minimising hides the window and shows the tray icon; one icon appears
        /// when both auto modes are off, another when either is on.
        /// </summary>
        private void ProxyChecker2ComponentResize(object sender, EventArgs e)
        {
            if (PSet.IsMinimazeToTray && WindowState == FormWindowState.Minimized)
            {
                Hide();
                if (!GlobalManager.PCSettings.AutoLoadChecked &&
                    !GlobalManager.PCSettings.AutoCheckChecked)
                {
                    notifyIcon1.Icon = Resources.pc_logo16_16_y;
                }
                else
                {
                    notifyIcon1.Icon = Resources.pc_logo5;
                }
                notifyIcon1.Visible = true;
            }
        }

        /// <summary>
        /// Only with tray mode on: a left click restores the window and hides the icon, a right
        /// click opens the start and stop menu.
        /// </summary>
        private void NotifyIcon1MouseClick(object sender, MouseEventArgs e)
        {
            if (PSet.IsMinimazeToTray)
            {
                if (e.Button == MouseButtons.Left)
                {
                    Show();
                    WindowState = FormWindowState.Normal;
                    notifyIcon1.Visible = false;
                }
                if (e.Button == MouseButtons.Right)
                {
                    notifyIcon1.ContextMenuStrip.Show();
                }
            }
        }

        /// <summary>
        /// Calls the ribbon start handler with null arguments, then shows the icon used for active
        /// auto modes.
        /// </summary>
        private void TsStartClick(object sender, EventArgs e)
        {
            ButtonFullStartItemClick(sender, null);
            notifyIcon1.Icon = Resources.pc_logo5;
        }

        /// <summary>
        /// Calls the ribbon stop handler, then shows the icon used when both auto modes are off.
        /// </summary>
        private void TsStopClick(object sender, EventArgs e)
        {
            ButtonFullStopItemClick(sender, null);
            notifyIcon1.Icon = Resources.pc_logo16_16_y;
        }

        private void ButtonProxiesDeleteAliveItemClick(object sender, ItemClickEventArgs e)
        {
            _proxyControl.RemoveAllAliveProxies();
        }

        private void ButtonResourceDeleteProxiesItemClick(object sender, ItemClickEventArgs e)
        {
            _resourcesControl.RemoveAllProxies();
        }

        /// <summary>
        /// The toggle shows or hides the filters page, and showing it also selects it on the host
        /// ribbon or the own ribbon.
        /// </summary>
        private void ButtonFilters_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            pageFilters.Visible = buttonFilters.Checked;
            if (pageFilters.Visible)
            {
                if (ParentRibbon != null)
                    ParentRibbon.SelectedPage = pageFilters;
                else
                    ribbonControl1.SelectedPage = pageFilters;
            }
        }

        /// <summary>
        /// Same as the filters toggle, for the rules page; ProxyControl_SelectRulesTab calls it
        /// directly when the toggle is already checked.
        /// </summary>
        private void ButtonRules_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            pageRules.Visible = buttonRules.Checked;
            if (pageRules.Visible)
            {
                if (ParentRibbon != null)
                    ParentRibbon.SelectedPage = pageRules;
                else
                    ribbonControl1.SelectedPage = pageRules;
            }
        }

        private void BLoadNow_ItemClick(object sender, ItemClickEventArgs e)
        {
            _resourcesControl.LoadNow();
        }

        /// <summary>
        /// The two check buttons call CheckNow with false and with true;
        /// PCManager_ManualCheckingProgressInfo disables both while a run is in progress.
        /// </summary>
        private void BCheckNow_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            _resourcesControl.CheckNow(false);
        }

        private void BCheckNowAlive_ItemClick(object sender, ItemClickEventArgs e)
        {
            _resourcesControl.CheckNow(true);
        }

        /// <summary>
        /// Start and finish are checked separately, so one event carrying both flags ends with the
        /// buttons enabled.
        /// </summary>
        private void PCManager_ManualCheckingProgressInfo(object sender, ProxyCheckingManager.ManualCheckingProgressInfoEventArgs e)
        {
            if (e.IsStarting)
            {
                _isManualChecking = true;
                bCheckNowAlive.Enabled = bCheckNow.Enabled = false;
            }
            if (e.IsFinish)
            {
                _isManualChecking = false;
                bCheckNowAlive.Enabled = bCheckNow.Enabled = true;
            }
        }

        /// <summary>
        /// Disables manual load from the start event until the finish event of the same run.
        /// </summary>
        private void RQManager_ManualLoadProgress(object sender, ResourceQueueManager.ManualLoadProgressInfoEventArgs e)
        {
            if (e.IsStarting)
            {
                _isManualLoad = true;
                bLoadNow.Enabled = false;
            }
            if (e.IsFinish)
            {
                _isManualLoad = false;
                bLoadNow.Enabled = true;
            }
        }

        /// <summary>
        /// Stores the choice in the settings and shows or hides the resources control's status bar
        /// to match.
        /// </summary>
        private void IResourceIsShowStatusBar_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            GlobalManager.PCSettings.IsShowStatusBarInResourcesControl = iResourceIsShowStatusBar.Checked;
            _resourcesControl.SetStatusBarVisible(iResourceIsShowStatusBar.Checked);
        }

        /// <summary>
        /// After a Yes answer, default rules are restored and the rules list is rebuilt to show
        /// them.
        /// </summary>
        private void IRulesRestoreDefault_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (XtraMessageBox.Show(StringRes.восстановить_стандартные_правила_, "ProxyChecker",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                GlobalManager.RestoreDefaultRules();
                _rulesControl.UpdateFilterList();
            }
        }

        /// <summary>
        /// Edits a copy in the dialog; only OK writes the list back and reapplies the blacklist
        /// filter.
        /// </summary>
        private void IResourceBlackList_ItemClick(object sender, ItemClickEventArgs e)
        {
            _editBlackListForm.Values = GlobalManager.ResourceBlackList.Storage;
            if (_editBlackListForm.ShowDialog() == DialogResult.OK)
            {
                GlobalManager.ResourceBlackList.SetList(_editBlackListForm.Values);
                _resourcesControl.ApplyBlackListFilter();
            }
            // After every opening the form is given a new empty list, so its next opening starts
            // from the storage values read at that time.
            _editBlackListForm.Values = new List<string>();
        }

        /// <summary>
        /// The ribbon free-proxy button runs the same code as the management control's button.
        /// </summary>
        private void IAwmProxy_ItemClick(object sender, ItemClickEventArgs e)
        {
            Mc_awmFreeProxy_Click(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Async void event handler; AddProxyServices returns false on failure, so no exception
        /// escapes, and the result is not used.
        /// </summary>
        private async void OnHandleCreated(object sender, EventArgs eventArgs)
        {
            await AddProxyServices();
        }

        /// <summary>
        /// Scans the executable folder on a thread pool thread; the await resumes on the UI thread,
        /// where the new resources are added and the grid and labels refreshed.
        /// </summary>
        private async Task<bool> AddProxyServices()
        {
            try
            {
                var newResources = await Task.Run(() =>
                {
                    List<Resource> result = new List<Resource>();

                    // Only files whose names match the pattern containing Proxy and ending in .dll
                    // are considered, taken from the folder of the running executable.
                    var dllFiles = new List<string>(Directory.EnumerateFileSystemEntries(Directory.GetParent(Application.ExecutablePath)?.ToString() + "\\", "*Proxy*.dll"));
                    foreach (var dllPath in dllFiles)
                    {
                        try
                        {
                            string dllName = Path.GetFileName(dllPath);
                            string serviceName = Path.GetFileNameWithoutExtension(dllPath);

                            // DLLs whose names contain any of these three fragments are skipped
                            // without loading.
                            if (serviceName.Contains("Infatica"))
                                continue;
                            if (serviceName.Contains("Airsocks"))
                                continue;
                            if (serviceName.Contains("Awm"))
                                continue;

                            // A null service, an empty secret key, or a missing login or password
                            // skips the DLL; one failing DLL is logged and the loop goes on.
                            var proxyService = Global.ServiceModuleManager.Instance.CreateService<CyneRex.InterfacesLibrary.ProxyService.IConfigurableProxyService>(dllName);
                            if (proxyService == null)
                                continue;

                            if (proxyService is CyneRex.InterfacesLibrary.ProxyService.IConfigurableProxyServiceSecretKey proxyServiceSecretKey &&
                                string.IsNullOrEmpty(proxyServiceSecretKey.SecretKey))
                                continue;

                            if (proxyService is CyneRex.InterfacesLibrary.ProxyService.IConfigurableProxyServiceLoginPassword proxyServiceLoginPassword &&
                                (string.IsNullOrEmpty(proxyServiceLoginPassword.Login) || string.IsNullOrEmpty(proxyServiceLoginPassword.Password)))
                                continue;

                            // Each service becomes a private-proxy resource with a 20-minute
                            // timeout and deletion of old, alive and dead proxies; its URI ends in
                            // the DLL name without extension.
                            ResourceSettings rsApplyConf = ResourceSettings.CreatePredefined(ProvidedProxyTypeEnum.PrivateProxy);
                            rsApplyConf.DownloadTimeOut = new TimeSpan(0, 20, 0);
                            rsApplyConf.IsDeleteOld = CheckState.Checked;
                            rsApplyConf.IsDeleteOldFromAlive = CheckState.Checked;
                            rsApplyConf.IsDeleteOldFromDead = CheckState.Checked;
                            rsApplyConf.URI = new Uri($"http://cynerex.ProxyService/{serviceName}");
                            rsApplyConf.AnonymousName = string.Format(StringRes.прокси_0, proxyService.ServiceName);
                            rsApplyConf.Labels.Add(StringRes.прокси_сервисы);

                            ProxySettings psApplyConf = ProxySettings.CreatePredefined(ProvidedProxyTypeEnum.PrivateProxy);
                            // Live checking is off and the type fixed to Http for proxies from
                            // these services.
                            psApplyConf.CheckLive = CheckState.Unchecked;
                            psApplyConf.TypeOfProxy = ProxySettings.ProxyType.Http;

                            Resource resource = new Resource { ResourceSettings = rsApplyConf, ProxySettings = psApplyConf };
                            result.Add(resource);
                        }
                        catch (Exception e)
                        { 
                            _log.Trace(e, "AddProxyServices Find loop");
                        }
                    }

                    return result;
                });

                // Only resources returned by GetNewResources are added; when none are returned,
                // the grid is not refreshed but the labels still are.
                var newResourcesRQManager = GlobalManager.RQManager.GetNewResources(newResources);
                if (newResourcesRQManager.Count > 0)
                {
                    GlobalManager.RQManager.AddResources(newResourcesRQManager);
                    _resourcesControl.RefreshData();
                }

                _managementControl.UpdateLabels();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies the global automatic settings to each resource in the list; the resources are
        /// changed in place.
        /// </summary>
        private void SetGlobalSettings(List<Resource> resources)
        {
            foreach (Resource resource in resources)
            {
                resource.ResourceSettings = ResourceSettings.Apply(resource.ResourceSettings, GlobalManager.PCSettings.ResourceSettingsAuto);
                resource.ProxySettings = ProxySettings.Apply(resource.ProxySettings, GlobalManager.PCSettings.ProxySettingsAuto);
            }
        }

        /// <summary>
        /// Single-resource form of SetGlobalSettings; Apply's result replaces each settings object
        /// on the resource.
        /// </summary>
        private void SetGlobalSettings(Resource resource)
        {
            resource.ResourceSettings = ResourceSettings.Apply(resource.ResourceSettings, GlobalManager.PCSettings.ResourceSettingsAuto);
            resource.ProxySettings = ProxySettings.Apply(resource.ProxySettings, GlobalManager.PCSettings.ProxySettingsAuto);
        }

        /// <summary>
        /// Designer code that builds the ribbon, pages, status bar, settings view and tray icon; it
        /// also sets the UI timer to 50 ms and wires the handlers that BindButtons does not.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProxyChecker2Component));
            openFileDialog = new OpenFileDialog();
            timerMain = new System.Windows.Forms.Timer(components);
            ribbonControl1 = new RibbonControl();
            backstageViewControl1 = new BackstageViewControl();
            backstageViewClientControl2 = new BackstageViewClientControl();
            tableLayoutPanel1 = new TableLayoutPanel();
            labelControl2 = new LabelControl();
            ceIsMinimizeToTray = new CheckEdit();
            ceIsDiasebleErrorReports = new CheckEdit();
            labelControl1 = new LabelControl();
            backstageViewClientControl1 = new BackstageViewClientControl();
            proxyCheckerSettingsControl1 = new ProxyCheckerSettingsControl();
            backstageViewTabItem2 = new BackstageViewTabItem();
            backstageViewTabItem1 = new BackstageViewTabItem();
            buttonResourceHelper = new BarButtonItem();
            buttonResourceAdd = new BarButtonItem();
            buttonResourceEdit = new BarButtonItem();
            buttonResourceRemove = new BarButtonItem();
            buttonResourcesSave = new BarButtonItem();
            buttonFullStart = new BarButtonItem();
            buttonFullStop = new BarButtonItem();
            buttonFilterNew = new BarButtonItem();
            buttonFilterSave = new BarButtonItem();
            buttonFilterClear = new BarButtonItem();
            buttonFilterListLoad = new BarButtonItem();
            buttonFilterListDelete = new BarButtonItem();
            buttonRuleNew = new BarButtonItem();
            buttonRuleSave = new BarButtonItem();
            buttonRuleClear = new BarButtonItem();
            buttonRuleListLoad = new BarButtonItem();
            buttonRuleListDelete = new BarButtonItem();
            barButtonStart = new BarButtonItem();
            barButtonStop = new BarButtonItem();
            buttonHelp = new BarButtonItem();
            buttonOutputTaskNew = new BarButtonItem();
            buttonOutputTaskEdit = new BarButtonItem();
            buttonOutputTaskDelete = new BarButtonItem();
            buttonProxySave = new BarButtonItem();
            buttonResourceRegExps = new BarButtonItem();
            buttonNetworkMonitor = new BarButtonItem();
            barButtonNetworkMonitor = new BarButtonItem();
            barChannelTest = new BarEditItem();
            repositoryItemProgressBar2 = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            barLabelAlarm = new BarButtonItem();
            barLabelConnect = new BarStaticItem();
            barLabelResources = new BarStaticItem();
            barLabelProxies = new BarStaticItem();
            buttonResourceDeleteProxies = new BarButtonItem();
            buttonProxiesDeleteAlive = new BarButtonItem();
            checkResourceAutoAdd = new BarCheckItem();
            iProxyDemoRules = new BarCheckItem();
            iProxyShowRating = new BarCheckItem();
            iProxyShowAdd = new BarCheckItem();
            bAddProxies = new BarButtonItem();
            bCheckNow = new BarButtonItem();
            buttonFilters = new BarCheckItem();
            buttonRules = new BarCheckItem();
            bLoadNow = new BarButtonItem();
            buttonProxyCopy = new BarButtonItem();
            iResourceDownloadParams = new BarCheckItem();
            iResourceExpand = new BarButtonItem();
            iResourceCollapse = new BarButtonItem();
            bCheckNowAlive = new BarButtonItem();
            iResourceIsShowStatusBar = new BarCheckItem();
            iRulesRestoreDefault = new BarButtonItem();
            iResourceBlackList = new BarButtonItem();
            iAwmProxy = new BarButtonItem();
            pageMain = new RibbonPage();
            pageGroupState = new RibbonPageGroup();
            pageGroupHelp = new RibbonPageGroup();
            pageResources = new RibbonPage();
            ribbonPageGroup11 = new RibbonPageGroup();
            ribbonPageGroup9 = new RibbonPageGroup();
            pageGroupTable = new RibbonPageGroup();
            ribbonPageGroupAwm = new RibbonPageGroup();
            pageFilters = new RibbonPage();
            ribbonPageGroup1 = new RibbonPageGroup();
            ribbonPageGroup2 = new RibbonPageGroup();
            pageRules = new RibbonPage();
            ribbonPageGroup3 = new RibbonPageGroup();
            ribbonPageGroup4 = new RibbonPageGroup();
            pageProxies = new RibbonPage();
            ribbonPageGroup6 = new RibbonPageGroup();
            ribbonPageGroup8 = new RibbonPageGroup();
            pageOutput = new RibbonPage();
            ribbonPageGroup5 = new RibbonPageGroup();
            pageStats = new RibbonPage();
            ribbonStatusBar1 = new RibbonStatusBar();
            saveFileDialog = new SaveFileDialog();
            barManager1 = new BarManager(components);
            barDockControlTop = new BarDockControl();
            barDockControlBottom = new BarDockControl();
            barDockControlLeft = new BarDockControl();
            barDockControlRight = new BarDockControl();
            repositoryItemProgressBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            bar1 = new Bar();
            panelMain = new PanelControl();
            notifyIcon1 = new NotifyIcon(components);
            contextMenuStrip1 = new ContextMenuStrip(components);
            tsStart = new ToolStripMenuItem();
            tsStop = new ToolStripMenuItem();
            barCheckItem1 = new BarCheckItem();
            ((System.ComponentModel.ISupportInitialize)ribbonControl1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)backstageViewControl1).BeginInit();
            backstageViewControl1.SuspendLayout();
            backstageViewClientControl2.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ceIsMinimizeToTray.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ceIsDiasebleErrorReports.Properties).BeginInit();
            backstageViewClientControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)repositoryItemProgressBar2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)barManager1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemProgressBar1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)panelMain).BeginInit();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // timerMain
            // 
            timerMain.Interval = 50;
            timerMain.Tick += TimerTick;
            // 
            // ribbonControl1
            // 
            ribbonControl1.ApplicationButtonDropDownControl = backstageViewControl1;
            ribbonControl1.ApplicationButtonImageOptions.Image = Resources.null32;
            ribbonControl1.ApplicationButtonText = StringRes.настройки;
            ribbonControl1.ColorScheme = RibbonControlColorScheme.Yellow;
            ribbonControl1.ExpandCollapseItem.Id = 0;
            ribbonControl1.Items.AddRange(new BarItem[] {
                ribbonControl1.ExpandCollapseItem,
                buttonResourceHelper,
                buttonResourceAdd,
                buttonResourceEdit,
                buttonResourceRemove,
                buttonResourcesSave,
                buttonFullStart,
                buttonFullStop,
                buttonFilterNew,
                buttonFilterSave,
                buttonFilterClear,
                buttonFilterListLoad,
                buttonFilterListDelete,
                buttonRuleNew,
                buttonRuleSave,
                buttonRuleClear,
                buttonRuleListLoad,
                buttonRuleListDelete,
                barButtonStart,
                barButtonStop,
                buttonHelp,
                buttonOutputTaskNew,
                buttonOutputTaskEdit,
                buttonOutputTaskDelete,
                buttonProxySave,
                buttonResourceRegExps,
                buttonNetworkMonitor,
                barButtonNetworkMonitor,
                barChannelTest,
                barLabelAlarm,
                barLabelConnect,
                barLabelResources,
                barLabelProxies,
                buttonResourceDeleteProxies,
                buttonProxiesDeleteAlive,
                checkResourceAutoAdd,
                iProxyDemoRules,
                iProxyShowRating,
                iProxyShowAdd,
                bAddProxies,
                bCheckNow,
                buttonFilters,
                buttonRules,
                bLoadNow,
                buttonProxyCopy,
                iResourceDownloadParams,
                iResourceExpand,
                iResourceCollapse,
                bCheckNowAlive,
                iResourceIsShowStatusBar,
                iRulesRestoreDefault,
                iResourceBlackList,
                iAwmProxy});
            ribbonControl1.Location = new System.Drawing.Point(0, 0);
            ribbonControl1.MaxItemId = 109;
            ribbonControl1.MdiMergeStyle = RibbonMdiMergeStyle.Never;
            ribbonControl1.Name = "ribbonControl1";
            ribbonControl1.PageHeaderMinWidth = 60;
            ribbonControl1.Pages.AddRange(new RibbonPage[] {
                pageMain,
                pageResources,
                pageFilters,
                pageRules,
                pageProxies,
                pageOutput,
                pageStats});
            ribbonControl1.QuickToolbarItemLinks.Add(barButtonStart);
            ribbonControl1.QuickToolbarItemLinks.Add(barButtonStop);
            ribbonControl1.QuickToolbarItemLinks.Add(barButtonNetworkMonitor);
            ribbonControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
                repositoryItemProgressBar2});
            ribbonControl1.RibbonStyle = RibbonControlStyle.Office2010;
            ribbonControl1.Size = new System.Drawing.Size(934, 143);
            ribbonControl1.StatusBar = ribbonStatusBar1;
            // 
            // backstageViewControl1
            // 
            backstageViewControl1.Controls.Add(backstageViewClientControl2);
            backstageViewControl1.Controls.Add(backstageViewClientControl1);
            backstageViewControl1.Items.Add(backstageViewTabItem2);
            backstageViewControl1.Items.Add(backstageViewTabItem1);
            backstageViewControl1.Location = new System.Drawing.Point(12, 154);
            backstageViewControl1.Name = "backstageViewControl1";
            backstageViewControl1.OwnerControl = ribbonControl1;
            backstageViewControl1.SelectedTab = backstageViewTabItem1;
            backstageViewControl1.SelectedTabIndex = 1;
            backstageViewControl1.Size = new System.Drawing.Size(713, 572);
            backstageViewControl1.TabIndex = 24;
            backstageViewControl1.Text = "backstageViewControl1";
            // 
            // backstageViewClientControl2
            // 
            backstageViewClientControl2.Controls.Add(tableLayoutPanel1);
            backstageViewClientControl2.Location = new System.Drawing.Point(150, 0);
            backstageViewClientControl2.Name = "backstageViewClientControl2";
            backstageViewClientControl2.Size = new System.Drawing.Size(563, 572);
            backstageViewClientControl2.TabIndex = 1;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(labelControl2, 0, 1);
            tableLayoutPanel1.Controls.Add(ceIsMinimizeToTray, 1, 0);
            tableLayoutPanel1.Controls.Add(ceIsDiasebleErrorReports, 1, 1);
            tableLayoutPanel1.Controls.Add(labelControl1, 0, 0);
            tableLayoutPanel1.Location = new System.Drawing.Point(30, 11);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Size = new System.Drawing.Size(419, 60);
            tableLayoutPanel1.TabIndex = 31;
            // 
            // labelControl2
            // 
            labelControl2.Anchor = AnchorStyles.Left;
            labelControl2.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            labelControl2.Appearance.Options.UseFont = true;
            labelControl2.Location = new System.Drawing.Point(3, 38);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new System.Drawing.Size(250, 14);
            labelControl2.TabIndex = 3;
            labelControl2.Text = StringRes.отключить_отчеты_об_ошибках_глоба;
            // 
            // ceIsMinimizeToTray
            // 
            ceIsMinimizeToTray.Anchor = AnchorStyles.Left;
            ceIsMinimizeToTray.Location = new System.Drawing.Point(259, 6);
            ceIsMinimizeToTray.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            ceIsMinimizeToTray.MenuManager = ribbonControl1;
            ceIsMinimizeToTray.Name = "ceIsMinimizeToTray";
            ceIsMinimizeToTray.Properties.Caption = "";
            ceIsMinimizeToTray.Size = new System.Drawing.Size(20, 19);
            ceIsMinimizeToTray.TabIndex = 0;
            // 
            // ceIsDiasebleErrorReports
            // 
            ceIsDiasebleErrorReports.Anchor = AnchorStyles.Left;
            ceIsDiasebleErrorReports.Location = new System.Drawing.Point(259, 36);
            ceIsDiasebleErrorReports.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            ceIsDiasebleErrorReports.MenuManager = ribbonControl1;
            ceIsDiasebleErrorReports.Name = "ceIsDiasebleErrorReports";
            ceIsDiasebleErrorReports.Properties.Caption = "";
            ceIsDiasebleErrorReports.Size = new System.Drawing.Size(20, 19);
            ceIsDiasebleErrorReports.TabIndex = 1;
            // 
            // labelControl1
            // 
            labelControl1.Anchor = AnchorStyles.Left;
            labelControl1.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            labelControl1.Appearance.Options.UseFont = true;
            labelControl1.Location = new System.Drawing.Point(3, 8);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new System.Drawing.Size(177, 14);
            labelControl1.TabIndex = 2;
            labelControl1.Text = StringRes.сворачивать_программу_в_трей;
            // 
            // backstageViewClientControl1
            // 
            backstageViewClientControl1.Controls.Add(proxyCheckerSettingsControl1);
            backstageViewClientControl1.Location = new System.Drawing.Point(150, 0);
            backstageViewClientControl1.Name = "backstageViewClientControl1";
            backstageViewClientControl1.Size = new System.Drawing.Size(563, 572);
            backstageViewClientControl1.TabIndex = 0;
            // 
            // proxyCheckerSettingsControl1
            // 
            proxyCheckerSettingsControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            proxyCheckerSettingsControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            proxyCheckerSettingsControl1.Appearance.Options.UseBackColor = true;
            proxyCheckerSettingsControl1.CheckServerAddressList = "";
            proxyCheckerSettingsControl1.CountPerCheckingProcessor = 300;
            proxyCheckerSettingsControl1.CountProxiesAutoStop = 200000;
            proxyCheckerSettingsControl1.CountProxiesToCheckAutoStop = 10000;
            proxyCheckerSettingsControl1.CountResourcesAutoStop = 1000;
            proxyCheckerSettingsControl1.IsDeleteNonAnonimousProxy = false;
            proxyCheckerSettingsControl1.IsDeleteProxiesAfterExit = false;
            proxyCheckerSettingsControl1.IsLogAutoSearch = false;
            proxyCheckerSettingsControl1.Location = new System.Drawing.Point(30, 11);
            proxyCheckerSettingsControl1.Name = "proxyCheckerSettingsControl1";
            proxyCheckerSettingsControl1.Size = new System.Drawing.Size(489, 966);
            proxyCheckerSettingsControl1.TabIndex = 16;
            proxyCheckerSettingsControl1.UseCheckingProcessorDotNet = false;
            // 
            // backstageViewTabItem2
            // 
            backstageViewTabItem2.Caption = StringRes.основные;
            backstageViewTabItem2.ContentControl = backstageViewClientControl1;
            backstageViewTabItem2.Name = "backstageViewTabItem2";
            // 
            // backstageViewTabItem1
            // 
            backstageViewTabItem1.Caption = StringRes.дополнительные;
            backstageViewTabItem1.ContentControl = backstageViewClientControl2;
            backstageViewTabItem1.Name = "backstageViewTabItem1";
            backstageViewTabItem1.Selected = true;
            // 
            // buttonResourceHelper
            // 
            buttonResourceHelper.Caption = StringRes.помощник;
            buttonResourceHelper.Hint = StringRes.помощник_добавления_источников;
            buttonResourceHelper.Id = 1;
            buttonResourceHelper.ImageOptions.SvgImage = Resources.HelperSVG;
            buttonResourceHelper.Name = "buttonResourceHelper";
            buttonResourceHelper.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonResourceAdd
            // 
            buttonResourceAdd.Caption = StringRes.добавить_источник;
            buttonResourceAdd.Hint = StringRes.добавить_источник;
            buttonResourceAdd.Id = 2;
            buttonResourceAdd.ImageOptions.SvgImage = Resources.AddSourceSVG;
            buttonResourceAdd.Name = "buttonResourceAdd";
            buttonResourceAdd.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonResourceEdit
            // 
            buttonResourceEdit.Caption = StringRes.настройки_источника;
            buttonResourceEdit.Hint = StringRes.изменить_источники;
            buttonResourceEdit.Id = 3;
            buttonResourceEdit.ImageOptions.SvgImage = Resources.SettingsSVG;
            buttonResourceEdit.Name = "buttonResourceEdit";
            buttonResourceEdit.RibbonStyle = RibbonItemStyles.Large;
            // 
            // buttonResourceRemove
            // 
            buttonResourceRemove.Caption = StringRes.удалить;
            buttonResourceRemove.Hint = StringRes.удалить_источники;
            buttonResourceRemove.Id = 4;
            buttonResourceRemove.ImageOptions.SvgImage = Resources.DeleteSVG;
            buttonResourceRemove.Name = "buttonResourceRemove";
            buttonResourceRemove.RibbonStyle = RibbonItemStyles.Large;
            // 
            // buttonResourcesSave
            // 
            buttonResourcesSave.Caption = StringRes.сохранить;
            buttonResourcesSave.Hint = StringRes.сохранить_источники;
            buttonResourcesSave.Id = 5;
            buttonResourcesSave.ImageOptions.SvgImage = Resources.SaveSVG;
            buttonResourcesSave.Name = "buttonResourcesSave";
            buttonResourcesSave.RibbonStyle = RibbonItemStyles.Large;
            // 
            // buttonFullStart
            // 
            buttonFullStart.Caption = StringRes.старт;
            buttonFullStart.Hint = StringRes.запустить_потоки_проксичекера;
            buttonFullStart.Id = 6;
            buttonFullStart.ImageOptions.SvgImage = Resources.StartSVG;
            buttonFullStart.Name = "buttonFullStart";
            buttonFullStart.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonFullStop
            // 
            buttonFullStop.Caption = StringRes.стоп;
            buttonFullStop.Hint = StringRes.остановить_потоки_проксичекера;
            buttonFullStop.Id = 7;
            buttonFullStop.ImageOptions.SvgImage = Resources.StopSVG;
            buttonFullStop.Name = "buttonFullStop";
            buttonFullStop.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonFilterNew
            // 
            buttonFilterNew.Caption = StringRes.новый;
            buttonFilterNew.Hint = StringRes.новый_фильтр;
            buttonFilterNew.Id = 8;
            buttonFilterNew.ImageOptions.SvgImage = Resources.RestoreDefaultsSVG;
            buttonFilterNew.Name = "buttonFilterNew";
            buttonFilterNew.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonFilterSave
            // 
            buttonFilterSave.Caption = StringRes.сохранить;
            buttonFilterSave.Hint = StringRes.сохранить_фильтр;
            buttonFilterSave.Id = 9;
            buttonFilterSave.ImageOptions.SvgImage = Resources.SaveSVG;
            buttonFilterSave.Name = "buttonFilterSave";
            buttonFilterSave.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonFilterClear
            // 
            buttonFilterClear.Caption = StringRes.очистить;
            buttonFilterClear.Hint = StringRes.очистить_панель_сборки;
            buttonFilterClear.Id = 10;
            buttonFilterClear.ImageOptions.SvgImage = Resources.ClearSVG;
            buttonFilterClear.Name = "buttonFilterClear";
            buttonFilterClear.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonFilterListLoad
            // 
            buttonFilterListLoad.Caption = StringRes.изменить;
            buttonFilterListLoad.Hint = StringRes.изменить_выбранный_фильтр_в_панел;
            buttonFilterListLoad.Id = 11;
            buttonFilterListLoad.ImageOptions.SvgImage = Resources.EditSVG;
            buttonFilterListLoad.Name = "buttonFilterListLoad";
            buttonFilterListLoad.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonFilterListDelete
            // 
            buttonFilterListDelete.Caption = StringRes.удалить;
            buttonFilterListDelete.Hint = StringRes.удалить_фильтр;
            buttonFilterListDelete.Id = 12;
            buttonFilterListDelete.ImageOptions.SvgImage = Resources.DeleteSVG;
            buttonFilterListDelete.Name = "buttonFilterListDelete";
            buttonFilterListDelete.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonRuleNew
            // 
            buttonRuleNew.Caption = StringRes.новое;
            buttonRuleNew.Hint = StringRes.новое_правило;
            buttonRuleNew.Id = 14;
            buttonRuleNew.ImageOptions.SvgImage = Resources.NewSVG;
            buttonRuleNew.Name = "buttonRuleNew";
            buttonRuleNew.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonRuleSave
            // 
            buttonRuleSave.Caption = StringRes.сохранить;
            buttonRuleSave.Hint = StringRes.сохранить_правило;
            buttonRuleSave.Id = 15;
            buttonRuleSave.ImageOptions.SvgImage = Resources.SaveSVG;
            buttonRuleSave.Name = "buttonRuleSave";
            buttonRuleSave.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonRuleClear
            // 
            buttonRuleClear.Caption = StringRes.очистить;
            buttonRuleClear.Hint = StringRes.очистить_панель_сборки;
            buttonRuleClear.Id = 16;
            buttonRuleClear.ImageOptions.SvgImage = Resources.ClearSVG;
            buttonRuleClear.Name = "buttonRuleClear";
            buttonRuleClear.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonRuleListLoad
            // 
            buttonRuleListLoad.Caption = StringRes.изменить;
            buttonRuleListLoad.Hint = StringRes.изменить_правило_в_панели_сборки;
            buttonRuleListLoad.Id = 17;
            buttonRuleListLoad.ImageOptions.SvgImage = Resources.EditSVG;
            buttonRuleListLoad.Name = "buttonRuleListLoad";
            buttonRuleListLoad.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonRuleListDelete
            // 
            buttonRuleListDelete.Caption = StringRes.удалить;
            buttonRuleListDelete.Hint = StringRes.удалить_правило;
            buttonRuleListDelete.Id = 18;
            buttonRuleListDelete.ImageOptions.SvgImage = Resources.DeleteSVG;
            buttonRuleListDelete.Name = "buttonRuleListDelete";
            buttonRuleListDelete.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // barButtonStart
            // 
            barButtonStart.Caption = StringRes.запустить_потоки_проксичекера;
            barButtonStart.Hint = StringRes.запустить_потоки_проксичекера;
            barButtonStart.Id = 19;
            barButtonStart.ImageOptions.SvgImage = Resources.StartSVG_16x16;
            barButtonStart.Name = "barButtonStart";
            // 
            // barButtonStop
            // 
            barButtonStop.Caption = StringRes.остановить_потоки_проксичекера;
            barButtonStop.Hint = StringRes.остановить_потоки_проксичекера;
            barButtonStop.Id = 20;
            barButtonStop.ImageOptions.SvgImage = Resources.StopSVG_16x16;
            barButtonStop.Name = "barButtonStop";
            // 
            // buttonHelp
            // 
            buttonHelp.Caption = StringRes.справка;
            buttonHelp.Hint = StringRes.справка_по_проксичекеру;
            buttonHelp.Id = 23;
            buttonHelp.ImageOptions.SvgImage = Resources.InfoSVG;
            buttonHelp.Name = "buttonHelp";
            buttonHelp.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonOutputTaskNew
            // 
            buttonOutputTaskNew.Caption = StringRes.новая;
            buttonOutputTaskNew.Hint = StringRes.новая_задача;
            buttonOutputTaskNew.Id = 25;
            buttonOutputTaskNew.ImageOptions.SvgImage = Resources.NewSVG;
            buttonOutputTaskNew.Name = "buttonOutputTaskNew";
            buttonOutputTaskNew.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonOutputTaskEdit
            // 
            buttonOutputTaskEdit.Caption = StringRes.изменить;
            buttonOutputTaskEdit.Hint = StringRes.изменить_задачу;
            buttonOutputTaskEdit.Id = 26;
            buttonOutputTaskEdit.ImageOptions.SvgImage = Resources.EditSVG;
            buttonOutputTaskEdit.Name = "buttonOutputTaskEdit";
            buttonOutputTaskEdit.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonOutputTaskDelete
            // 
            buttonOutputTaskDelete.Caption = StringRes.удалить;
            buttonOutputTaskDelete.Hint = StringRes.удалить_задачу;
            buttonOutputTaskDelete.Id = 27;
            buttonOutputTaskDelete.ImageOptions.SvgImage = Resources.DeleteSVG;
            buttonOutputTaskDelete.Name = "buttonOutputTaskDelete";
            buttonOutputTaskDelete.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonProxySave
            // 
            buttonProxySave.Caption = StringRes.сохранить_в_файл;
            buttonProxySave.Hint = StringRes.сохранить_текущий_список_в_файл;
            buttonProxySave.Id = 28;
            buttonProxySave.ImageOptions.SvgImage = Resources.SaveSVG;
            buttonProxySave.Name = "buttonProxySave";
            buttonProxySave.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonResourceRegExps
            // 
            buttonResourceRegExps.Caption = StringRes.настройки_парсинга;
            buttonResourceRegExps.Id = 29;
            buttonResourceRegExps.ImageOptions.Image = Resources.ResourceControl_RegExps;
            buttonResourceRegExps.Name = "buttonResourceRegExps";
            buttonResourceRegExps.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // buttonNetworkMonitor
            // 
            buttonNetworkMonitor.Caption = StringRes.сетевой_монитор;
            buttonNetworkMonitor.Hint = StringRes.открыть_сетевой_монитор;
            buttonNetworkMonitor.Id = 33;
            buttonNetworkMonitor.ImageOptions.SvgImage = Resources.NetMonitorSVG;
            buttonNetworkMonitor.Name = "buttonNetworkMonitor";
            buttonNetworkMonitor.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // barButtonNetworkMonitor
            // 
            barButtonNetworkMonitor.Caption = StringRes.сетевой_монитор;
            barButtonNetworkMonitor.Hint = StringRes.открыть_сетевой_монитор;
            barButtonNetworkMonitor.Id = 34;
            barButtonNetworkMonitor.ImageOptions.SvgImage = Resources.NetMonitorSVG_16x16;
            barButtonNetworkMonitor.Name = "barButtonNetworkMonitor";
            // 
            // barChannelTest
            // 
            barChannelTest.Edit = repositoryItemProgressBar2;
            barChannelTest.EditValue = "0";
            barChannelTest.EditWidth = 70;
            barChannelTest.Id = 35;
            barChannelTest.Name = "barChannelTest";
            barChannelTest.Visibility = BarItemVisibility.Never;
            // 
            // repositoryItemProgressBar2
            // 
            repositoryItemProgressBar2.Name = "repositoryItemProgressBar2";
            // 
            // barLabelAlarm
            // 
            barLabelAlarm.Caption = StringRes.предупреждение;
            barLabelAlarm.Id = 36;
            barLabelAlarm.Name = "barLabelAlarm";
            barLabelAlarm.Visibility = BarItemVisibility.Never;
            barLabelAlarm.ItemClick += BarLabelAlarm_ItemClick;
            // 
            // barLabelConnect
            // 
            barLabelConnect.Caption = StringRes.соединение_отключено__сервер_недо;
            barLabelConnect.Id = 37;
            barLabelConnect.ImageOptions.Image = Resources.connect_noconnect;
            barLabelConnect.Name = "barLabelConnect";
            barLabelConnect.PaintStyle = BarItemPaintStyle.CaptionGlyph;
            // 
            // barLabelResources
            // 
            barLabelResources.Caption = "0/0";
            barLabelResources.Id = 38;
            barLabelResources.ImageOptions.Image = Resources.sources;
            barLabelResources.Name = "barLabelResources";
            barLabelResources.PaintStyle = BarItemPaintStyle.CaptionGlyph;
            // 
            // barLabelProxies
            // 
            barLabelProxies.Caption = "0/0";
            barLabelProxies.Id = 39;
            barLabelProxies.ImageOptions.Image = Resources.proxy;
            barLabelProxies.Name = "barLabelProxies";
            barLabelProxies.PaintStyle = BarItemPaintStyle.CaptionGlyph;
            // 
            // buttonResourceDeleteProxies
            // 
            buttonResourceDeleteProxies.Caption = StringRes.удалить_все_прокси;
            buttonResourceDeleteProxies.Id = 40;
            buttonResourceDeleteProxies.ImageOptions.SvgImage = Resources.DeleteSVG_16x16;
            buttonResourceDeleteProxies.Name = "buttonResourceDeleteProxies";
            buttonResourceDeleteProxies.RibbonStyle = RibbonItemStyles.SmallWithText;
            buttonResourceDeleteProxies.ItemClick += ButtonResourceDeleteProxiesItemClick;
            // 
            // buttonProxiesDeleteAlive
            // 
            buttonProxiesDeleteAlive.Caption = StringRes.очистить_список;
            buttonProxiesDeleteAlive.Id = 41;
            buttonProxiesDeleteAlive.ImageOptions.SvgImage = Resources.Clear1SVG;
            buttonProxiesDeleteAlive.Name = "buttonProxiesDeleteAlive";
            buttonProxiesDeleteAlive.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithoutText;
            buttonProxiesDeleteAlive.ItemClick += ButtonProxiesDeleteAliveItemClick;
            // 
            // checkResourceAutoAdd
            // 
            checkResourceAutoAdd.Caption = StringRes.автопоиск_proxy;
            checkResourceAutoAdd.Hint = StringRes.автоматический_поиск_прокси;
            checkResourceAutoAdd.Id = 46;
            checkResourceAutoAdd.ImageOptions.SvgImage = Resources.AutoSearchSVG_16x16;
            checkResourceAutoAdd.Name = "checkResourceAutoAdd";
            checkResourceAutoAdd.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // iProxyDemoRules
            // 
            iProxyDemoRules.Caption = StringRes.показать_правила;
            iProxyDemoRules.Hint = StringRes.открыть_окно_правил;
            iProxyDemoRules.Id = 47;
            iProxyDemoRules.ImageOptions.SvgImage = Resources.ShowRuleSVG;
            iProxyDemoRules.Name = "iProxyDemoRules";
            iProxyDemoRules.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            // 
            // iProxyShowRating
            // 
            iProxyShowRating.Caption = StringRes.время_проверки_и_рейтинг;
            iProxyShowRating.Id = 48;
            iProxyShowRating.ImageOptions.SvgImage = Resources.TimeSVG_16x16;
            iProxyShowRating.Name = "iProxyShowRating";
            iProxyShowRating.RibbonStyle = RibbonItemStyles.SmallWithText;
            // 
            // iProxyShowAdd
            // 
            iProxyShowAdd.BindableChecked = true;
            iProxyShowAdd.Caption = StringRes.проверки_на_url;
            iProxyShowAdd.Checked = true;
            iProxyShowAdd.Id = 49;
            iProxyShowAdd.ImageOptions.SvgImage = Resources.URLSVG_16x16;
            iProxyShowAdd.Name = "iProxyShowAdd";
            iProxyShowAdd.RibbonStyle = RibbonItemStyles.SmallWithText;
            // 
            // bAddProxies
            // 
            bAddProxies.Caption = StringRes.добавить_прокси;
            bAddProxies.Hint = StringRes.вставить_прокси_в_программу;
            bAddProxies.Id = 51;
            bAddProxies.ImageOptions.SvgImage = Resources.AddSVG;
            bAddProxies.Name = "bAddProxies";
            bAddProxies.RibbonStyle = RibbonItemStyles.Large;
            // 
            // bCheckNow
            // 
            bCheckNow.Caption = StringRes.проверить_прокси;
            bCheckNow.Id = 52;
            bCheckNow.ImageOptions.SvgImage = Resources.CheckSVG;
            bCheckNow.Name = "bCheckNow";
            bCheckNow.RibbonStyle = RibbonItemStyles.Large;
            bCheckNow.ItemClick += BCheckNow_ItemClick_1;
            // 
            // buttonFilters
            // 
            buttonFilters.Caption = StringRes.фильтры;
            buttonFilters.Hint = StringRes.показатьскрыть_вкладку_фильтры;
            buttonFilters.Id = 54;
            buttonFilters.ImageOptions.SvgImage = Resources.FiltersSVG;
            buttonFilters.Name = "buttonFilters";
            buttonFilters.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            buttonFilters.CheckedChanged += ButtonFilters_CheckedChanged;
            // 
            // buttonRules
            // 
            buttonRules.Caption = StringRes.правила;
            buttonRules.Hint = StringRes.показатьскрыть_вкладку_правила;
            buttonRules.Id = 55;
            buttonRules.ImageOptions.SvgImage = Resources.RulesSVG;
            buttonRules.Name = "buttonRules";
            buttonRules.RibbonStyle = RibbonItemStyles.Large | RibbonItemStyles.SmallWithText;
            buttonRules.CheckedChanged += ButtonRules_CheckedChanged;
            // 
            // bLoadNow
            // 
            bLoadNow.Caption = StringRes.загрузить_прокси;
            bLoadNow.Id = 56;
            bLoadNow.ImageOptions.SvgImage = Resources.DownloadSVG;
            bLoadNow.Name = "bLoadNow";
            bLoadNow.RibbonStyle = RibbonItemStyles.Large;
            bLoadNow.ItemClick += BLoadNow_ItemClick;
            // 
            // buttonProxyCopy
            // 
            buttonProxyCopy.Caption = StringRes.копировать_в_буфер;
            buttonProxyCopy.Hint = StringRes.копировать_текущий_список_в_буфер;
            buttonProxyCopy.Id = 57;
            buttonProxyCopy.ImageOptions.SvgImage = Resources.CopySVG;
            buttonProxyCopy.Name = "buttonProxyCopy";
            buttonProxyCopy.RibbonStyle = RibbonItemStyles.Large;
            // 
            // iResourceDownloadParams
            // 
            iResourceDownloadParams.Caption = StringRes.время_загрузки;
            iResourceDownloadParams.Id = 58;
            iResourceDownloadParams.ImageOptions.SvgImage = Resources.DownloadTimeSVG_16x16;
            iResourceDownloadParams.Name = "iResourceDownloadParams";
            iResourceDownloadParams.RibbonStyle = RibbonItemStyles.SmallWithText;
            // 
            // iResourceExpand
            // 
            iResourceExpand.Caption = StringRes.развернуть;
            iResourceExpand.Id = 60;
            iResourceExpand.ImageOptions.SvgImage = Resources.ExpandSVG;
            iResourceExpand.Name = "iResourceExpand";
            iResourceExpand.RibbonStyle = RibbonItemStyles.Large;
            // 
            // iResourceCollapse
            // 
            iResourceCollapse.Caption = StringRes.свернуть;
            iResourceCollapse.Id = 61;
            iResourceCollapse.ImageOptions.SvgImage = Resources.CollapseSVG;
            iResourceCollapse.Name = "iResourceCollapse";
            iResourceCollapse.RibbonStyle = RibbonItemStyles.Large;
            // 
            // bCheckNowAlive
            // 
            bCheckNowAlive.Caption = StringRes.допроверить_живые;
            bCheckNowAlive.Id = 62;
            bCheckNowAlive.ImageOptions.SvgImage = Resources.RefreshSVG;
            bCheckNowAlive.Name = "bCheckNowAlive";
            bCheckNowAlive.RibbonStyle = RibbonItemStyles.Large;
            bCheckNowAlive.ItemClick += BCheckNowAlive_ItemClick;
            // 
            // iResourceIsShowStatusBar
            // 
            iResourceIsShowStatusBar.Caption = StringRes.панель_авторежима;
            iResourceIsShowStatusBar.Id = 63;
            iResourceIsShowStatusBar.ImageOptions.SvgImage = Resources.AutoModePanelSVG_16x16;
            iResourceIsShowStatusBar.Name = "iResourceIsShowStatusBar";
            iResourceIsShowStatusBar.RibbonStyle = RibbonItemStyles.SmallWithText;
            iResourceIsShowStatusBar.CheckedChanged += IResourceIsShowStatusBar_CheckedChanged;
            // 
            // iRulesRestoreDefault
            // 
            iRulesRestoreDefault.Caption = StringRes.восстановить_стандартные;
            iRulesRestoreDefault.Id = 64;
            iRulesRestoreDefault.ImageOptions.SvgImage = Resources.RestoreDefaultsSVG;
            iRulesRestoreDefault.Name = "iRulesRestoreDefault";
            iRulesRestoreDefault.RibbonStyle = RibbonItemStyles.Large;
            iRulesRestoreDefault.ItemClick += IRulesRestoreDefault_ItemClick;
            // 
            // iResourceBlackList
            // 
            iResourceBlackList.Caption = StringRes.чрный_список;
            iResourceBlackList.Id = 66;
            iResourceBlackList.ImageOptions.SvgImage = Resources.BlackListSVG_16x16;
            iResourceBlackList.Name = "iResourceBlackList";
            iResourceBlackList.RibbonStyle = RibbonItemStyles.SmallWithText;
            iResourceBlackList.ItemClick += IResourceBlackList_ItemClick;
            // 
            // iAwmProxy
            // 
            iAwmProxy.Caption = StringRes.бесплатные_прокси;
            iAwmProxy.Id = 82;
            iAwmProxy.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("iAwmProxy.ImageOptions.Image");
            iAwmProxy.Name = "iAwmProxy";
            iAwmProxy.RibbonStyle = RibbonItemStyles.Large;
            iAwmProxy.ItemClick += IAwmProxy_ItemClick;
            // 
            // pageMain
            // 
            pageMain.Groups.AddRange(new RibbonPageGroup[] {
                pageGroupState,
                pageGroupHelp});
            pageMain.Name = "pageMain";
            pageMain.Text = StringRes.управление;
            // 
            // pageGroupState
            // 
            pageGroupState.ItemLinks.Add(buttonFullStart);
            pageGroupState.ItemLinks.Add(buttonFullStop);
            pageGroupState.Name = "pageGroupState";
            pageGroupState.ShowCaptionButton = false;
            pageGroupState.Text = StringRes.авторежим;
            // 
            // pageGroupHelp
            // 
            pageGroupHelp.AllowTextClipping = false;
            pageGroupHelp.ItemLinks.Add(buttonFilters);
            pageGroupHelp.ItemLinks.Add(buttonRules);
            pageGroupHelp.ItemLinks.Add(buttonNetworkMonitor);
            pageGroupHelp.ItemLinks.Add(buttonHelp);
            pageGroupHelp.Name = "pageGroupHelp";
            pageGroupHelp.ShowCaptionButton = false;
            pageGroupHelp.Text = StringRes.настройки;
            // 
            // pageResources
            // 
            pageResources.Groups.AddRange(new RibbonPageGroup[] {
                ribbonPageGroup11,
                ribbonPageGroup9,
                pageGroupTable,
                ribbonPageGroupAwm});
            pageResources.Name = "pageResources";
            pageResources.Text = StringRes.источники;
            // 
            // ribbonPageGroup11
            // 
            ribbonPageGroup11.ItemLinks.Add(buttonResourceHelper);
            ribbonPageGroup11.ItemLinks.Add(bAddProxies);
            ribbonPageGroup11.ItemLinks.Add(buttonResourceAdd);
            ribbonPageGroup11.ItemLinks.Add(buttonResourceEdit);
            ribbonPageGroup11.ItemLinks.Add(buttonResourceRemove);
            ribbonPageGroup11.ItemLinks.Add(buttonResourcesSave);
            ribbonPageGroup11.Name = "ribbonPageGroup11";
            ribbonPageGroup11.ShowCaptionButton = false;
            ribbonPageGroup11.Text = StringRes.источники;
            // 
            // ribbonPageGroup9
            // 
            ribbonPageGroup9.ItemLinks.Add(bLoadNow);
            ribbonPageGroup9.ItemLinks.Add(bCheckNow);
            ribbonPageGroup9.ItemLinks.Add(bCheckNowAlive);
            ribbonPageGroup9.Name = "ribbonPageGroup9";
            ribbonPageGroup9.ShowCaptionButton = false;
            ribbonPageGroup9.Text = StringRes.действия;
            // 
            // pageGroupTable
            // 
            pageGroupTable.ItemLinks.Add(iResourceExpand);
            pageGroupTable.ItemLinks.Add(iResourceCollapse);
            pageGroupTable.ItemLinks.Add(iResourceIsShowStatusBar);
            pageGroupTable.ItemLinks.Add(iResourceDownloadParams);
            pageGroupTable.ItemLinks.Add(buttonResourceDeleteProxies);
            pageGroupTable.ItemLinks.Add(iResourceBlackList);
            pageGroupTable.ItemsLayout = RibbonPageGroupItemsLayout.TwoRows;
            pageGroupTable.Name = "pageGroupTable";
            pageGroupTable.ShowCaptionButton = false;
            pageGroupTable.Text = StringRes.дополнительно;
            // 
            // ribbonPageGroupAwm
            // 
            ribbonPageGroupAwm.ItemLinks.Add(iAwmProxy);
            ribbonPageGroupAwm.Name = "ribbonPageGroupAwm";
            ribbonPageGroupAwm.ShowCaptionButton = false;
            ribbonPageGroupAwm.Visible = false;
            // 
            // pageFilters
            // 
            pageFilters.Groups.AddRange(new RibbonPageGroup[] {
                ribbonPageGroup1,
                ribbonPageGroup2});
            pageFilters.Name = "pageFilters";
            pageFilters.Text = StringRes.фильтры;
            // 
            // ribbonPageGroup1
            // 
            ribbonPageGroup1.AllowTextClipping = false;
            ribbonPageGroup1.ImageOptions.Image = Resources.filterItems;
            ribbonPageGroup1.ItemLinks.Add(buttonFilterNew);
            ribbonPageGroup1.ItemLinks.Add(buttonFilterClear);
            ribbonPageGroup1.ItemLinks.Add(buttonFilterSave);
            ribbonPageGroup1.Name = "ribbonPageGroup1";
            ribbonPageGroup1.ShowCaptionButton = false;
            ribbonPageGroup1.Text = StringRes.панель_сборки;
            // 
            // ribbonPageGroup2
            // 
            ribbonPageGroup2.AllowTextClipping = false;
            ribbonPageGroup2.ImageOptions.Image = Resources.filtersList;
            ribbonPageGroup2.ItemLinks.Add(buttonFilterListLoad);
            ribbonPageGroup2.ItemLinks.Add(buttonFilterListDelete);
            ribbonPageGroup2.Name = "ribbonPageGroup2";
            ribbonPageGroup2.ShowCaptionButton = false;
            ribbonPageGroup2.Text = StringRes.список_фильтров;
            // 
            // pageRules
            // 
            pageRules.Groups.AddRange(new RibbonPageGroup[] {
                ribbonPageGroup3,
                ribbonPageGroup4});
            pageRules.Name = "pageRules";
            pageRules.Text = StringRes.правила;
            // 
            // ribbonPageGroup3
            // 
            ribbonPageGroup3.ImageOptions.Image = Resources.filterItems;
            ribbonPageGroup3.ItemLinks.Add(buttonRuleNew);
            ribbonPageGroup3.ItemLinks.Add(buttonRuleClear);
            ribbonPageGroup3.ItemLinks.Add(buttonRuleSave);
            ribbonPageGroup3.Name = "ribbonPageGroup3";
            ribbonPageGroup3.ShowCaptionButton = false;
            ribbonPageGroup3.Text = StringRes.панель_сборки;
            // 
            // ribbonPageGroup4
            // 
            ribbonPageGroup4.ImageOptions.Image = Resources.filtersList;
            ribbonPageGroup4.ItemLinks.Add(buttonRuleListLoad);
            ribbonPageGroup4.ItemLinks.Add(buttonRuleListDelete);
            ribbonPageGroup4.ItemLinks.Add(iRulesRestoreDefault);
            ribbonPageGroup4.Name = "ribbonPageGroup4";
            ribbonPageGroup4.ShowCaptionButton = false;
            ribbonPageGroup4.Text = StringRes.список_правил;
            // 
            // pageProxies
            // 
            pageProxies.Groups.AddRange(new RibbonPageGroup[] {
                ribbonPageGroup6,
                ribbonPageGroup8});
            pageProxies.Name = "pageProxies";
            pageProxies.Text = StringRes.прокси;
            // 
            // ribbonPageGroup6
            // 
            ribbonPageGroup6.ItemLinks.Add(iProxyDemoRules);
            ribbonPageGroup6.ItemLinks.Add(buttonProxyCopy);
            ribbonPageGroup6.ItemLinks.Add(buttonProxySave);
            ribbonPageGroup6.ItemLinks.Add(buttonProxiesDeleteAlive);
            ribbonPageGroup6.Name = "ribbonPageGroup6";
            ribbonPageGroup6.ShowCaptionButton = false;
            ribbonPageGroup6.Text = StringRes.действия;
            // 
            // ribbonPageGroup8
            // 
            ribbonPageGroup8.ItemLinks.Add(iProxyShowRating);
            ribbonPageGroup8.ItemLinks.Add(iProxyShowAdd);
            ribbonPageGroup8.Name = "ribbonPageGroup8";
            ribbonPageGroup8.ShowCaptionButton = false;
            ribbonPageGroup8.Text = StringRes.вид;
            // 
            // pageOutput
            // 
            pageOutput.Groups.AddRange(new RibbonPageGroup[] {
                ribbonPageGroup5});
            pageOutput.Name = "pageOutput";
            pageOutput.Text = StringRes.выдача;
            // 
            // ribbonPageGroup5
            // 
            ribbonPageGroup5.ItemLinks.Add(buttonOutputTaskNew);
            ribbonPageGroup5.ItemLinks.Add(buttonOutputTaskEdit);
            ribbonPageGroup5.ItemLinks.Add(buttonOutputTaskDelete);
            ribbonPageGroup5.Name = "ribbonPageGroup5";
            ribbonPageGroup5.ShowCaptionButton = false;
            ribbonPageGroup5.Text = StringRes.управление_задачами;
            // 
            // pageStats
            // 
            pageStats.Name = "pageStats";
            pageStats.Text = StringRes.статистика;
            // 
            // ribbonStatusBar1
            // 
            ribbonStatusBar1.ItemLinks.Add(barChannelTest);
            ribbonStatusBar1.ItemLinks.Add(barLabelAlarm);
            ribbonStatusBar1.ItemLinks.Add(barLabelConnect);
            ribbonStatusBar1.ItemLinks.Add(barLabelResources);
            ribbonStatusBar1.ItemLinks.Add(barLabelProxies);
            ribbonStatusBar1.Location = new System.Drawing.Point(0, 668);
            ribbonStatusBar1.Name = "ribbonStatusBar1";
            ribbonStatusBar1.Ribbon = ribbonControl1;
            ribbonStatusBar1.Size = new System.Drawing.Size(934, 31);
            // 
            // barManager1
            // 
            barManager1.AllowCustomization = false;
            barManager1.DockControls.Add(barDockControlTop);
            barManager1.DockControls.Add(barDockControlBottom);
            barManager1.DockControls.Add(barDockControlLeft);
            barManager1.DockControls.Add(barDockControlRight);
            barManager1.Form = this;
            barManager1.MaxItemId = 7;
            barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
                repositoryItemProgressBar1});
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Dock = DockStyle.Top;
            barDockControlTop.Location = new System.Drawing.Point(0, 0);
            barDockControlTop.Manager = barManager1;
            barDockControlTop.Size = new System.Drawing.Size(934, 0);
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Dock = DockStyle.Bottom;
            barDockControlBottom.Location = new System.Drawing.Point(0, 699);
            barDockControlBottom.Manager = barManager1;
            barDockControlBottom.Size = new System.Drawing.Size(934, 0);
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Dock = DockStyle.Left;
            barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            barDockControlLeft.Manager = barManager1;
            barDockControlLeft.Size = new System.Drawing.Size(0, 699);
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Dock = DockStyle.Right;
            barDockControlRight.Location = new System.Drawing.Point(934, 0);
            barDockControlRight.Manager = barManager1;
            barDockControlRight.Size = new System.Drawing.Size(0, 699);
            // 
            // repositoryItemProgressBar1
            // 
            repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
            // 
            // bar1
            // 
            bar1.BarName = "Custom 2";
            bar1.DockCol = 0;
            bar1.DockRow = 0;
            bar1.DockStyle = BarDockStyle.Top;
            bar1.OptionsBar.AllowRename = true;
            bar1.Text = "Custom 2";
            // 
            // panelMain
            // 
            panelMain.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelMain.Location = new System.Drawing.Point(543, 382);
            panelMain.Margin = new System.Windows.Forms.Padding(0);
            panelMain.Name = "panelMain";
            panelMain.Size = new System.Drawing.Size(358, 255);
            panelMain.TabIndex = 9;
            // 
            // notifyIcon1
            // 
            notifyIcon1.ContextMenuStrip = contextMenuStrip1;
            notifyIcon1.Icon = (System.Drawing.Icon)resources.GetObject("notifyIcon1.Icon");
            notifyIcon1.Text = "ProxyChecker";
            notifyIcon1.MouseClick += NotifyIcon1MouseClick;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                tsStart,
                tsStop});
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new System.Drawing.Size(139, 48);
            // 
            // tsStart
            // 
            tsStart.Image = Resources.cp_start16;
            tsStart.Name = "tsStart";
            tsStart.Size = new System.Drawing.Size(138, 22);
            tsStart.Tag = StringRes.запустить_потоки_проксичекера;
            tsStart.Text = StringRes.запустить;
            tsStart.Click += TsStartClick;
            // 
            // tsStop
            // 
            tsStop.Image = Resources.pc_stop16;
            tsStop.Name = "tsStop";
            tsStop.Size = new System.Drawing.Size(138, 22);
            tsStop.Tag = StringRes.остановить_потоки_проксичекера;
            tsStop.Text = StringRes.остановить;
            tsStop.Click += TsStopClick;
            // 
            // barCheckItem1
            // 
            barCheckItem1.Name = "barCheckItem1";
            // 
            // ProxyChecker2Component
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(934, 699);
            Controls.Add(backstageViewControl1);
            Controls.Add(panelMain);
            Controls.Add(ribbonStatusBar1);
            Controls.Add(ribbonControl1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MinimumSize = new System.Drawing.Size(838, 610);
            Name = "ProxyChecker2Component";
            Ribbon = ribbonControl1;
            StartPosition = FormStartPosition.CenterScreen;
            StatusBar = ribbonStatusBar1;
            Text = "ProxyChecker";
            FormClosing += ProxyChecker2ComponentFormClosing;
            Resize += ProxyChecker2ComponentResize;
            ((System.ComponentModel.ISupportInitialize)ribbonControl1).EndInit();
            ((System.ComponentModel.ISupportInitialize)backstageViewControl1).EndInit();
            backstageViewControl1.ResumeLayout(false);
            backstageViewClientControl2.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)ceIsMinimizeToTray.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)ceIsDiasebleErrorReports.Properties).EndInit();
            backstageViewClientControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)repositoryItemProgressBar2).EndInit();
            ((System.ComponentModel.ISupportInitialize)barManager1).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemProgressBar1).EndInit();
            ((System.ComponentModel.ISupportInitialize)panelMain).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
