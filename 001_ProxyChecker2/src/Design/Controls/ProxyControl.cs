/*
 * Shows the checker's alive proxies in a DevExpress grid, filtered through the post-filter rules
 * the user ticks, with one extra icon column for each check rule in the settings. RefreshData
 * drives each update: it syncs the rule checklist with the post-filter manager, syncs the rule
 * columns with the settings, then reapplies the rules and rebinds the grid only when the visible
 * rows changed. CurrentBindedList is the same list object as the provider's ShownInGridProxies, so
 * a grid data-source row index points straight into it; both the rule-column value handler and the
 * double-click rule test rely on this. A temporary resource filter set by ShowResourceRule
 * replaces the checked rules until it is reset or saved as a named rule. The host is told through
 * three events: switch to the rules tab, enable buttons by row count, and re-check the rules
 * button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonTypes;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Layout;
using NLog;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Filters;
using ProxyChecker2.Filters.Post;
using ProxyChecker2.Filters.Pre;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;
using ProxyChecker2.ProxyResources;
using ProxyChecker2.Proxies;
using ThemeManager;

namespace ProxyChecker2.Design.Controls
{
    /// <summary>
    /// Гриды для вывода результатов
    /// </summary>
    public class ProxyControl : XtraUserControl
    {
        /// <summary>
        /// Event for Design.Controls.TaskManager
        /// </summary>
        public event EventHandler SelectRulesTab;
        /// <summary>
        /// Raised after each real rebind in ReApplyRules, with IsEnabled true only when at least
        /// one proxy is shown.
        /// </summary>
        public event EventHandler<ButtonsEnabledEventArgs> ButtonsEnabledChanged;
        /// <summary>
        /// Raised after BCreateRule_Click has stored a new named rule, so the host can update its
        /// rules button.
        /// </summary>
        public event EventHandler CheckShowRulesButton;

        #region Простые переменные класса
        private IContainer components;
        private ToolTipController toolTipController;
        private GridControl proxyGrid;
        private GridView gridView1;
        private GridColumn colPort;
        private GridColumn colRating;
        private GridColumn colIpString;
        private GridColumn colRealIpString;
        private GridColumn colLastCheckTimeString;
        private GridColumn colProxyTypeString;
        private GridColumn colIsAnonymous;
        private GridColumn colIsSuspect;
        private GridColumn colCountryName;
        private GridColumn colCountryIconNumber;
        /// <summary>
        /// Image combo for the country column: value i shows image i of icFlags, which
        /// InitializeComponent builds from the FlagCodes table.
        /// </summary>
        private RepositoryItemImageComboBox cbFlagIcons;
        private GridColumn colLatency;
        private GridColumn colReferer;
        private GridColumn colCookie;
        private GridColumn colPOST;
        private GridColumn colHttps;
        /// <summary>
        /// Image combo shared by the feature columns and every rule column: 0 and 1 and 2 and 3
        /// pick the question, cancel, accept and none icons of icFeatureSVG.
        /// </summary>
        private RepositoryItemImageComboBox cbFeature;
        private GridColumn colLastUsingTime;
        private RepositoryItemImageComboBox cbRating;
        private CheckedListBoxControl checkedLBPostFilters;
        private SaveFileDialog saveFileDialog;
        /// <summary>
        /// Bound to GlobalManager.ProxiesProvider, with the grid reading its ShownInGridProxies
        /// member; the designer sets only the type, so ReApplyRules assigns the instance on the
        /// first rebind.
        /// </summary>
        private BindingSource proxyProviderBindingSource;
        private GridColumn colIsElite;
        /// <summary>
        /// Visibility applied to colGoogle and to every rule column; changed by
        /// ProxyShowAddItemClick and reapplied on each RefreshRuleColumns.
        /// </summary>
        private bool _showAdditionalColumns = true;
        private ImageCollection icFlags;
        private ImageCollection icHeaders;
        private ImageCollection ratingStars;
        private GridColumn colSpeed;
        private GridColumn colGoogle;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel3;
        private TableLayoutPanel tableLayoutPanel4;
        private TableLayoutPanel tableLayoutPanel5;
        private LabelControl labelControl1;
        private LabelControl labelControl2;
        private LabelControl labelControl3;
        private LabelControl labelControl4;
        private LabelControl labelControl5;
        private LabelControl labelControl6;
        private LabelControl labelControl7;
        private LabelControl lCheckCount;
        private LabelControl lCountInList;
        private LabelControl lCountAlive;
        private XtraScrollableControl xtraScrollableControl1;
        private SimpleButton bConfigRules;
        private TableLayoutPanel tResourceRule;
        private SimpleButton bRemoveRule;
        private LabelControl lResourceRuleTitle;
        private SimpleButton bCreateRule;
        private LabelControl lResourceRuleName;
        /// <summary>
        /// Temporary resource filter from ShowResourceRule; while non-null it replaces all checked
        /// post-filters in ReApplyRules. It is cleared by the reset button, by any check change in
        /// the rule list, and after it is saved as a named rule.
        /// </summary>
        private Filter _tmpFilter;
        /// <summary>
        /// Only read here: when true, check changes in the rule list leave the temporary filter and
        /// the rebind flag alone.
        /// </summary>
        private bool _ignoreEvents;
        /// <summary>
        /// After the first rebind this is the provider's ShownInGridProxies instance itself, so it
        /// always holds the rows in grid data-source order.
        /// </summary>
        public List<Proxy> CurrentBindedList = new List<Proxy>();
        private bool _isFullZPC = false;
        /// <summary>
        /// Forces the next ReApplyRules to rebind even when the filtered rows match the shown ones,
        /// e.g. after a rule column was added or the rule list changed.
        /// </summary>
        private bool _isNeedReinitProxies = true;
        /// <summary>
        /// Rule id to its grid column; the key is also the column's FieldName, which is how rule
        /// columns are told apart from bound columns.
        /// </summary>
        private readonly SortedList<Guid, GridColumn> _additionalColumns = new SortedList<Guid, GridColumn>();
        /// <summary>
        /// Rule id to the header image added to icHeaders for that column; CreateColumn looks it up
        /// to find the image index.
        /// </summary>
        private readonly SortedList<Guid, Bitmap> _additionalImages = new SortedList<Guid, Bitmap>();
        private static readonly Logger _log = LogManager.GetCurrentClassLogger();
        #endregion
        /// <summary>
        /// Builds the designer layout first, because every step below changes controls that
        /// InitializeComponent creates.
        /// </summary>
        public ProxyControl()
        {
            InitializeComponent();
            SetColors();

            gridView1.OptionsSelection.MultiSelect = true;
            
            #region Настройка основных колонок
            // The address cell stays read-only, so a click focuses the row but never opens an
            // editor.
            colIpString.OptionsColumn.AllowEdit = false;

            colPort.Visible = false;

            // Binds the address column to IpString, replacing the ProxyAddressStr field set by the
            // designer.
            colIpString.FieldName = "IpString";

            // This later setting is the one in effect, so the grid stays in single selection; the
            // double-click test reads only the focused row.
            gridView1.OptionsSelection.MultiSelect = false;
            #endregion

            #region Настройка основной области грида

            // Any check change in the rule list drops the temporary resource filter and forces a
            // rebind on the next refresh.
            checkedLBPostFilters.ItemCheck += CheckedLbPostFiltersItemCheck;
            // Supplies the values of the rule columns, which are unbound because their FieldName
            // is a rule id that is not a property of the proxy.
            gridView1.CustomUnboundColumnData += GridView1CustomUnboundColumnData;

            // The rating and time columns start hidden; ProxyShowRatingItemClick shows or hides
            // all three together.
            colLastUsingTime.Visible = colRating.Visible = colLastCheckTimeString.Visible = false;

            // Replaces the designer tooltip of the white-list column with a longer resource
            // string.
            colDnsbl.ToolTip = Properties.ProxyChecker2StringResources.не_содержится_в_чрных_спискахесли;

            #endregion
        }

        /// <summary>
        /// Releases only the designer container; the grid, image collections and layout panels are
        /// released as child controls of this one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Установка цветов на компонентах
        /// </summary>
        private void SetColors()
        {
            // In dark mode each counter gets a lighter colour than in light mode so it stays
            // readable on a dark background.
            this.lCheckCount.ForeColor = ThemeVariables.IsDarkMode ? System.Drawing.Color.FromArgb(255, 110, 110) : System.Drawing.Color.FromArgb(128, 64, 0);
            this.lCountInList.ForeColor = ThemeVariables.IsDarkMode ? System.Drawing.Color.FromArgb(10, 220, 160) : System.Drawing.Color.Green;
            this.lCountAlive.ForeColor = ThemeVariables.IsDarkMode ? System.Drawing.Color.FromArgb(90, 220, 255) : System.Drawing.Color.Teal;
        }
        /// <summary>
        /// Guards ProxyGridDoubleClick against a second run while the test request of the first is
        /// still going.
        /// </summary>
        private readonly object _syncClick = new object();
        private bool _clickUsed;
        //для вывода правил шлюзовости
        private void ProxyGridDoubleClick(object sender, EventArgs e)
        {
            // Claims the guard flag, or leaves at once when a test is already running; the finally
            // block below gives it back.
            lock (_syncClick)
                if (!_clickUsed)
                    _clickUsed = true;
                else
                    return;

            try
            {
                var mousePos = proxyGrid.PointToClient(Control.MousePosition);
                GridHitInfo hit = gridView1.CalcHitInfo(mousePos);
                // Only a double-click on a data cell can start a test; headers and empty space are
                // ignored.
                if (hit.HitTest == GridHitTest.RowCell)
                {
                    Guid id;
                    // Only rule columns have a Guid as FieldName (see CreateColumn), so a
                    // double-click on a built-in column does nothing.
                    if (Guid.TryParse(hit.Column.FieldName, out id))
                    {
                        // The data-source index, not the visible row handle, is used because
                        // CurrentBindedList is the grid's own list in source order, so the index
                        // stays correct after sorting.
                        int selectedRow = gridView1.GetFocusedDataSourceRowIndex();
                        var proxy = CurrentBindedList[selectedRow];

                        // The rule is looked up again in the settings, so a column whose rule was
                        // deleted but not yet removed by RefreshRuleColumns does nothing.
                        var rule = GlobalManager.PCSettings.CheckRules.Find(o => o.Id == id);
                        if (rule != null)
                        {
                            byte[] data;
                            string debugInfo;
                            int status;
                            using (
                                var taskInfo = new Global.SpecialForms.Splash(
                                    Properties.ProxyChecker2StringResources.проверка_правила, true, Point.Empty))
                            {
                                // Sends one request for the rule's URL through the clicked proxy.
                                // The timeout comes from the proxy's check timeout in
                                // milliseconds, or 10000 when none is set; a timeout of 7.5 s
                                // gives 7500. The cookie file gets a fresh Guid name in the trash
                                // folder, and the proxy is reached by its Url when set, else by
                                // its IP.
                                var buffer = new Global.Browser.ParseData
                                {
                                    Timeout =
                                        proxy.Data.Settings.ProxyCheckTimeout.HasValue
                                            ? (int)proxy.Data.Settings.ProxyCheckTimeout.Value.TotalMilliseconds
                                            : 10000,
                                    TargetAddress = rule.Url,
                                    Responce = 1,
                                    CookieFile = String.Format("{0}\\{1}", Global.GlobalSettings.TrashFolder, Guid.NewGuid()),
                                    ProxyAddress = (!String.IsNullOrEmpty(proxy.Url)) ? proxy.Url : proxy.Ip.ToString(),
                                    ProxyPort = proxy.Port,
                                    ProxyRequiresAuthorization = !String.IsNullOrEmpty(proxy.Login),
                                    ProxyLogin = proxy.Login,
                                    ProxyPassword = proxy.Password,
                                    ProxyProtocol = proxy.ProxyType
                                };

                                bool gzip;
                                string url;
                                string encoding;
                                // Runs while the splash is open; leaving the using block closes
                                // the splash before any result dialog appears.
                                ResourceDownloadInstance.DownloadDirectly(buffer, out debugInfo, out data, out status,
                                    out gzip, out url, out encoding,
                                    true, true, null);
                            }
                            // Only an HTTP 200 status shows the debug text of the exchange; any
                            // other status, including a failed connection, shows an error box
                            // instead.
                            if (status == 200)
                                new MemoDialog(Properties.ProxyChecker2StringResources.результат, debugInfo).ShowDialog(this);
                            else
                                XtraMessageBox.Show(this, Properties.ProxyChecker2StringResources.адрес_не_доступен, Properties.ProxyChecker2StringResources.ошибка, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures are only written to the debug log, so the user sees nothing when, for
                // example, the focused index is out of range.
                _log.Debug(exception, "Error in ProxyControl.ProxyGridDoubleClick");
            }
            finally
            {
                // Always frees the guard, so an exception cannot block all later double-clicks.
                lock (_syncClick)
                    _clickUsed = false;
            }
        }

        /// <summary>
        /// Fills a rule column cell from the proxy's CheckedRules text, which is a list of
        /// "id:status" pairs split by ";". Status "0" shows 2 (accept icon), status "2" shows 1
        /// (cancel icon), and a missing pair or any other status keeps 0 (question icon). For
        /// example "id:0;other:2" gives 2 in the column of id and 1 in the column of other.
        /// </summary>
        private void GridView1CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            Guid id;
            // Bound columns and any other field whose name is not a Guid are left to the grid's
            // normal binding.
            if (!Guid.TryParse(e.Column.FieldName, out id))
                return;
            
            // Set requests are ignored because rule columns are read-only.
            if (e.IsGetData)
            {
                e.Value = 0;//не проверялся

                // The index is checked against CurrentBindedList because the grid can ask for a
                // row while the list is being rebuilt.
                if (e.ListSourceRowIndex >= 0 && e.ListSourceRowIndex < CurrentBindedList.Count)
                {
                    var proxy = CurrentBindedList[e.ListSourceRowIndex];

                    var line = proxy.Data.CheckedRules;

                    if (string.IsNullOrEmpty(line))
                        return;

                    var data = line.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var info in data)
                    {
                        var subItems = info.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                        Guid itemId;
                        // Pairs without exactly two parts or with a bad Guid are skipped, not
                        // treated as errors.
                        if (subItems.Length == 2 && Guid.TryParse(subItems[0], out itemId))
                        {
                            if (itemId.Equals(id))
                            {
                                switch (subItems[1])
                                {
                                    case "0":
                                        e.Value = 2;
                                        break;
                                    case "2":
                                        e.Value = 1;
                                        break;
                                }
                                
                                // Stops at the first pair for this rule, so a later duplicate id
                                // is ignored.
                                return;
                            }
                        }
                    }
                }
            }
        }

        #region Обработчики событий


        private void ProxyGridControlLoad(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Bound in the constructor; any tick or untick in the rule list cancels the resource view
        /// and marks the grid for a rebind.
        /// </summary>
        void CheckedLbPostFiltersItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
        {
            if (_ignoreEvents) return;
            
            _tmpFilter = null;
            tResourceRule.Visible = false;
            _isNeedReinitProxies = true;
        }
        #endregion


        /// <summary>
        /// Обновляет список фильтров
        /// </summary>
        private void RefreshPostfiltersList()
        {
            // Clones are taken under the manager's lock, so the loop below works on a stable copy
            // while other threads may change the shared list.
            var list = new List<Filter>();
            lock (GlobalManager.PostFilterManager.Filters)
                foreach (Filter f in GlobalManager.PostFilterManager.Filters)
                    list.Add((Filter)f.Clone());

            var items = checkedLBPostFilters.Items;

            // Runs backwards so RemoveAt does not shift items that are still to be checked. Since
            // each entry of list is a fresh clone, matching goes through Filter equality.
            for (int i = items.Count - 1; i >= 0; i--)
                if (!list.Contains((Filter)items[i].Value))
                {
                    items.RemoveAt(i);
                    _isNeedReinitProxies = true;
                }

            for (int i = 0; i < list.Count; i++)
            {
                bool exist = false;

                foreach (CheckedListBoxItem item in items)
                {
                    if (list[i].Equals(item.Value))
                    {
                        exist = true;
                        break;
                    }
                }

                // Only missing filters are added, so kept items keep their check state between
                // refreshes.
                if (!exist)
                {
                    items.Add(list[i], list[i].Name);
                    _isNeedReinitProxies = true;
                }
            }
        }

        /// <summary>
        /// Shows the alive list through the source rule when one is set, else through every checked
        /// rule in turn (each keeps and sorts what the one before kept). The grid is bound again only
        /// when the rows changed, so its position is kept between refreshes.
        /// </summary>
        private void ReApplyRules()
        {
            // Works on a copy of the alive list, so filtering does not change the manager's own
            // list.
            List<Proxy> proxies = GlobalManager.PCManager.CopyOfAliveList;
            if (_tmpFilter != null)
                proxies = _tmpFilter.ApplyTo(proxies);
            else
                foreach (CheckedListBoxItem item in checkedLBPostFilters.Items)
                    if (item.CheckState == CheckState.Checked)
                        proxies = ((Filter)item.Value).ApplyTo(proxies);

            var shown = GlobalManager.ProxiesProvider.ShownInGridProxies;
            // Skips the rebind when no flag is set and the new rows are the same objects in the
            // same order as the shown ones; a rebind would move the grid's position and focus.
            if (!_isNeedReinitProxies && proxies.Count == shown.Count && !proxies.Where((p, i) => !ReferenceEquals(p, shown[i])).Any())
                return;
            _isNeedReinitProxies = false;
            // Refills the provider's list in place rather than replacing it, so the binding source
            // keeps pointing at the same list.
            shown.Clear();
            shown.AddRange(proxies);
            // From here on CurrentBindedList and the grid rows are one list, which the
            // double-click and unbound value code index directly.
            CurrentBindedList = shown;
            if (proxyProviderBindingSource.DataSource != GlobalManager.ProxiesProvider)
                proxyProviderBindingSource.DataSource = GlobalManager.ProxiesProvider;
            proxyGrid.RefreshDataSource();
            ButtonsEnabledChanged?.Invoke(this, new ButtonsEnabledEventArgs(shown.Count > 0));
        }

        /// <summary>
        /// Создаёт колонку для последующей привязки к ней данных о правиле
        /// </summary>
        private GridColumn CreateColumn(CheckRuleData data)
        {
            var view = gridView1;

            // AddField gives the column a label-based field name first; the next lines replace it
            // with the rule id.
            var column = view.Columns.AddField(data.GridLabel);

            //настраиваем колонку:
            column.Caption = data.GridLabel;
            // The rule id as FieldName is what GridView1CustomUnboundColumnData and
            // ProxyGridDoubleClick parse to find the rule.
            column.FieldName = data.Id.ToString();
            column.ColumnEdit = cbFeature;
            column.MaxWidth = 40;
            column.MinWidth = 40;
            column.OptionsColumn.AllowFocus = false;
            column.ToolTip = data.GridLabel;
            column.Visible = true;
            // Setting VisibleIndex to the column count puts each new rule column after all columns
            // that already exist.
            column.VisibleIndex = view.Columns.Count;
            column.Width = 40;
            column.OptionsColumn.AllowEdit = false;
            column.OptionsColumn.AllowShowHide = false;
            column.OptionsColumn.FixedWidth = true;
            column.OptionsColumn.ReadOnly = true;
            column.OptionsFilter.AllowFilter = false;
            // An integer unbound column makes the grid ask GridView1CustomUnboundColumnData for
            // every cell, and cbFeature turns the 0 to 3 result into an icon.
            column.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
            column.AppearanceCell.Options.UseTextOptions = true;
            column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            column.AppearanceHeader.Options.UseTextOptions = true;
            column.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            column.ImageAlignment = StringAlignment.Center;

            // Looks up the index of the image that RefreshRuleColumns put in _additionalImages for
            // this id; that method must store it before it calls CreateColumn.
            if (data.GridFavicon != null)
                column.ImageIndex = icHeaders.Images.IndexOf(_additionalImages[data.Id]);

            return column;
        }

        /// <summary>
        /// Keeps one column for each check rule of the settings, shown with the other additional
        /// columns: a new rule gets its column and header image, a deleted rule loses its column.
        /// </summary>
        private void RefreshRuleColumns()
        {
            var rules = GlobalManager.PCSettings.CheckRules;
            // Columns of rules no longer in the settings are dropped. ToList takes a snapshot,
            // because removing from _additionalColumns while enumerating its keys would throw.
            foreach (var id in _additionalColumns.Keys.Where(id => rules.All(r => r.Id != id)).ToList())
            {
                gridView1.Columns.Remove(_additionalColumns[id]);
                _additionalColumns.Remove(id);
                _additionalImages.Remove(id);
                _isNeedReinitProxies = true;
            }
            // Each rule without a column gets its favicon stored and added to icHeaders before
            // CreateColumn runs, so CreateColumn can find the header image index.
            foreach (var rule in rules.Where(r => !_additionalColumns.ContainsKey(r.Id)).ToList())
            {
                var favicon = rule.GridFavicon;
                _additionalImages[rule.Id] = favicon;
                icHeaders.Images.Add(favicon);
                _additionalColumns.Add(rule.Id, CreateColumn(rule));
                _isNeedReinitProxies = true;
            }
            // Applied to every rule column, old and new, so the additional-columns toggle also
            // covers rules added later.
            foreach (var column in _additionalColumns.Values)
                column.Visible = _showAdditionalColumns;
        }


        #region Обработчики нажатий кнопок
        /// <summary>
        /// The rules list cannot be edited here; the host is asked to open the rules tab.
        /// </summary>
        void BConfigRules_Click(object sender, EventArgs e)
        {
            if (SelectRulesTab != null)
                SelectRulesTab(this, EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// Saves the temporary resource filter as a named post-filter. Nothing happens unless
        /// ShowResourceRule has set one.
        /// </summary>
        void BCreateRule_Click(object sender, EventArgs e)
        {
            if (_tmpFilter == null)
                return;

            // The regex accepts any name with at least one character, so the dialog itself rejects
            // an empty name.
            var dialog = new SimpleDialog(Properties.ProxyChecker2StringResources.создание_правила, "")
            {
                ValidationRegexp = new System.Text.RegularExpressions.Regex(@".+"),
                ErrorText = Properties.ProxyChecker2StringResources.введите_не_пустое_имя
            };
            if (dialog.ShowDialog() != DialogResult.OK || String.IsNullOrEmpty(dialog.EditText))
                return;

            var ruleName = dialog.EditText;

            lock (GlobalManager.PostFilterManager.Filters)
            {
                // Names must be unique in the manager; a clash shows a warning and leaves the
                // temporary filter as it is.
                bool used = GlobalManager.PostFilterManager.Filters.Find(f => f.Name == ruleName) != null;
                
                if (used)
                {
                    XtraMessageBox.Show(Properties.ProxyChecker2StringResources.правило_с_таким_именем_уже_сущест, Properties.ProxyChecker2StringResources.создание_правила, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            // The temporary filter object itself, not a copy, becomes the stored rule.
            _tmpFilter.Name = ruleName;
            lock (GlobalManager.PostFilterManager.Filters)
                GlobalManager.PostFilterManager.Filters.Add(_tmpFilter);
            

            // Puts the new rule into the checklist before the loop below can check it.
            RefreshPostfiltersList();

            // Leaves only the new rule checked, so after the reset below the grid shows the same
            // rows through the saved rule.
            foreach (CheckedListBoxItem item in checkedLBPostFilters.Items)
                item.CheckState = ((Filter)item.Value).Name == ruleName ? CheckState.Checked : CheckState.Unchecked;

            // Clears the temporary filter, rebinds through the checked rules and hides the banner.
            BRemoveRule_Click(null, null);
            
            if (CheckShowRulesButton != null)
                CheckShowRulesButton(this, EventArgs.Empty);
        }

        /// <summary>
        /// Drops the resource view. ReApplyRules runs here and again inside RefreshData; the second
        /// call returns early when nothing changed.
        /// </summary>
        void BRemoveRule_Click(object sender, EventArgs e)
        {
            _tmpFilter = null;
            ReApplyRules();
            RefreshData();
            tResourceRule.Visible = false;
        }

        #region Методы обновления
        /// <summary>
        /// Does nothing after disposal, as it can be called from outside after the control is gone.
        /// The order matters: the checklist and columns are synced before ReApplyRules reads them,
        /// and the counters read CurrentBindedList only after the rebind.
        /// </summary>
        public void RefreshData()
        {
            if (this.IsDisposed) return;
            RefreshPostfiltersList();
            RefreshRuleColumns();
            ReApplyRules();
            lCountInList.Text = CurrentBindedList.Count.ToString();
            lCountAlive.Text = GlobalManager.PCManager.AliveListCount.ToString();
            lCheckCount.Text = GlobalManager.PCManager.CountOfChecked.ToString();
        }
        #endregion

        #region Методы
        /// <summary>
        /// Shows a Yes/No message box and, on Yes, opens Program.URLPRODUCTPAGE through the shell.
        /// </summary>
        public void SaveShowInGridProxies()
        {
            if (XtraMessageBox.Show("Эта функция недоступна в Demo-версии. Перейти на страницу продукта для покупки?", Properties.ProxyChecker2StringResources.ошибка, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                System.Diagnostics.Process.Start(Program.URLPRODUCTPAGE);
        }

        /// <summary>
        /// Same behaviour as SaveShowInGridProxies: a Yes/No box, then the product page on Yes.
        /// </summary>
        public void CopyShowInGridProxies()
        {
            if (XtraMessageBox.Show("Эта функция недоступна в Demo-версии. Перейти на страницу продукта для покупки?", Properties.ProxyChecker2StringResources.ошибка, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                System.Diagnostics.Process.Start(Program.URLPRODUCTPAGE);
        }

        /// <summary>
        /// Asks for confirmation first and then empties the manager's alive list; the grid shows
        /// this on the next RefreshData.
        /// </summary>
        public void RemoveAllAliveProxies()
        {
            DialogResult result = XtraMessageBox.Show(ProxyChecker2.Properties.ProxyChecker2StringResources.вы_действительно_хотите_удалить_в, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
                GlobalManager.PCManager.ClearAliveList();
        }

        /// <summary>
        /// Shows or hides the rule list panel, which the designer hides at start, to match the bar
        /// check item.
        /// </summary>
        public void ProxyDemoRulesItemClick(object sender, ItemClickEventArgs e)
        {
            this.tableLayoutPanel1.Visible = ((BarCheckItem)e.Item).Checked;
        }

        /// <summary>
        /// Toggles the rating, last-check and last-use columns together, the same three the
        /// constructor hides.
        /// </summary>
        public void ProxyShowRatingItemClick(object sender, ItemClickEventArgs e)
        {
            colLastUsingTime.Visible
            = colRating.Visible
            = colLastCheckTimeString.Visible
            = ((BarCheckItem)e.Item).Checked;
        }

        /// <summary>
        /// Updates the flag before RefreshData, because RefreshRuleColumns reads it to show or hide
        /// every rule column.
        /// </summary>
        public void ProxyShowAddItemClick(object sender, ItemClickEventArgs e)
        {
            _showAdditionalColumns = ((BarCheckItem)e.Item).Checked;

            colGoogle.Visible = _showAdditionalColumns;

            RefreshData();
        }
        #endregion

        public void SetVariant()
        {
            _isFullZPC = true;
        }

        private GridColumn colDnsbl;

        /// <summary>
        /// Shows only the proxies taken from one source: it builds a one-item filter keyed by the
        /// source URI, shows the banner with that URI, and makes it replace the checked rules. The
        /// later RefreshData calls ReApplyRules again, which returns early when nothing changed.
        /// </summary>
        public void ShowResourceRule(Resource resource)
        {
            tResourceRule.Visible = true;
            lResourceRuleName.Text = resource.sURI;

            _tmpFilter = new Filter();
            _tmpFilter.Items.Add(new ResourceFilterItem
            {
                ParentResource = resource.sURI
            });

            ReApplyRules();

            RefreshData();
        }

        private SvgImageCollection icFeatureSVG;

        /// <summary>
        /// Shown value of each country flag entry; InitializeComponent gives entry i the value i
        /// and image i.
        /// </summary>
        private static readonly string[] FlagCodes =
        {
            "0", "ad", "ae", "af", "ag", "ai", "al", "am", "an", "ao", "ar", "as", "at", "au", "aw", "ax", "az",
            "ba", "bb", "bd", "be", "bf", "bg", "bh", "bi", "bj", "bm", "bn", "bo", "br", "bs", "bt", "bv", "bw", "by", "bz",
            "ca", "cc", "cd", "cf", "cg", "ch", "ci", "ck", "cl", "cm", "cn", "co", "cr", "cs", "cu", "cv", "cx", "cy", "cz",
            "de", "dj", "dk", "dm", "do", "dz", "ec", "ee", "eg", "eh", "en", "er", "es", "et",
            "fa", "fi", "fj", "fk", "fm", "fo", "fr", "ga", "gb", "gd", "ge", "gh", "gi", "gl", "gm", "gn", "gp", "gq", "gr", "gs", "gt", "gu", "gw", "gy",
            "hk", "hn", "hr", "ht", "hu", "id", "ie", "il", "in", "io", "iq", "ir", "is", "it", "jm", "jo", "jp",
            "ke", "kg", "kh", "ki", "km", "kn", "kp", "kr", "kw", "ky", "kz", "la", "lb", "lc", "li", "lk", "lr", "ls", "lt", "lu", "lv", "ly",
            "ma", "mc", "md", "mg", "mh", "mk", "ml", "mm", "mn", "mo", "mp", "mq", "mr", "ms", "mt", "mu", "mv", "mw", "mx", "my", "mz",
            "na", "nc", "ne", "nf", "ng", "ni", "nl", "no", "np", "nr", "nu", "nz", "om",
            "pa", "pe", "pf", "pg", "ph", "pk", "pl", "pm", "pn", "pr", "ps", "pt", "pw", "py", "qa", "ro", "rs", "ru", "rw",
            "sa", "sb", "sc", "sc", "sd", "se", "sg", "sh", "si", "sk", "sl", "sm", "sn", "so", "sr", "st", "sv", "sy", "sz",
            "tc", "td", "tf", "tg", "th", "tj", "tk", "tl", "tm", "tn", "to", "tr", "tt", "tv", "tw", "tz",
            "ua", "ug", "um", "us", "uy", "uz", "va", "vc", "ve", "vg", "vi", "vn", "vu", "wa", "wf", "ws", "ye", "yt", "za", "zm", "zw"
        };

        /// <summary>
        /// Key names for the icFlags images by index, with ".png" added; they run in step with
        /// FlagCodes, so code and image share an index.
        /// </summary>
        private static readonly string[] FlagImageNames =
        {
            "0", "ad", "ae", "af", "ag", "ai", "al", "am", "an", "ao", "ar", "as", "at", "au", "aw", "ax", "az",
            "ba", "bb", "bd", "be", "bf", "bg", "bh", "bi", "bj", "bm", "bn", "bo", "br", "bs", "bt", "bv", "bw", "by", "bz",
            "ca", "cc", "cd", "cf", "cg", "ch", "ci", "ck", "cl", "cm", "cn", "co", "cr", "cs", "cu", "cv", "cx", "cy", "cz",
            "de", "dj", "dk", "dm", "do", "dz", "ec", "ee", "eg", "eh", "england", "er", "es", "et",
            "fam", "fi", "fj", "fk", "fm", "fo", "fr", "ga", "gb", "gd", "ge", "gh", "gi", "gl", "gm", "gn", "gp", "gq", "gr", "gs", "gt", "gu", "gw", "gy",
            "hk", "hn", "hr", "ht", "hu", "id", "ie", "il", "in", "io", "iq", "ir", "is", "it", "jm", "jo", "jp",
            "ke", "kg", "kh", "ki", "km", "kn", "kp", "kr", "kw", "ky", "kz", "la", "lb", "lc", "li", "lk", "lr", "ls", "lt", "lu", "lv", "ly",
            "ma", "mc", "md", "mg", "mh", "mk", "ml", "mm", "mn", "mo", "mp", "mq", "mr", "ms", "mt", "mu", "mv", "mw", "mx", "my", "mz",
            "na", "nc", "ne", "nf", "ng", "ni", "nl", "no", "np", "nr", "nu", "nz", "om",
            "pa", "pe", "pf", "pg", "ph", "pk", "pl", "pm", "pn", "pr", "ps", "pt", "pw", "py", "qa", "ro", "rs", "ru", "rw",
            "sa", "sb", "sc", "scotland", "sd", "se", "sg", "sh", "si", "sk", "sl", "sm", "sn", "so", "sr", "st", "sv", "sy", "sz",
            "tc", "td", "tf", "tg", "th", "tj", "tk", "tl", "tm", "tn", "to", "tr", "tt", "tv", "tw", "tz",
            "ua", "ug", "um", "us", "uy", "uz", "va", "vc", "ve", "vg", "vi", "vn", "vu", "wales", "wf", "ws", "ye", "yt", "za", "zm", "zw"
        };

        /// <summary>
        /// Designer setup. The flag combo gets one item per FlagCodes entry with value and image
        /// equal to its index; icFlags loads its images from the resource stream and names them
        /// from FlagImageNames. cbFeature maps values 0 to 3 onto the first four SVG icons,
        /// cbRating maps rating strings "1" to "5" onto the star images, and icHeaders holds the
        /// header icons that rule columns append to.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ProxyControl));
            toolTipController = new ToolTipController();
            proxyGrid = new GridControl();
            proxyProviderBindingSource = new BindingSource();
            gridView1 = new GridView();
            colCountryIconNumber = new GridColumn();
            cbFlagIcons = new RepositoryItemImageComboBox();
            icFlags = new ImageCollection();
            colCountryName = new GridColumn();
            colIpString = new GridColumn();
            colPort = new GridColumn();
            colRealIpString = new GridColumn();
            colProxyTypeString = new GridColumn();
            colIsSuspect = new GridColumn();
            cbFeature = new RepositoryItemImageComboBox();
            icFeatureSVG = new SvgImageCollection();
            colIsAnonymous = new GridColumn();
            colDnsbl = new GridColumn();
            colIsElite = new GridColumn();
            colHttps = new GridColumn();
            colReferer = new GridColumn();
            colCookie = new GridColumn();
            colPOST = new GridColumn();
            colLatency = new GridColumn();
            colSpeed = new GridColumn();
            colRating = new GridColumn();
            cbRating = new RepositoryItemImageComboBox();
            ratingStars = new ImageCollection();
            colLastCheckTimeString = new GridColumn();
            colLastUsingTime = new GridColumn();
            colGoogle = new GridColumn();
            icHeaders = new ImageCollection();
            checkedLBPostFilters = new CheckedListBoxControl();
            saveFileDialog = new SaveFileDialog();
            tableLayoutPanel2 = new TableLayoutPanel();
            tableLayoutPanel1 = new TableLayoutPanel();
            labelControl1 = new LabelControl();
            bConfigRules = new SimpleButton();
            tableLayoutPanel3 = new TableLayoutPanel();
            tableLayoutPanel4 = new TableLayoutPanel();
            lCheckCount = new LabelControl();
            labelControl6 = new LabelControl();
            lCountAlive = new LabelControl();
            labelControl3 = new LabelControl();
            labelControl5 = new LabelControl();
            lCountInList = new LabelControl();
            xtraScrollableControl1 = new XtraScrollableControl();
            tableLayoutPanel5 = new TableLayoutPanel();
            labelControl7 = new LabelControl();
            labelControl4 = new LabelControl();
            labelControl2 = new LabelControl();
            tResourceRule = new TableLayoutPanel();
            lResourceRuleName = new LabelControl();
            bCreateRule = new SimpleButton();
            bRemoveRule = new SimpleButton();
            lResourceRuleTitle = new LabelControl();
            ((ISupportInitialize)proxyGrid).BeginInit();
            ((ISupportInitialize)proxyProviderBindingSource).BeginInit();
            ((ISupportInitialize)gridView1).BeginInit();
            ((ISupportInitialize)cbFlagIcons).BeginInit();
            ((ISupportInitialize)icFlags).BeginInit();
            ((ISupportInitialize)cbFeature).BeginInit();
            ((ISupportInitialize)icFeatureSVG).BeginInit();
            ((ISupportInitialize)cbRating).BeginInit();
            ((ISupportInitialize)ratingStars).BeginInit();
            ((ISupportInitialize)icHeaders).BeginInit();
            ((ISupportInitialize)checkedLBPostFilters).BeginInit();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
            xtraScrollableControl1.SuspendLayout();
            tableLayoutPanel5.SuspendLayout();
            tResourceRule.SuspendLayout();
            SuspendLayout();
            // 
            // toolTipController
            // 
            toolTipController.AutoPopDelay = 1000;
            // 
            // proxyGrid
            // 
            proxyGrid.DataMember = "ShownInGridProxies";
            proxyGrid.DataSource = proxyProviderBindingSource;
            proxyGrid.Dock = DockStyle.Fill;
            proxyGrid.Location = new Point(0, 0);
            proxyGrid.MainView = gridView1;
            proxyGrid.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            proxyGrid.MinimumSize = new Size(800, 200);
            proxyGrid.Name = "proxyGrid";
            proxyGrid.RepositoryItems.AddRange(new RepositoryItem[] { cbFlagIcons, cbFeature, cbRating });
            proxyGrid.Size = new Size(856, 453);
            proxyGrid.TabIndex = 11;
            proxyGrid.ViewCollection.AddRange(new BaseView[] { gridView1 });
            proxyGrid.DoubleClick += ProxyGridDoubleClick;
            // 
            // proxyProviderBindingSource
            // 
            proxyProviderBindingSource.DataSource = typeof(ProxyProvider);
            // 
            // gridView1
            // 
            gridView1.Columns.AddRange(new GridColumn[]
            {
                colCountryIconNumber, colCountryName, colIpString, colPort, colRealIpString, colProxyTypeString,
                colIsSuspect, colIsAnonymous, colDnsbl, colIsElite, colHttps, colReferer, colCookie, colPOST,
                colLatency, colSpeed, colRating, colLastCheckTimeString, colLastUsingTime, colGoogle
            });
            gridView1.GridControl = proxyGrid;
            gridView1.Images = icHeaders;
            gridView1.Name = "gridView1";
            gridView1.OptionsBehavior.AutoSelectAllInEditor = false;
            gridView1.OptionsMenu.EnableColumnMenu = false;
            gridView1.OptionsMenu.EnableFooterMenu = false;
            gridView1.OptionsMenu.EnableGroupPanelMenu = false;
            gridView1.OptionsView.ShowGroupPanel = false;
            gridView1.OptionsView.ShowHorizontalLines = DefaultBoolean.False;
            gridView1.OptionsView.ShowVerticalLines = DefaultBoolean.False;
            // 
            // colCountryIconNumber
            // 
            colCountryIconNumber.AppearanceCell.Options.UseTextOptions = true;
            colCountryIconNumber.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            colCountryIconNumber.Caption = " ";
            colCountryIconNumber.ColumnEdit = cbFlagIcons;
            colCountryIconNumber.FieldName = "CountryIconNumber";
            colCountryIconNumber.ImageOptions.Alignment = StringAlignment.Center;
            colCountryIconNumber.MinWidth = 30;
            colCountryIconNumber.Name = "colCountryIconNumber";
            colCountryIconNumber.OptionsColumn.AllowEdit = false;
            colCountryIconNumber.OptionsColumn.AllowFocus = false;
            colCountryIconNumber.OptionsColumn.AllowShowHide = false;
            colCountryIconNumber.OptionsColumn.AllowSize = false;
            colCountryIconNumber.OptionsColumn.AllowSort = DefaultBoolean.True;
            colCountryIconNumber.OptionsColumn.FixedWidth = true;
            colCountryIconNumber.OptionsColumn.ReadOnly = true;
            colCountryIconNumber.OptionsFilter.AllowFilter = false;
            colCountryIconNumber.ToolTip = Properties.ProxyChecker2StringResources.флаг;
            colCountryIconNumber.Visible = true;
            colCountryIconNumber.VisibleIndex = 0;
            colCountryIconNumber.Width = 30;
            // 
            // cbFlagIcons
            // 
            cbFlagIcons.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            cbFlagIcons.GlyphAlignment = HorzAlignment.Center;
            var flagItems = new ImageComboBoxItem[FlagCodes.Length];
            for (int i = 0; i < FlagCodes.Length; i++)
                flagItems[i] = new ImageComboBoxItem(FlagCodes[i], i, i);
            cbFlagIcons.Items.AddRange(flagItems);
            cbFlagIcons.Name = "cbFlagIcons";
            cbFlagIcons.SmallImages = icFlags;
            // 
            // icFlags
            // 
            icFlags.ImageSize = new Size(16, 11);
            icFlags.ImageStream = (ImageCollectionStreamer)resources.GetObject("icFlags.ImageStream");
            for (int i = 0; i < FlagImageNames.Length; i++)
                icFlags.Images.SetKeyName(i, FlagImageNames[i] + ".png");
            // 
            // colCountryName
            // 
            colCountryName.AppearanceCell.Options.UseTextOptions = true;
            colCountryName.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            colCountryName.AppearanceHeader.Options.UseTextOptions = true;
            colCountryName.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colCountryName.Caption = Properties.ProxyChecker2StringResources._страна;
            colCountryName.FieldName = "CountryName";
            colCountryName.ImageOptions.Alignment = StringAlignment.Center;
            colCountryName.MinWidth = 40;
            colCountryName.Name = "colCountryName";
            colCountryName.OptionsColumn.AllowEdit = false;
            colCountryName.OptionsColumn.AllowFocus = false;
            colCountryName.OptionsColumn.AllowShowHide = false;
            colCountryName.OptionsColumn.ReadOnly = true;
            colCountryName.OptionsFilter.AllowFilter = false;
            colCountryName.ToolTip = Properties.ProxyChecker2StringResources.страна;
            colCountryName.Visible = true;
            colCountryName.VisibleIndex = 1;
            colCountryName.Width = 40;
            // 
            // colIpString
            // 
            colIpString.AppearanceHeader.Options.UseTextOptions = true;
            colIpString.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colIpString.Caption = Properties.ProxyChecker2StringResources.адрес;
            colIpString.FieldName = "ProxyAddressStr";
            colIpString.MinWidth = 100;
            colIpString.Name = "colIpString";
            colIpString.OptionsColumn.AllowShowHide = false;
            colIpString.OptionsColumn.ReadOnly = true;
            colIpString.OptionsFilter.AllowFilter = false;
            colIpString.ToolTip = "IP";
            colIpString.Visible = true;
            colIpString.VisibleIndex = 2;
            colIpString.Width = 100;
            // 
            // colPort
            // 
            colPort.AppearanceCell.Options.UseTextOptions = true;
            colPort.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Far;
            colPort.Caption = Properties.ProxyChecker2StringResources.порт;
            colPort.FieldName = "Port";
            colPort.ImageOptions.ImageIndex = 9;
            colPort.MinWidth = 60;
            colPort.Name = "colPort";
            colPort.OptionsColumn.AllowEdit = false;
            colPort.OptionsColumn.AllowFocus = false;
            colPort.OptionsColumn.AllowShowHide = false;
            colPort.OptionsColumn.ReadOnly = true;
            colPort.OptionsFilter.AllowFilter = false;
            colPort.ToolTip = Properties.ProxyChecker2StringResources.порт;
            colPort.Width = 60;
            // 
            // colRealIpString
            // 
            colRealIpString.AppearanceHeader.Options.UseTextOptions = true;
            colRealIpString.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colRealIpString.Caption = Properties.ProxyChecker2StringResources.реальный_адрес;
            colRealIpString.FieldName = "RealIpString";
            colRealIpString.MinWidth = 100;
            colRealIpString.Name = "colRealIpString";
            colRealIpString.OptionsColumn.AllowShowHide = false;
            colRealIpString.OptionsColumn.ReadOnly = true;
            colRealIpString.OptionsFilter.AllowFilter = false;
            colRealIpString.ToolTip = "Real IP";
            colRealIpString.Visible = true;
            colRealIpString.VisibleIndex = 3;
            colRealIpString.Width = 100;
            // 
            // colProxyTypeString
            // 
            colProxyTypeString.AppearanceCell.Options.UseTextOptions = true;
            colProxyTypeString.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            colProxyTypeString.AppearanceHeader.Options.UseTextOptions = true;
            colProxyTypeString.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colProxyTypeString.Caption = Properties.ProxyChecker2StringResources.тип;
            colProxyTypeString.FieldName = "ProxyTypeString";
            colProxyTypeString.MaxWidth = 50;
            colProxyTypeString.MinWidth = 50;
            colProxyTypeString.Name = "colProxyTypeString";
            colProxyTypeString.OptionsColumn.AllowEdit = false;
            colProxyTypeString.OptionsColumn.AllowFocus = false;
            colProxyTypeString.OptionsColumn.AllowShowHide = false;
            colProxyTypeString.OptionsColumn.ReadOnly = true;
            colProxyTypeString.OptionsFilter.AllowFilter = false;
            colProxyTypeString.ToolTip = Properties.ProxyChecker2StringResources.тип_прокси;
            colProxyTypeString.Visible = true;
            colProxyTypeString.VisibleIndex = 4;
            colProxyTypeString.Width = 50;
            // 
            // colIsSuspect
            // 
            colIsSuspect.AppearanceCell.Options.UseTextOptions = true;
            colIsSuspect.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            colIsSuspect.AppearanceHeader.Options.UseTextOptions = true;
            colIsSuspect.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colIsSuspect.Caption = Properties.ProxyChecker2StringResources._шлюзовый;
            colIsSuspect.ColumnEdit = cbFeature;
            colIsSuspect.FieldName = "IsSuspect";
            colIsSuspect.ImageOptions.Alignment = StringAlignment.Center;
            colIsSuspect.MaxWidth = 100;
            colIsSuspect.MinWidth = 40;
            colIsSuspect.Name = "colIsSuspect";
            colIsSuspect.OptionsColumn.AllowEdit = false;
            colIsSuspect.OptionsColumn.AllowFocus = false;
            colIsSuspect.OptionsColumn.AllowShowHide = false;
            colIsSuspect.OptionsColumn.FixedWidth = true;
            colIsSuspect.OptionsColumn.ReadOnly = true;
            colIsSuspect.OptionsFilter.AllowFilter = false;
            colIsSuspect.ToolTip = Properties.ProxyChecker2StringResources.реальный_ip_в_ответе_отличается_о;
            colIsSuspect.Visible = true;
            colIsSuspect.VisibleIndex = 5;
            colIsSuspect.Width = 60;
            // 
            // cbFeature
            // 
            cbFeature.AutoHeight = false;
            cbFeature.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            cbFeature.GlyphAlignment = HorzAlignment.Center;
            cbFeature.Items.AddRange(new ImageComboBoxItem[]
            {
                new ImageComboBoxItem(Properties.ProxyChecker2StringResources.не_известно, 0, 0),
                new ImageComboBoxItem(Properties.ProxyChecker2StringResources.не_поддерживается, 1, 1),
                new ImageComboBoxItem(Properties.ProxyChecker2StringResources.поддерживается, 2, 2),
                new ImageComboBoxItem(Properties.ProxyChecker2StringResources.каптча, 3, 3)
            });
            cbFeature.Name = "cbFeature";
            cbFeature.SmallImages = icFeatureSVG;
            // 
            // icFeatureSVG
            // 
            icFeatureSVG.Add("QuestionSVG_16x16", "QuestionSVG_16x16", typeof(Resources));
            icFeatureSVG.Add("CancelSVG_16x16", "CancelSVG_16x16", typeof(Resources));
            icFeatureSVG.Add("AcceptSVG_16x16", "AcceptSVG_16x16", typeof(Resources));
            icFeatureSVG.Add("NoneSVG_16x16", "NoneSVG_16x16", typeof(Resources));
            icFeatureSVG.Add("ErrorSVG_16x16", "ErrorSVG_16x16", typeof(Resources));
            // 
            // colIsAnonymous
            // 
            colIsAnonymous.AppearanceHeader.Options.UseTextOptions = true;
            colIsAnonymous.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colIsAnonymous.Caption = Properties.ProxyChecker2StringResources.анонимный;
            colIsAnonymous.ColumnEdit = cbFeature;
            colIsAnonymous.FieldName = "IsAnonymous";
            colIsAnonymous.ImageOptions.Alignment = StringAlignment.Center;
            colIsAnonymous.MaxWidth = 100;
            colIsAnonymous.MinWidth = 40;
            colIsAnonymous.Name = "colIsAnonymous";
            colIsAnonymous.OptionsColumn.AllowEdit = false;
            colIsAnonymous.OptionsColumn.AllowFocus = false;
            colIsAnonymous.OptionsColumn.AllowShowHide = false;
            colIsAnonymous.OptionsColumn.FixedWidth = true;
            colIsAnonymous.OptionsColumn.ReadOnly = true;
            colIsAnonymous.OptionsFilter.AllowFilter = false;
            colIsAnonymous.ToolTip = Properties.ProxyChecker2StringResources.скрывает_ли_прокси_ip_адрес;
            colIsAnonymous.Visible = true;
            colIsAnonymous.VisibleIndex = 6;
            colIsAnonymous.Width = 60;
            // 
            // colDnsbl
            // 
            colDnsbl.AppearanceCell.Options.UseTextOptions = true;
            colDnsbl.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            colDnsbl.AppearanceHeader.Options.UseTextOptions = true;
            colDnsbl.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colDnsbl.Caption = "White List";
            colDnsbl.ColumnEdit = cbFeature;
            colDnsbl.FieldName = "WhiteList";
            colDnsbl.MaxWidth = 100;
            colDnsbl.MinWidth = 40;
            colDnsbl.Name = "colDnsbl";
            colDnsbl.OptionsColumn.AllowEdit = false;
            colDnsbl.OptionsColumn.AllowFocus = false;
            colDnsbl.OptionsColumn.AllowShowHide = false;
            colDnsbl.OptionsColumn.FixedWidth = true;
            colDnsbl.OptionsColumn.ReadOnly = true;
            colDnsbl.OptionsFilter.AllowFilter = false;
            colDnsbl.ToolTip = Properties.ProxyChecker2StringResources.не_содержится_в_чрных_списках;
            colDnsbl.Visible = true;
            colDnsbl.VisibleIndex = 7;
            colDnsbl.Width = 50;
            // 
            // colIsElite
            // 
            colIsElite.AppearanceCell.Options.UseTextOptions = true;
            colIsElite.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            colIsElite.AppearanceHeader.Options.UseTextOptions = true;
            colIsElite.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colIsElite.Caption = "Elite";
            colIsElite.ColumnEdit = cbFeature;
            colIsElite.FieldName = "IsElite";
            colIsElite.ImageOptions.Alignment = StringAlignment.Center;
            colIsElite.MaxWidth = 100;
            colIsElite.Name = "colIsElite";
            colIsElite.OptionsColumn.AllowEdit = false;
            colIsElite.OptionsColumn.AllowFocus = false;
            colIsElite.OptionsColumn.AllowShowHide = false;
            colIsElite.OptionsColumn.FixedWidth = true;
            colIsElite.OptionsColumn.ReadOnly = true;
            colIsElite.OptionsFilter.AllowFilter = false;
            colIsElite.ToolTip = Properties.ProxyChecker2StringResources.элитность_high_anonymous;
            colIsElite.Visible = true;
            colIsElite.VisibleIndex = 8;
            colIsElite.Width = 50;
            // 
            // colHttps
            // 
            colHttps.AppearanceCell.Options.UseTextOptions = true;
            colHttps.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            colHttps.AppearanceHeader.Options.UseTextOptions = true;
            colHttps.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colHttps.Caption = "HTTPS";
            colHttps.ColumnEdit = cbFeature;
            colHttps.FieldName = "HttpsSupport";
            colHttps.ImageOptions.Alignment = StringAlignment.Center;
            colHttps.MaxWidth = 100;
            colHttps.MinWidth = 40;
            colHttps.Name = "colHttps";
            colHttps.OptionsColumn.AllowEdit = false;
            colHttps.OptionsColumn.AllowFocus = false;
            colHttps.OptionsColumn.AllowShowHide = false;
            colHttps.OptionsColumn.FixedWidth = true;
            colHttps.OptionsColumn.ReadOnly = true;
            colHttps.OptionsFilter.AllowFilter = false;
            colHttps.ToolTip = Properties.ProxyChecker2StringResources.поддержка_https;
            colHttps.Visible = true;
            colHttps.VisibleIndex = 9;
            colHttps.Width = 60;
            // 
            // colReferer
            // 
            colReferer.AppearanceCell.Options.UseTextOptions = true;
            colReferer.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            colReferer.AppearanceHeader.Options.UseTextOptions = true;
            colReferer.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colReferer.Caption = "Referer";
            colReferer.ColumnEdit = cbFeature;
            colReferer.FieldName = "RefererSupport";
            colReferer.ImageOptions.Alignment = StringAlignment.Center;
            colReferer.MaxWidth = 100;
            colReferer.MinWidth = 40;
            colReferer.Name = "colReferer";
            colReferer.OptionsColumn.AllowEdit = false;
            colReferer.OptionsColumn.AllowFocus = false;
            colReferer.OptionsColumn.AllowShowHide = false;
            colReferer.OptionsColumn.FixedWidth = true;
            colReferer.OptionsColumn.ReadOnly = true;
            colReferer.OptionsFilter.AllowFilter = false;
            colReferer.ToolTip = Properties.ProxyChecker2StringResources.поддержка_передачи_referer;
            colReferer.Visible = true;
            colReferer.VisibleIndex = 10;
            colReferer.Width = 60;
            // 
            // colCookie
            // 
            colCookie.AppearanceCell.Options.UseTextOptions = true;
            colCookie.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            colCookie.AppearanceHeader.Options.UseTextOptions = true;
            colCookie.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colCookie.Caption = "Cookies";
            colCookie.ColumnEdit = cbFeature;
            colCookie.FieldName = "CookieSupport";
            colCookie.ImageOptions.Alignment = StringAlignment.Center;
            colCookie.MaxWidth = 100;
            colCookie.MinWidth = 40;
            colCookie.Name = "colCookie";
            colCookie.OptionsColumn.AllowEdit = false;
            colCookie.OptionsColumn.AllowFocus = false;
            colCookie.OptionsColumn.AllowShowHide = false;
            colCookie.OptionsColumn.FixedWidth = true;
            colCookie.OptionsColumn.ReadOnly = true;
            colCookie.OptionsFilter.AllowFilter = false;
            colCookie.ToolTip = Properties.ProxyChecker2StringResources.поддержка_передачи_cookies;
            colCookie.Visible = true;
            colCookie.VisibleIndex = 11;
            colCookie.Width = 60;
            // 
            // colPOST
            // 
            colPOST.AppearanceCell.Options.UseTextOptions = true;
            colPOST.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            colPOST.AppearanceHeader.Options.UseTextOptions = true;
            colPOST.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colPOST.Caption = " POST";
            colPOST.ColumnEdit = cbFeature;
            colPOST.FieldName = "POSTSupport";
            colPOST.ImageOptions.Alignment = StringAlignment.Center;
            colPOST.MaxWidth = 100;
            colPOST.MinWidth = 40;
            colPOST.Name = "colPOST";
            colPOST.OptionsColumn.AllowEdit = false;
            colPOST.OptionsColumn.AllowFocus = false;
            colPOST.OptionsColumn.AllowShowHide = false;
            colPOST.OptionsColumn.FixedWidth = true;
            colPOST.OptionsColumn.ReadOnly = true;
            colPOST.OptionsFilter.AllowFilter = false;
            colPOST.ToolTip = Properties.ProxyChecker2StringResources.поддержка_post;
            colPOST.Visible = true;
            colPOST.VisibleIndex = 12;
            colPOST.Width = 60;
            // 
            // colLatency
            // 
            colLatency.AppearanceCell.Options.UseTextOptions = true;
            colLatency.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Far;
            colLatency.AppearanceHeader.Options.UseTextOptions = true;
            colLatency.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colLatency.Caption = Properties.ProxyChecker2StringResources.задержка;
            colLatency.FieldName = "LatencyString";
            colLatency.MaxWidth = 100;
            colLatency.MinWidth = 60;
            colLatency.Name = "colLatency";
            colLatency.OptionsColumn.AllowEdit = false;
            colLatency.OptionsColumn.AllowFocus = false;
            colLatency.OptionsColumn.AllowShowHide = false;
            colLatency.OptionsColumn.ReadOnly = true;
            colLatency.OptionsFilter.AllowFilter = false;
            colLatency.ToolTip = Properties.ProxyChecker2StringResources.задержка_ответа_прокси;
            colLatency.Visible = true;
            colLatency.VisibleIndex = 13;
            colLatency.Width = 60;
            // 
            // colSpeed
            // 
            colSpeed.AppearanceCell.Options.UseTextOptions = true;
            colSpeed.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Far;
            colSpeed.AppearanceHeader.Options.UseTextOptions = true;
            colSpeed.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colSpeed.Caption = Properties.ProxyChecker2StringResources.скорость;
            colSpeed.FieldName = "ProxySpeedString";
            colSpeed.MinWidth = 60;
            colSpeed.Name = "colSpeed";
            colSpeed.OptionsColumn.AllowEdit = false;
            colSpeed.OptionsColumn.AllowFocus = false;
            colSpeed.OptionsColumn.AllowShowHide = false;
            colSpeed.OptionsColumn.ReadOnly = true;
            colSpeed.OptionsFilter.AllowFilter = false;
            colSpeed.ToolTip = Properties.ProxyChecker2StringResources.скорость_прокси;
            colSpeed.Visible = true;
            colSpeed.VisibleIndex = 14;
            colSpeed.Width = 60;
            // 
            // colRating
            // 
            colRating.AppearanceHeader.Options.UseTextOptions = true;
            colRating.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colRating.Caption = Properties.ProxyChecker2StringResources.рейтинг;
            colRating.ColumnEdit = cbRating;
            colRating.FieldName = "RatingStr";
            colRating.MaxWidth = 90;
            colRating.MinWidth = 90;
            colRating.Name = "colRating";
            colRating.OptionsColumn.AllowEdit = false;
            colRating.OptionsColumn.AllowFocus = false;
            colRating.OptionsColumn.AllowShowHide = false;
            colRating.OptionsColumn.FixedWidth = true;
            colRating.OptionsColumn.ReadOnly = true;
            colRating.OptionsFilter.AllowFilter = false;
            colRating.ToolTip = Properties.ProxyChecker2StringResources.рейтинг;
            colRating.Visible = true;
            colRating.VisibleIndex = 15;
            colRating.Width = 90;
            // 
            // cbRating
            // 
            cbRating.AutoHeight = false;
            cbRating.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            cbRating.Items.AddRange(new ImageComboBoxItem[]
            {
                new ImageComboBoxItem("1", "1", 0),
                new ImageComboBoxItem("2", "2", 1),
                new ImageComboBoxItem("3", "3", 2),
                new ImageComboBoxItem("4", "4", 3),
                new ImageComboBoxItem("5", "5", 4)
            });
            cbRating.Name = "cbRating";
            cbRating.SmallImages = ratingStars;
            // 
            // ratingStars
            // 
            ratingStars.ImageSize = new Size(84, 16);
            ratingStars.ImageStream = (ImageCollectionStreamer)resources.GetObject("ratingStars.ImageStream");
            ratingStars.InsertImage(Resources.Stars1, "Stars1", typeof(Resources), 0);
            ratingStars.Images.SetKeyName(0, "Stars1");
            ratingStars.InsertImage(Resources.Stars2, "Stars2", typeof(Resources), 1);
            ratingStars.Images.SetKeyName(1, "Stars2");
            ratingStars.InsertImage(Resources.Stars3, "Stars3", typeof(Resources), 2);
            ratingStars.Images.SetKeyName(2, "Stars3");
            ratingStars.InsertImage(Resources.Stars4, "Stars4", typeof(Resources), 3);
            ratingStars.Images.SetKeyName(3, "Stars4");
            ratingStars.InsertImage(Resources.Stars5, "Stars5", typeof(Resources), 4);
            ratingStars.Images.SetKeyName(4, "Stars5");
            // 
            // colLastCheckTimeString
            // 
            colLastCheckTimeString.AppearanceCell.Options.UseTextOptions = true;
            colLastCheckTimeString.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            colLastCheckTimeString.AppearanceHeader.Options.UseTextOptions = true;
            colLastCheckTimeString.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colLastCheckTimeString.Caption = Properties.ProxyChecker2StringResources.время_проверки;
            colLastCheckTimeString.FieldName = "LastCheckTimeString";
            colLastCheckTimeString.MinWidth = 40;
            colLastCheckTimeString.Name = "colLastCheckTimeString";
            colLastCheckTimeString.OptionsColumn.AllowEdit = false;
            colLastCheckTimeString.OptionsColumn.AllowFocus = false;
            colLastCheckTimeString.OptionsColumn.AllowShowHide = false;
            colLastCheckTimeString.OptionsColumn.ReadOnly = true;
            colLastCheckTimeString.OptionsFilter.AllowFilter = false;
            colLastCheckTimeString.ToolTip = Properties.ProxyChecker2StringResources.время_проверки;
            colLastCheckTimeString.Visible = true;
            colLastCheckTimeString.VisibleIndex = 16;
            colLastCheckTimeString.Width = 40;
            // 
            // colLastUsingTime
            // 
            colLastUsingTime.AppearanceHeader.Options.UseTextOptions = true;
            colLastUsingTime.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colLastUsingTime.Caption = Properties.ProxyChecker2StringResources.последнее_использование;
            colLastUsingTime.FieldName = "LastUsingTimeString";
            colLastUsingTime.MinWidth = 40;
            colLastUsingTime.Name = "colLastUsingTime";
            colLastUsingTime.OptionsColumn.AllowEdit = false;
            colLastUsingTime.OptionsColumn.AllowFocus = false;
            colLastUsingTime.OptionsColumn.AllowShowHide = false;
            colLastUsingTime.OptionsColumn.ReadOnly = true;
            colLastUsingTime.OptionsFilter.AllowFilter = false;
            colLastUsingTime.ToolTip = Properties.ProxyChecker2StringResources.последнее_использование;
            colLastUsingTime.Visible = true;
            colLastUsingTime.VisibleIndex = 17;
            colLastUsingTime.Width = 40;
            // 
            // colGoogle
            // 
            colGoogle.AppearanceCell.Options.UseTextOptions = true;
            colGoogle.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            colGoogle.AppearanceHeader.Options.UseTextOptions = true;
            colGoogle.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            colGoogle.Caption = " ";
            colGoogle.ColumnEdit = cbFeature;
            colGoogle.FieldName = "IsNotBanned";
            colGoogle.ImageOptions.Alignment = StringAlignment.Center;
            colGoogle.ImageOptions.ImageIndex = 16;
            colGoogle.MaxWidth = 40;
            colGoogle.MinWidth = 40;
            colGoogle.Name = "colGoogle";
            colGoogle.OptionsColumn.AllowEdit = false;
            colGoogle.OptionsColumn.AllowFocus = false;
            colGoogle.OptionsColumn.AllowShowHide = false;
            colGoogle.OptionsColumn.FixedWidth = true;
            colGoogle.OptionsColumn.ReadOnly = true;
            colGoogle.OptionsFilter.AllowFilter = false;
            colGoogle.ToolTip = Properties.ProxyChecker2StringResources.запрос_на_google;
            colGoogle.Visible = true;
            colGoogle.VisibleIndex = 18;
            colGoogle.Width = 40;
            // 
            // icHeaders
            // 
            icHeaders.ImageStream = (ImageCollectionStreamer)resources.GetObject("icHeaders.ImageStream");
            icHeaders.Images.SetKeyName(0, "boolean_field_16.png");
            icHeaders.Images.SetKeyName(1, "clock_up_16.png");
            icHeaders.Images.SetKeyName(2, "cluster_16.png");
            icHeaders.Images.SetKeyName(3, "cookies_16.png");
            icHeaders.Images.SetKeyName(4, "form_16.png");
            icHeaders.Images.SetKeyName(5, "help_16.png");
            icHeaders.Images.SetKeyName(6, "Italy_16.png");
            icHeaders.Images.SetKeyName(7, "link_16.png");
            icHeaders.Images.SetKeyName(8, "lock_16.png");
            icHeaders.Images.SetKeyName(9, "port_16_hot.png");
            icHeaders.Images.SetKeyName(10, "private_detective_16.png");
            icHeaders.Images.SetKeyName(11, "private_detective_add_16.png");
            icHeaders.Images.SetKeyName(12, "colors_16.png");
            icHeaders.Images.SetKeyName(13, "rset_star.png");
            icHeaders.Images.SetKeyName(14, "rset_clock.png");
            icHeaders.Images.SetKeyName(15, "tachometer_16.png");
            icHeaders.Images.SetKeyName(16, "google_icon.png");
            icHeaders.Images.SetKeyName(17, "spamhous.png");
            // 
            // checkedLBPostFilters
            // 
            checkedLBPostFilters.CheckOnClick = true;
            tableLayoutPanel1.SetColumnSpan(checkedLBPostFilters, 2);
            checkedLBPostFilters.Cursor = Cursors.Default;
            checkedLBPostFilters.Dock = DockStyle.Fill;
            checkedLBPostFilters.ItemHeight = 24;
            checkedLBPostFilters.Location = new Point(3, 27);
            checkedLBPostFilters.Name = "checkedLBPostFilters";
            checkedLBPostFilters.SelectionMode = SelectionMode.None;
            checkedLBPostFilters.Size = new Size(244, 508);
            checkedLBPostFilters.TabIndex = 0;
            checkedLBPostFilters.ToolTip = Properties.ProxyChecker2StringResources.правила_фильтрации_прокси;
            // 
            // saveFileDialog
            // 
            saveFileDialog.FileName = "proxy_list";
            saveFileDialog.Filter = Properties.ProxyChecker2StringResources.текстовые_файлыtxtвсе_файлы;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Controls.Add(tableLayoutPanel1, 0, 0);
            tableLayoutPanel2.Controls.Add(tableLayoutPanel3, 1, 0);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Location = new Point(1, 1);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Size = new Size(1112, 538);
            tableLayoutPanel2.TabIndex = 28;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(checkedLBPostFilters, 0, 1);
            tableLayoutPanel1.Controls.Add(labelControl1, 0, 0);
            tableLayoutPanel1.Controls.Add(bConfigRules, 1, 0);
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(250, 538);
            tableLayoutPanel1.TabIndex = 29;
            tableLayoutPanel1.Visible = false;
            // 
            // labelControl1
            // 
            labelControl1.Anchor = AnchorStyles.Left;
            labelControl1.Appearance.Font = new Font("Verdana", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl1.Appearance.Options.UseFont = true;
            labelControl1.Location = new Point(13, 5);
            labelControl1.Margin = new System.Windows.Forms.Padding(13, 3, 3, 3);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new Size(60, 14);
            labelControl1.TabIndex = 1;
            labelControl1.Text = Properties.ProxyChecker2StringResources.правила874bf6f9_f19a_4e8f_991a_02980d4adbb2;
            labelControl1.ToolTip = Properties.ProxyChecker2StringResources.правила_фильтрации_прокси;
            // 
            // bConfigRules
            // 
            bConfigRules.Anchor = AnchorStyles.Right;
            bConfigRules.Location = new Point(157, 3);
            bConfigRules.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            bConfigRules.Name = "bConfigRules";
            bConfigRules.Size = new Size(90, 19);
            bConfigRules.TabIndex = 2;
            bConfigRules.Text = Properties.ProxyChecker2StringResources.настроить;
            bConfigRules.ToolTip = Properties.ProxyChecker2StringResources.перейти_к_настройке_правил;
            bConfigRules.Click += BConfigRules_Click;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.ColumnCount = 1;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.Controls.Add(tableLayoutPanel4, 0, 0);
            tableLayoutPanel3.Controls.Add(xtraScrollableControl1, 0, 2);
            tableLayoutPanel3.Controls.Add(tableLayoutPanel5, 0, 3);
            tableLayoutPanel3.Controls.Add(tResourceRule, 0, 1);
            tableLayoutPanel3.Dock = DockStyle.Fill;
            tableLayoutPanel3.Location = new Point(250, 0);
            tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 5;
            tableLayoutPanel3.RowStyles.Add(new RowStyle());
            tableLayoutPanel3.RowStyles.Add(new RowStyle());
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.RowStyles.Add(new RowStyle());
            tableLayoutPanel3.RowStyles.Add(new RowStyle());
            tableLayoutPanel3.Size = new Size(862, 538);
            tableLayoutPanel3.TabIndex = 30;
            // 
            // tableLayoutPanel4
            // 
            tableLayoutPanel4.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel4.ColumnCount = 7;
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel4.Controls.Add(lCheckCount, 5, 0);
            tableLayoutPanel4.Controls.Add(labelControl6, 4, 0);
            tableLayoutPanel4.Controls.Add(lCountAlive, 3, 0);
            tableLayoutPanel4.Controls.Add(labelControl3, 2, 0);
            tableLayoutPanel4.Controls.Add(labelControl5, 0, 0);
            tableLayoutPanel4.Controls.Add(lCountInList, 1, 0);
            tableLayoutPanel4.Location = new Point(10, 0);
            tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            tableLayoutPanel4.RowCount = 1;
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel4.Size = new Size(852, 24);
            tableLayoutPanel4.TabIndex = 29;
            // 
            // lCheckCount
            // 
            lCheckCount.Anchor = AnchorStyles.Left;
            lCheckCount.Appearance.BackColor = Color.Transparent;
            lCheckCount.Appearance.Font = new Font("Verdana", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            lCheckCount.Appearance.Options.UseBackColor = true;
            lCheckCount.Appearance.Options.UseFont = true;
            lCheckCount.Location = new Point(449, 5);
            lCheckCount.Name = "lCheckCount";
            lCheckCount.Size = new Size(8, 14);
            lCheckCount.TabIndex = 31;
            lCheckCount.Text = "0";
            lCheckCount.ToolTip = Properties.ProxyChecker2StringResources.сколько_всего_прокси_было_провере;
            // 
            // labelControl6
            // 
            labelControl6.Anchor = AnchorStyles.Left;
            labelControl6.Appearance.BackColor = Color.Transparent;
            labelControl6.Appearance.Font = new Font("Verdana", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl6.Appearance.Options.UseBackColor = true;
            labelControl6.Appearance.Options.UseFont = true;
            labelControl6.Location = new Point(334, 5);
            labelControl6.Name = "labelControl6";
            labelControl6.Size = new Size(109, 14);
            labelControl6.TabIndex = 16;
            labelControl6.Text = Properties.ProxyChecker2StringResources.число_проверок;
            labelControl6.ToolTip = Properties.ProxyChecker2StringResources.сколько_всего_проверок_было_сдела;
            // 
            // lCountAlive
            // 
            lCountAlive.Anchor = AnchorStyles.Left;
            lCountAlive.Appearance.BackColor = Color.Transparent;
            lCountAlive.Appearance.Font = new Font("Verdana", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            lCountAlive.Appearance.Options.UseBackColor = true;
            lCountAlive.Appearance.Options.UseFont = true;
            lCountAlive.Location = new Point(274, 5);
            lCountAlive.Name = "lCountAlive";
            lCountAlive.Size = new Size(8, 14);
            lCountAlive.TabIndex = 29;
            lCountAlive.Text = "0";
            lCountAlive.ToolTip = Properties.ProxyChecker2StringResources.сколько_всего_живых_прокси_имеетс;
            // 
            // labelControl3
            // 
            labelControl3.Anchor = AnchorStyles.Left;
            labelControl3.Appearance.BackColor = Color.Transparent;
            labelControl3.Appearance.Font = new Font("Verdana", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl3.Appearance.Options.UseBackColor = true;
            labelControl3.Appearance.Options.UseFont = true;
            labelControl3.Location = new Point(170, 5);
            labelControl3.Name = "labelControl3";
            labelControl3.Size = new Size(98, 14);
            labelControl3.TabIndex = 12;
            labelControl3.Text = Properties.ProxyChecker2StringResources.живых_прокси;
            labelControl3.ToolTip = Properties.ProxyChecker2StringResources.сколько_всего_живых_прокси_имеетс;
            // 
            // labelControl5
            // 
            labelControl5.Anchor = AnchorStyles.Left;
            labelControl5.Appearance.BackColor = Color.Transparent;
            labelControl5.Appearance.Font = new Font("Verdana", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl5.Appearance.Options.UseBackColor = true;
            labelControl5.Appearance.Options.UseFont = true;
            labelControl5.Location = new Point(3, 5);
            labelControl5.Name = "labelControl5";
            labelControl5.Size = new Size(101, 14);
            labelControl5.TabIndex = 13;
            labelControl5.Text = Properties.ProxyChecker2StringResources.число_в_списке;
            labelControl5.ToolTip = Properties.ProxyChecker2StringResources.количество_прокси_которые_удовлет;
            // 
            // lCountInList
            // 
            lCountInList.Anchor = AnchorStyles.Left;
            lCountInList.Appearance.BackColor = Color.Transparent;
            lCountInList.Appearance.Font = new Font("Verdana", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            lCountInList.Appearance.Options.UseBackColor = true;
            lCountInList.Appearance.Options.UseFont = true;
            lCountInList.Location = new Point(110, 5);
            lCountInList.Name = "lCountInList";
            lCountInList.Size = new Size(8, 14);
            lCountInList.TabIndex = 30;
            lCountInList.Text = "0";
            lCountInList.ToolTip = Properties.ProxyChecker2StringResources.количество_прокси_которые_удовлет;
            // 
            // xtraScrollableControl1
            // 
            xtraScrollableControl1.Controls.Add(proxyGrid);
            xtraScrollableControl1.Dock = DockStyle.Fill;
            xtraScrollableControl1.Location = new Point(3, 58);
            xtraScrollableControl1.Name = "xtraScrollableControl1";
            xtraScrollableControl1.Size = new Size(856, 453);
            xtraScrollableControl1.TabIndex = 30;
            // 
            // tableLayoutPanel5
            // 
            tableLayoutPanel5.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel5.ColumnCount = 3;
            tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel5.Controls.Add(labelControl7, 0, 0);
            tableLayoutPanel5.Controls.Add(labelControl4, 0, 0);
            tableLayoutPanel5.Controls.Add(labelControl2, 2, 0);
            tableLayoutPanel5.Location = new Point(0, 514);
            tableLayoutPanel5.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel5.Name = "tableLayoutPanel5";
            tableLayoutPanel5.RowCount = 1;
            tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel5.Size = new Size(862, 24);
            tableLayoutPanel5.TabIndex = 31;
            // 
            // labelControl7
            // 
            labelControl7.Anchor = AnchorStyles.Left;
            labelControl7.Appearance.ImageIndex = 1;
            labelControl7.Appearance.ImageList = icFeatureSVG;
            labelControl7.Appearance.Options.UseImageIndex = true;
            labelControl7.Appearance.Options.UseImageList = true;
            labelControl7.ImageAlignToText = ImageAlignToText.LeftCenter;
            labelControl7.Location = new Point(132, 3);
            labelControl7.Margin = new System.Windows.Forms.Padding(3, 3, 10, 3);
            labelControl7.Name = "labelControl7";
            labelControl7.Size = new Size(131, 20);
            labelControl7.TabIndex = 2;
            labelControl7.Text = Properties.ProxyChecker2StringResources._не_поддерживается;
            // 
            // labelControl4
            // 
            labelControl4.Anchor = AnchorStyles.Left;
            labelControl4.Appearance.ImageIndex = 2;
            labelControl4.Appearance.ImageList = icFeatureSVG;
            labelControl4.Appearance.Options.UseImageIndex = true;
            labelControl4.Appearance.Options.UseImageList = true;
            labelControl4.ImageAlignToText = ImageAlignToText.LeftCenter;
            labelControl4.Location = new Point(3, 3);
            labelControl4.Margin = new System.Windows.Forms.Padding(3, 3, 10, 3);
            labelControl4.Name = "labelControl4";
            labelControl4.Size = new Size(116, 20);
            labelControl4.TabIndex = 1;
            labelControl4.Text = Properties.ProxyChecker2StringResources._поддерживается;
            // 
            // labelControl2
            // 
            labelControl2.Anchor = AnchorStyles.Left;
            labelControl2.Appearance.ImageIndex = 0;
            labelControl2.Appearance.ImageList = icFeatureSVG;
            labelControl2.Appearance.Options.UseImageIndex = true;
            labelControl2.Appearance.Options.UseImageList = true;
            labelControl2.ImageAlignToText = ImageAlignToText.LeftCenter;
            labelControl2.Location = new Point(276, 3);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new Size(348, 20);
            labelControl2.TabIndex = 0;
            labelControl2.Text = Properties.ProxyChecker2StringResources.или_na__данная_проверка_не_выбран;
            // 
            // tResourceRule
            // 
            tResourceRule.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tResourceRule.BackColor = Color.CornflowerBlue;
            tResourceRule.ColumnCount = 4;
            tResourceRule.ColumnStyles.Add(new ColumnStyle());
            tResourceRule.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tResourceRule.ColumnStyles.Add(new ColumnStyle());
            tResourceRule.ColumnStyles.Add(new ColumnStyle());
            tResourceRule.Controls.Add(lResourceRuleName, 0, 0);
            tResourceRule.Controls.Add(bCreateRule, 1, 0);
            tResourceRule.Controls.Add(bRemoveRule, 2, 0);
            tResourceRule.Controls.Add(lResourceRuleTitle, 0, 0);
            tResourceRule.Location = new Point(3, 27);
            tResourceRule.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            tResourceRule.Name = "tResourceRule";
            tResourceRule.RowCount = 1;
            tResourceRule.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tResourceRule.Size = new Size(856, 28);
            tResourceRule.TabIndex = 32;
            tResourceRule.Visible = false;
            // 
            // lResourceRuleName
            // 
            lResourceRuleName.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            lResourceRuleName.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            lResourceRuleName.Appearance.Options.UseFont = true;
            lResourceRuleName.AutoSizeMode = LabelAutoSizeMode.None;
            lResourceRuleName.Location = new Point(186, 7);
            lResourceRuleName.Name = "lResourceRuleName";
            lResourceRuleName.Padding = new System.Windows.Forms.Padding(0, 0, 3, 0);
            lResourceRuleName.Size = new Size(395, 14);
            lResourceRuleName.TabIndex = 6;
            lResourceRuleName.Text = "---";
            // 
            // bCreateRule
            // 
            bCreateRule.Anchor = AnchorStyles.Right;
            bCreateRule.Location = new Point(587, 4);
            bCreateRule.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            bCreateRule.Name = "bCreateRule";
            bCreateRule.Size = new Size(130, 21);
            bCreateRule.TabIndex = 5;
            bCreateRule.Text = Properties.ProxyChecker2StringResources.создать_правило;
            bCreateRule.ToolTip = Properties.ProxyChecker2StringResources.перейти_к_настройке_правил;
            bCreateRule.Click += BCreateRule_Click;
            // 
            // bRemoveRule
            // 
            bRemoveRule.Anchor = AnchorStyles.Right;
            bRemoveRule.Location = new Point(723, 4);
            bRemoveRule.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            bRemoveRule.Name = "bRemoveRule";
            bRemoveRule.Size = new Size(130, 21);
            bRemoveRule.TabIndex = 3;
            bRemoveRule.Text = Properties.ProxyChecker2StringResources.сбросить_фильтр;
            bRemoveRule.ToolTip = Properties.ProxyChecker2StringResources.перейти_к_настройке_правил;
            bRemoveRule.Click += BRemoveRule_Click;
            // 
            // lResourceRuleTitle
            // 
            lResourceRuleTitle.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            lResourceRuleTitle.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            lResourceRuleTitle.Appearance.Options.UseFont = true;
            lResourceRuleTitle.Location = new Point(3, 7);
            lResourceRuleTitle.Name = "lResourceRuleTitle";
            lResourceRuleTitle.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            lResourceRuleTitle.Size = new Size(177, 14);
            lResourceRuleTitle.TabIndex = 4;
            lResourceRuleTitle.Text = Properties.ProxyChecker2StringResources.показаны_прокси_с_источника;
            // 
            // ProxyControl
            // 
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(tableLayoutPanel2);
            MinimumSize = new Size(830, 120);
            Name = "ProxyControl";
            Padding = new System.Windows.Forms.Padding(1);
            Size = new Size(1114, 540);
            Load += ProxyGridControlLoad;
            ((ISupportInitialize)proxyGrid).EndInit();
            ((ISupportInitialize)proxyProviderBindingSource).EndInit();
            ((ISupportInitialize)gridView1).EndInit();
            ((ISupportInitialize)cbFlagIcons).EndInit();
            ((ISupportInitialize)icFlags).EndInit();
            ((ISupportInitialize)cbFeature).EndInit();
            ((ISupportInitialize)icFeatureSVG).EndInit();
            ((ISupportInitialize)cbRating).EndInit();
            ((ISupportInitialize)ratingStars).EndInit();
            ((ISupportInitialize)icHeaders).EndInit();
            ((ISupportInitialize)checkedLBPostFilters).EndInit();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            xtraScrollableControl1.ResumeLayout(false);
            tableLayoutPanel5.ResumeLayout(false);
            tableLayoutPanel5.PerformLayout();
            tResourceRule.ResumeLayout(false);
            tResourceRule.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// Payload of ButtonsEnabledChanged.
        /// </summary>
        public class ButtonsEnabledEventArgs : EventArgs
        {
            /// <summary>
            /// True when the grid shows at least one proxy after a rebind.
            /// </summary>
            public bool IsEnabled { get; set; }

            /// <summary>
            /// Stores the flag as given, with no other state.
            /// </summary>
            public ButtonsEnabledEventArgs(bool isEnabled)
            {
                IsEnabled = isEnabled;
            }
        }
    }
}
