using System;
using System.Drawing;
using System.Windows.Forms;
using CommonTypes;
using DevExpress.XtraEditors;
using Global;
using ProxyChecker2.Design.Dialogs.SimpleSettingsDialogs;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Controls
{
    /// <summary>
    /// The main page: the three stages of the work (sources, checking, alive proxies), each with
    /// its switches, its figures, its settings and a graph of the last minutes. The main window
    /// keeps the switches in step with the sources page and the settings.
    /// </summary>
    public class ManagementControl : XtraUserControl
    {
        private const int DataIntervalMs = 1000;

        public CheckButton cbAutoload;
        public CheckButton cbAutosearch;
        public CheckButton cbCheck;
        public CheckButton cbClear;
        public SimpleButton bOutputProxies;
        public SimpleButton awmFreeProxy;

        private readonly LabelControl _lResources = CreateFigureLabel();
        private readonly LabelControl _lProxies = CreateFigureLabel();
        private readonly LabelControl _lAlive = CreateFigureLabel();
        private readonly LabelControl _lState = new LabelControl { AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
        private readonly LabelControl _lCheckThreads = CreateInfoLabel();
        private readonly LabelControl _lLiveTime = CreateInfoLabel();
        private readonly SpinEdit _seLoadThreads = new SpinEdit { Width = 70 };
        private readonly MonitorControl _monitorResources = new MonitorControl { Dock = DockStyle.Fill };
        private readonly MonitorControl _monitorChecked = new MonitorControl { Dock = DockStyle.Fill };
        private readonly MonitorControl _monitorAlive = new MonitorControl { Dock = DockStyle.Fill };
        private int _lastDataTick = Environment.TickCount - DataIntervalMs;
        private int _lastDiagramTick = Environment.TickCount - DataIntervalMs;
        private int _aliveResources, _resources, _proxies, _alive, _lastChecked = -1, _checkedPerInterval;

        public ManagementControl()
        {
            cbAutoload = CreateSwitch(ProxyChecker2StringResources.загрузка, ProxyChecker2StringResources.включить_автоматическую_загрузку_, Resources.DownloadSVG_16x16);
            cbAutosearch = CreateSwitch(ProxyChecker2StringResources.автопоиск, ProxyChecker2StringResources.включает_автоматический_поиск_в_и, Resources.SearchSVG_16x16);
            cbCheck = CreateSwitch(ProxyChecker2StringResources.проверка, ProxyChecker2StringResources.включить_автоматическую_проверку_, Resources.CheckSVG_16x16);
            cbClear = CreateSwitch(ProxyChecker2StringResources.очистка_прокси, ProxyChecker2StringResources.время_жизни_прокси, Resources.ClearSVG);
            awmFreeProxy = new SimpleButton { Text = ProxyChecker2StringResources.добавить_awm_прокси_в_программу, AutoSize = true };
            bOutputProxies = new SimpleButton { Text = "Выдача прокси", AutoSize = true };

            _seLoadThreads.Properties.IsFloatValue = false;
            _seLoadThreads.Properties.MinValue = 1;
            _seLoadThreads.Properties.MaxValue = GlobalManager.PCSettings.GetMaxDownloadThreadCount();
            _seLoadThreads.EditValue = GlobalManager.PCSettings.LoadProxiesValueByUser;
            _seLoadThreads.ValueChanged += delegate { GlobalManager.PCSettings.LoadProxiesValueByUser = (int)_seLoadThreads.Value; };
            _monitorAlive.ColorScheme = MonitorControl.ColorSchemeStruct.WhiteBlueScheme;

            var resourcesIcon = CreateIcon(Resources.sources, ProxyChecker2StringResources.источники);
            resourcesIcon.Click += delegate { ResourcesIconClick?.Invoke(this, EventArgs.Empty); };
            _lResources.Click += delegate { ResourcesIconClick?.Invoke(this, EventArgs.Empty); };
            var aliveIcon = CreateIcon(Resources.proxy, ProxyChecker2StringResources.живой_список);
            aliveIcon.Click += delegate { AliveProxiesIconClick?.Invoke(this, EventArgs.Empty); };
            _lAlive.Click += delegate { AliveProxiesIconClick?.Invoke(this, EventArgs.Empty); };

            var loadThreads = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            loadThreads.Controls.Add(new LabelControl { Text = ProxyChecker2StringResources.число_потоков, AutoSize = true, Margin = new Padding(3, 6, 3, 3) });
            loadThreads.Controls.Add(_seLoadThreads);

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 2 };
            for (int i = 0; i < 3; i++)
                table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3f));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.Controls.Add(CreateStage(ProxyChecker2StringResources.источники, _monitorResources,
                resourcesIcon, _lResources, cbAutoload, cbAutosearch, loadThreads, awmFreeProxy), 0, 0);
            table.Controls.Add(CreateStage(ProxyChecker2StringResources.проверка_прокси, _monitorChecked,
                CreateIcon(Resources.proxy, ProxyChecker2StringResources.проверка_прокси), _lProxies, cbCheck, _lCheckThreads), 1, 0);
            table.Controls.Add(CreateStage(ProxyChecker2StringResources.живой_список, _monitorAlive,
                aliveIcon, _lAlive, cbClear, _lLiveTime, bOutputProxies), 2, 0);
            table.Controls.Add(_lState, 0, 1);
            table.SetColumnSpan(_lState, 3);
            Controls.Add(table);
            Name = "ManagementControl";
            Size = new Size(900, 520);
            UpdateLabels();
        }

        public event EventHandler ResourcesIconClick;

        public event EventHandler AliveProxiesIconClick;

        /// <summary>
        /// The sources figure of the status bar: sources that loaded / all sources.
        /// </summary>
        public string TextForStatusResources { get; private set; } = string.Empty;

        /// <summary>
        /// The proxies figure of the status bar: alive proxies / all proxies.
        /// </summary>
        public string TextForStatusProxies { get; private set; } = string.Empty;

        /// <summary>
        /// The state of the checking connection: 1 no internet connection, 2 no check server
        /// answers, 3 a check server answers.
        /// </summary>
        public int ValueForConnectStatus
        {
            get
            {
                if (!InternetConnectionState.IsAvailable)
                    return 1;
                CheckingProcessorState state = GlobalManager.PCManager.ProcessorState;
                return state != null && state.WorkState == CheckingProcessorState.WorkStateEnum.Ready ? 3 : 2;
            }
        }

        /// <summary>
        /// Shows the switches' state and the settings they use.
        /// </summary>
        public void UpdateLabels()
        {
            ProxyChecker2.Configuration.ProxyCheckerSettings settings = GlobalManager.PCSettings;
            _seLoadThreads.EditValue = settings.LoadProxiesValueByUser;
            _lCheckThreads.Text = ProxyChecker2StringResources.число_потоков + ": " + settings.CheckProxiesValueByUser;
            _lLiveTime.Text = ProxyChecker2StringResources.время_жизни_прокси + ": " + settings.ProxyLiveTime + " " + ProxyChecker2StringResources.мин;
            _lState.Text = string.Format("{0}: {1}    {2}: {3}    {4}: {5}    {6}: {7}",
                ProxyChecker2StringResources.загрузка, StateText(cbAutoload),
                ProxyChecker2StringResources.автопоиск, StateText(cbAutosearch),
                ProxyChecker2StringResources.проверка, StateText(cbCheck),
                ProxyChecker2StringResources.очистка_прокси, StateText(cbClear));
        }

        /// <summary>
        /// Reads the figures again (at most once a second; the main window calls it far more
        /// often).
        /// </summary>
        public void RefreshData()
        {
            if (unchecked(Environment.TickCount - _lastDataTick) < DataIntervalMs)
                return;
            _lastDataTick = Environment.TickCount;

            _resources = GlobalManager.RQManager.CountOfResources;
            _aliveResources = GlobalManager.RQManager.CountOfAliveResources;
            _proxies = GlobalManager.PPManager.CountOfProxies;
            _alive = GlobalManager.PCManager.AliveListCount;
            int countOfChecked = GlobalManager.PCManager.CountOfChecked;
            _checkedPerInterval = _lastChecked < 0 ? 0 : Math.Max(0, countOfChecked - _lastChecked);
            _lastChecked = countOfChecked;

            TextForStatusResources = string.Format("{0}: {1}/{2}", ProxyChecker2StringResources.источники, _aliveResources, _resources);
            TextForStatusProxies = string.Format("{0}: {1}/{2}", ProxyChecker2StringResources.живых_прокси.TrimEnd(':'), _alive, _proxies);
            _lResources.Text = string.Format("{0}/{1}", _aliveResources, _resources);
            _lProxies.Text = string.Format("{0}: {1}", ProxyChecker2StringResources.всего, _proxies);
            _lAlive.Text = _alive.ToString();
        }

        /// <summary>
        /// Puts the latest figures on the graphs, once a second.
        /// </summary>
        public void RefreshDiagrams()
        {
            if (unchecked(Environment.TickCount - _lastDiagramTick) < DataIntervalMs)
                return;
            _lastDiagramTick = Environment.TickCount;
            _monitorResources.PutValue(_aliveResources);
            _monitorChecked.PutValue(_checkedPerInterval);
            _monitorAlive.PutValue(_alive);
        }

        /// <summary>
        /// Enables or disables the switches that start loading and checking.
        /// </summary>
        public void AllowControl(bool isEnabled)
        {
            cbAutoload.Enabled = isEnabled;
            cbCheck.Enabled = isEnabled;
        }

        private static string StateText(CheckBox checkBox)
        {
            return checkBox.Checked ? ProxyChecker2StringResources.включено : ProxyChecker2StringResources.отключено;
        }

        private static CheckButton CreateSwitch(string text, string toolTip, DevExpress.Utils.Svg.SvgImage image)
        {
            var button = new CheckButton { Text = text, ToolTip = toolTip, Size = new Size(150, 28), AllowFocus = false };
            button.ImageOptions.SvgImage = image;
            return button;
        }

        private static LabelControl CreateFigureLabel()
        {
            var label = new LabelControl { AutoSize = true, Text = "0", Cursor = Cursors.Hand };
            label.Appearance.Font = new Font("Tahoma", 14F, FontStyle.Bold);
            return label;
        }

        private static LabelControl CreateInfoLabel()
        {
            return new LabelControl { AutoSize = true, Margin = new Padding(3, 6, 3, 3) };
        }

        private static PictureEdit CreateIcon(Image image, string toolTip)
        {
            var icon = new PictureEdit { Image = image, Size = new Size(40, 40), Cursor = Cursors.Hand };
            new ToolTip().SetToolTip(icon, toolTip);
            return icon;
        }

        /// <summary>
        /// One stage: a titled group with its controls in a column above its graph.
        /// </summary>
        private static GroupControl CreateStage(string title, MonitorControl monitor, params Control[] controls)
        {
            var flow = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
            flow.Controls.AddRange(controls);
            var group = new GroupControl { Text = title, Dock = DockStyle.Fill };
            group.Controls.Add(monitor);
            group.Controls.Add(flow);
            return group;
        }
    }
}
