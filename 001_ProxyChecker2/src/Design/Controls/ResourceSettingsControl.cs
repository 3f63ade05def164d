/*
 * Shows and edits the settings of one proxy source, or of several sources at once, as two settings
 * objects: ResourceSettings for loading the source and ProxySettings for checking its proxies. Set
 * the mode properties IsMulti, IsAnonymous and IsCommon first, because the IsMulti setter resets
 * check boxes and both the Set and Get methods branch on these flags. SetResourceSettings and
 * SetProxySettings copy values into the editors. GetResourceSettings and GetProxySettings read the
 * editors back, mark each invalid field on the shared error provider, and return null if any field
 * failed. The check-rule grid lists every rule in GlobalManager.PCSettings.CheckRules as a
 * CheckGridItem. The add, edit and remove handlers change the global list and the grid list
 * together, and each row's tri-state selection is saved as "id:code;" entries in CheckRulesString.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CommonTypes;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;
using ProxyChecker2.Design.Controls.IndControls;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;
using NLog;

namespace ProxyChecker2.Design.Controls
{
    public class ResourceSettingsControl : XtraUserControl
    {
        /// <summary>
        /// Only the three check-rule button handlers use this logger, and they log any exception at
        /// debug level instead of showing it to the user.
        /// </summary>
        private static readonly Logger _log = LogManager.GetCurrentClassLogger();
        public XtraForm PanetForm { get; set; }
        /// <summary>
        /// Backing field for IsMulti; the property setter also reconfigures the address editor and
        /// the check boxes.
        /// </summary>
        private bool _isMulti;
        /// <summary>
        /// Backing field for IsCommon; GetResourceSettings reads it to skip URI parsing.
        /// </summary>
        private bool _isCommon;
        // в режиме редактирования вносим исходные данные
        private Uri _anonymousUri;
        /// <summary>
        /// Name loaded by SetResourceSettings. In anonymous mode the edited text is compared with
        /// it, so keeping the same name does not trigger the duplicate-name check. In the other
        /// modes it is passed back into the result unchanged.
        /// </summary>
        private string _anonymousName;
        /// <summary>
        /// Labels from the loaded settings. No editor shows them, so GetResourceSettings hands the
        /// same list back.
        /// </summary>
        private List<string> _labels;
        /// <summary>
        /// One row of the check-rule grid. State is a tri-state selection for the current source:
        /// true, null and false are written as codes 0, 1 and 2 in CheckRulesString. Id is marked
        /// non-browsable, but the handlers still read it by the field name "Id".
        /// </summary>
        public class CheckGridItem
        {
            [Browsable(false)]
            public Guid Id { get; set; }
            public bool? State { get; set; }
            public Bitmap Favicon { get; set; }
            public string Label { get; set; }
            public string Url { get; set; }
            public string Type { get; set; }
            public string Value { get; set; }

            /// <summary>
            /// Refreshes only the display fields and Id from the rule data and leaves State
            /// untouched, so editing a rule keeps the row's current selection.
            /// </summary>
            public void Copy(CheckRuleData data)
            {
                Id = data.Id;
                Favicon = data.GridFavicon;
                Label = data.GridLabel;
                Url = data.GridUrl;
                Type = data.GridType;
                Value = data.GridValue;
            }
            /// <summary>
            /// New rows start unselected (false), which GetProxySettings serializes as code 2.
            /// </summary>
            public CheckGridItem(CheckRuleData data)
            {
                State = false;
                Copy(data);
            }
        }
        /// <summary>
        /// Row type for the parsing statistics list; this control never adds to that list itself.
        /// </summary>
        public class StatGridItem
        {
            public string Name { get; set; }
            public long CountOfProxies { get; set; }
            public DateTime CheckDateTime { get; set; }
        }
        /// <summary>
        /// Exposed as-is through StatisticOfParsingStructs, so callers fill and read this same list
        /// instance.
        /// </summary>
        private readonly List<StatGridItem> _statisticOfParsingStructs = new List<StatGridItem>();
        /// <summary>
        /// Data source of gridControl1; it holds one item per global check rule, matched to that
        /// rule by Id.
        /// </summary>
        private readonly List<CheckGridItem> _checkRulesList = new List<CheckGridItem>();
        /// <summary>
        /// Held by the add, edit and remove handlers so that each change updates the global rule
        /// list and the grid list as one step.
        /// </summary>
        private readonly object _syncObj = new object();
        /// <summary>
        /// True only when the host process is named devenv. The constructor then stops before any
        /// runtime setup that reads GlobalManager.
        /// </summary>
        public bool DesignMode => Process.GetCurrentProcess().ProcessName == "devenv";
        /// <summary>
        /// When true, the address editor is disabled and GetResourceSettings does not require a
        /// URI.
        /// </summary>
        public bool IsCommon
        {
            get => _isCommon;
            set
            {
                _isCommon = value;
                teAdress.Enabled = !_isCommon;
            }
        }
        /// <summary>
        /// Multi mode edits several sources with one form, so the address is cleared and made
        /// read-only. Every listed check box allows a third state and starts Indeterminate, and a
        /// box the user leaves alone reads back as Indeterminate. In single mode the boxes become
        /// two-state and Unchecked. Either way current check states are lost, so set this property
        /// before loading values.
        /// </summary>
        public bool IsMulti
        {
            get => _isMulti;
            set
            {
                _isMulti = value;
                if (_isMulti)
                {
                    teAdress.Properties.ReadOnly = true;
                    teAdress.Text = "";
                }
                else
                {
                    teAdress.Properties.ReadOnly = false;
                }

                new List<CheckEdit>
                {
                    ceRemoveOld, ceRemoveOldLive, ceRemoveOldDead, ceCheckSpeed, ceCheckOnSpam, ceCheckHttps, ceCheckPOST, ceCheckGoogle,
                    ceSecondRequest, ceIsOnlyOneCheck, ceParseRss, ceParseRssLinks, ceUseLocalAddresses, ceDeleteImmediately
                }.ForEach(ce =>
                {
                    ce.Properties.AllowGrayed = _isMulti;
                    ce.CheckState = _isMulti ? CheckState.Indeterminate : CheckState.Unchecked;
                });
            }
        }
        /// <summary>
        /// When true, the address editor holds the source's name rather than its URI, and the URI
        /// is kept in _anonymousUri.
        /// </summary>
        public bool IsAnonymous { get; set; }

        /// <summary>
        /// временная заглушка для просмотра результатов парсинга внутри настроек источника
        /// </summary>
        public List<StatGridItem> StatisticOfParsingStructs => _statisticOfParsingStructs;

        internal ResourceSettingsControl()
        {
            InitializeComponent();

            if (DesignMode)
                return;

            // All timeout editors start indeterminate with an integer mask, so an untouched editor
            // parses to null. In single mode GetProxySettings and GetResourceSettings report such
            // a null as an error.
            teDownloadResourceTimeout.Indeterminate = true;
            teDownloadResourceTimeout.Mask = "d";
            teCheckTimeout.Indeterminate = true;
            teCheckTimeout.Mask = "d";
            teSecondRequestTime.Indeterminate = true;
            teSecondRequestTime.Mask = "d";
            teProxyWaitTimeout.Indeterminate = true;
            teProxyWaitTimeout.Mask = "d";
            teProxyRecheckTimeout.Indeterminate = true;
            teProxyRecheckTimeout.Mask = "d";
            teCheckGoogleString.MaskType = MaskType.None;
            // теперь в секундах
            teCheckTimeout.Properties.MinValue = 1;
            teCheckTimeout.Properties.MaxValue = 60;
            // This 1–15 second range is the same one GetProxySettings enforces when the second
            // request is enabled.
            teSecondRequestTime.Properties.MinValue = 1;
            teSecondRequestTime.Properties.MaxValue = 15;

            ceDeleteImmediately.CheckState = CheckState.Indeterminate;
            // Running the setter here makes every listed box two-state and Unchecked, including
            // ceDeleteImmediately from the line above.
            IsMulti = false;
            IsAnonymous = false;

            // Every global rule becomes an unselected row. SetProxySettings later marks selected
            // rows from the source's CheckRulesString.
            _checkRulesList.Clear();
            foreach (var i in GlobalManager.PCSettings.CheckRules)
                _checkRulesList.Add(new CheckGridItem(i));
            gridControl1.DataSource = _checkRulesList;
            gridControl1.RefreshDataSource();

            // Called directly with null arguments, which the handler ignores, so the
            // second-request row's visibility matches the initial check state.
            CeSecondRequestCheckedChanged(null, null);
        }

        /// <summary>
        /// Returns null for null or unparseable text. A relative string such as "abc" throws
        /// UriFormatException and becomes null, while an absolute Windows path is accepted as a
        /// file URI.
        /// </summary>
        private Uri ParseUri()
        {
            try
            {
                return new Uri(teAdress.Text);
            }
            catch (ArgumentNullException) { }
            catch (UriFormatException) { }
            return null;
        }
        /// <summary>
        /// Null when the editor is indeterminate; otherwise the text is read as minutes, so "5"
        /// gives 5 minutes.
        /// </summary>
        private TimeSpan? ParseDownloadTimeout()
        {
            if (teDownloadResourceTimeout.Indeterminate)
                return null;
            return TimeSpan.FromMinutes(Convert.ToDouble(teDownloadResourceTimeout.Text));
        }
        /// <summary>
        /// Reads the check timeout in seconds, so "10" gives 10 seconds; null when indeterminate.
        /// </summary>
        private TimeSpan? ParseCheckTimeout()
        {
            if (teCheckTimeout.Indeterminate)
                return null;
            return TimeSpan.FromSeconds(Convert.ToDouble(teCheckTimeout.Text));
        }
        /// <summary>
        /// Reads teProxyWaitTimeout in minutes; GetProxySettings stores the result as WaitTimeout.
        /// </summary>
        private TimeSpan? ParseProxyWaitTimeoutAfter()
        {
            if (teProxyWaitTimeout.Indeterminate)
                return null;
            return TimeSpan.FromMinutes(Convert.ToDouble(teProxyWaitTimeout.Text));
        }
        /// <summary>
        /// Reads the recheck editor teProxyRecheckTimeout in minutes; GetProxySettings stores the
        /// result as RecheckTimeout.
        /// </summary>
        private TimeSpan? ParseProxyWaitTimeout()
        {
            if (teProxyRecheckTimeout.Indeterminate)
                return null;
            return TimeSpan.FromMinutes(Convert.ToDouble(teProxyRecheckTimeout.Text));
        }
        /// <summary>
        /// Reads the second-request delay in seconds; null when indeterminate.
        /// </summary>
        private TimeSpan? ParseProxySecondRequestTime()
        {
            if (teSecondRequestTime.Indeterminate)
                return null;
            return TimeSpan.FromSeconds(Convert.ToDouble(teSecondRequestTime.Text));
        }

        /// <summary>
        /// проверить прокси со страницы поиска Гугла 
        /// </summary>
        private void PSceCheckGoogleCheckedChanged(object sender, EventArgs e)
        {
            tGoogleRequest.Visible = ceCheckGoogle.Checked;
        }
        /// <summary>
        /// Null input leaves the editors as they are. The caption is reset to the address text
        /// first, so it does not keep the name caption from an earlier anonymous load. In multi
        /// mode the address and name are not touched. A file URI is shown as its local path, which
        /// ParseUri reads back as a file URI.
        /// </summary>
        public void SetResourceSettings(ResourceSettings value)
        {
            if (value == null)
                return;
            RSlAdressLabel.Text = ProxyChecker2StringResources.адрес5666eb06_5a69_45da_9317_c00d8fb550b4;
            _labels = value.Labels;
            if (!IsMulti)
            {
                if (IsAnonymous)
                {
                    RSlAdressLabel.Text = ProxyChecker2StringResources.название;
                    _anonymousUri = value.URI;
                    // Stores the loaded name so GetResourceSettings can tell whether the user
                    // changed it.
                    _anonymousName = teAdress.Text = value.AnonymousName;
                }
                else
                {
                    _anonymousName = value.AnonymousName;
                    if (value.URI != null)
                        teAdress.Text = value.URI.IsFile ? value.URI.LocalPath : value.URI.ToString();
                }
            }

            // Written as total minutes in invariant format, so 90 seconds shows as "1.5". A
            // missing value makes the editor indeterminate.
            if (value.DownloadTimeOut.HasValue)
                teDownloadResourceTimeout.Text = value.DownloadTimeOut.Value.TotalMinutes.ToString(CultureInfo.InvariantCulture);
            else
                teDownloadResourceTimeout.Indeterminate = true;

            // The index order 0 None, 1 WebBrowser, 2 Curl must match the switch in
            // GetResourceSettings. Any other value clears the selection, which reads back as
            // ExecJS.Indeterminate.
            switch (value.ExecJSRule)
            {
                case ExecJS.WebBrowser:
                    cbUseJS.SelectedIndex = 1;
                    break;
                case ExecJS.Curl:
                    cbUseJS.SelectedIndex = 2;
                    break;
                case ExecJS.None:
                    cbUseJS.SelectedIndex = 0;
                    break;
                default:
                    cbUseJS.SelectedIndex = -1;
                    break;
            }

            ceRemoveOld.CheckState = value.IsDeleteOld;
            ceRemoveOldLive.CheckState = value.IsDeleteOldFromAlive;
            ceRemoveOldDead.CheckState = value.IsDeleteOldFromDead;
            // Called explicitly so the live and dead sub-options are enabled or disabled to match
            // the loaded value, whether or not the check change raised the event.
            CeRemoveOld_CheckedChanged(ceRemoveOld, EventArgs.Empty);
            ceParseRss.CheckState = value.IsParseRss;
            ceParseRssLinks.CheckState = value.IsParseRssLinks;
            ceUseLocalAddresses.CheckState = value.IsUseLocalAddresses;
        }
        /// <summary>
        /// Null input is ignored. Each switch here is the reverse of a switch in GetProxySettings,
        /// so a value saved and loaded again selects the same item.
        /// </summary>
        public void SetProxySettings(ProxySettings value)
        {
            if (value == null)
                return;
            // Checked selects index 0, Unchecked selects 1, and Indeterminate clears the
            // selection, which GetProxySettings turns back into Indeterminate.
            switch (value.CheckLive)
            {
                case CheckState.Checked:
                    cbCheckMode.SelectedIndex = 0;
                    break;
                case CheckState.Unchecked:
                    cbCheckMode.SelectedIndex = 1;
                    break;
                case CheckState.Indeterminate:
                    cbCheckMode.SelectedIndex = -1;
                    break;
            }

            ceCheckPOST.CheckState = value.CheckPost;
            ceCheckHttps.CheckState = value.CheckHTTPS;
            ceCheckSpeed.CheckState = value.CheckSpeed;
            ceCheckOnSpam.CheckState = value.CheckSpam;
            // Resizes the blacklist selector to match the loaded spam-check state.
            CeCheckOnSpam_CheckedChanged(null, null);
            // Cleared before adding, so bases from an earlier load do not remain.
            dnsblSelectorControl.Clear();
            dnsblSelectorControl.AddBases(value.DnsblBases);
            dnsblSelectorControl.Timeout = value.DnsblTimeout;

            ceCheckGoogle.CheckState = value.CheckBan;
            // AddressBan holds the full search URL, but the editor shows only what follows the
            // fixed prefix. GetProxySettings adds the prefix back, so a stored prefix plus "?q=x"
            // is shown as "?q=x".
            if (value.AddressBan != null)
                teCheckGoogleString.Text = value.AddressBan.Replace(@"http://www.google.com/search", "");
            else
                teCheckGoogleString.Indeterminate = true;
            ceIsOnlyOneCheck.CheckState = value.OneCheck;
            ceSecondRequest.CheckState = value.UseSecondRequest;
            // The indices follow the cbProtocol item order: 0 auto, 1 HTTP, 2 SOCKS4, 3 SOCKS5.
            // Undefined clears the selection.
            switch (value.TypeOfProxy)
            {
                case ProxySettings.ProxyType.Http:
                    cbProtocol.SelectedIndex = 1;
                    break;
                case ProxySettings.ProxyType.Socks4:
                    cbProtocol.SelectedIndex = 2;
                    break;
                case ProxySettings.ProxyType.Socks5:
                    cbProtocol.SelectedIndex = 3;
                    break;
                case ProxySettings.ProxyType.Auto:
                    cbProtocol.SelectedIndex = 0;
                    break;
                case ProxySettings.ProxyType.Undefined:
                    cbProtocol.SelectedIndex = -1;
                    break;
            }
            // The forecast is shown as a tri-state box: Nothing is Unchecked, Yield is Checked,
            // and Unknown is Indeterminate.
            switch (value.ForecastOfProxy)
            {
                case ProxySettings.ProxyForecast.Nothing:
                    ceDeleteImmediately.CheckState = CheckState.Unchecked;
                    break;
                case ProxySettings.ProxyForecast.Yield:
                    ceDeleteImmediately.CheckState = CheckState.Checked;
                    break;
                case ProxySettings.ProxyForecast.Unknown:
                    ceDeleteImmediately.CheckState = CheckState.Indeterminate;
                    break;
            }
            // The check and second-request delays are shown in seconds; the wait and recheck
            // delays below are shown in minutes.
            if (value.ProxyCheckTimeout.HasValue)
                teCheckTimeout.Text = value.ProxyCheckTimeout.Value.TotalSeconds.ToString(CultureInfo.InvariantCulture);
            else
                teCheckTimeout.Indeterminate = true;

            if (value.WaitTimeout.HasValue)
                teProxyWaitTimeout.Text = value.WaitTimeout.Value.TotalMinutes.ToString(CultureInfo.InvariantCulture);
            else
                teProxyWaitTimeout.Indeterminate = true;

            if (value.RecheckTimeout.HasValue)
                teProxyRecheckTimeout.Text = value.RecheckTimeout.Value.TotalMinutes.ToString(CultureInfo.InvariantCulture);
            else
                teProxyRecheckTimeout.Indeterminate = true;

            if (value.SecondRequestTime.HasValue)
                teSecondRequestTime.Text = value.SecondRequestTime.Value.TotalSeconds.ToString(CultureInfo.InvariantCulture);
            else
                teSecondRequestTime.Indeterminate = true;


            // Entries look like "guid:code;". "Check any URL" starts off and is turned on when any
            // known rule has code 0 or 1, or has no valid code part. Unparseable ids, ids not
            // found in the grid list, and codes other than 0, 1 and 2 are skipped.
            ceCheckAnyUrl.Checked = false;
            foreach (var item in value.CheckRulesString.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
            {
                Guid id;
                var s = item.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                if (Guid.TryParse(s[0], out id))
                {
                    var crgi = _checkRulesList.Find(o => o.Id.Equals(id));
                    if (crgi != null)
                    {
                        // An entry without exactly one code part, such as a bare id or "id:0:x",
                        // counts as fully selected.
                        if (s.Count() != 2)
                        {
                            crgi.State = true;
                            ceCheckAnyUrl.Checked = true;
                            continue;
                        }
                        switch (s[1])
                        {
                            case "0":
                                crgi.State = true;
                                ceCheckAnyUrl.Checked = true;
                                break;
                            case "1":
                                crgi.State = null;
                                ceCheckAnyUrl.Checked = true;
                                break;
                            case "2":
                                crgi.State = false;
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Проверить корректность данных
        /// </summary>
        /// <returns>null = есть ошибка ввода.те проверка на заполнения обязательных полей, верно указанный url</returns>
        public ResourceSettings GetResourceSettings()
        {
            // err is cleared at the start, so only this call's errors are marked. GetProxySettings
            // also clears it, so calling it afterwards removes these marks. Every field is checked
            // before returning, so all bad fields are marked at once.
            var result = new ResourceSettings() { Labels = _labels };
            err.Clear();
            bool isParsingOk = true;
            // A URI is required only for a single, non-common, non-anonymous source; unparseable
            // text marks the address field.
            if (!IsMulti && !IsCommon && !IsAnonymous)
                if ((result.URI = ParseUri()) == null)
                {
                    err.SetError(teAdress, ProxyChecker2StringResources.введите_корректный_адрес);
                    isParsingOk = false;
                }
            // An anonymous source is renamed only if the new name is unused. Keeping the original
            // name skips the lookup, and the URI loaded earlier is kept.
            if (!IsMulti && IsAnonymous)
            {
                if (!_anonymousName.Equals(teAdress.Text) && GlobalManager.NewDataManager.ContainsResourceName(teAdress.Text))
                {
                    err.SetError(teAdress, ProxyChecker2StringResources.такое_название_ресурса_уже_сущест);
                    isParsingOk = false;
                }
                result.AnonymousName = teAdress.Text;
                result.IsAnonymous = true;
                result.URI = _anonymousUri;
            }
            // Non-anonymous sources keep the name loaded by SetResourceSettings, because no editor
            // shows it.
            if (!IsAnonymous)
                result.AnonymousName = _anonymousName;
            result.DownloadTimeOut = ParseDownloadTimeout();
            // In single mode the interval is required. In any mode a given value must be at least
            // 1 minute. A null compared with < is false, so an empty editor passes in multi mode,
            // while "0.5" (30 s) fails.
            if ((!IsMulti && result.DownloadTimeOut == null) || 
                result.DownloadTimeOut < new TimeSpan(0,1,0))
            {
                err.SetError(teDownloadResourceTimeout, ProxyChecker2StringResources.укажите_значение_не_менее_1_минут);
                isParsingOk = false;
            }
            result.IsDeleteOld = ceRemoveOld.CheckState;
            result.IsDeleteOldFromAlive = ceRemoveOldLive.CheckState;
            result.IsDeleteOldFromDead = ceRemoveOldDead.CheckState;
            result.IsParseRss = ceParseRss.CheckState;
            result.IsParseRssLinks = ceParseRssLinks.CheckState;
            result.IsUseLocalAddresses = ceUseLocalAddresses.CheckState;
            // Reverses the mapping in SetResourceSettings; no selection gives
            // ExecJS.Indeterminate.
            switch (cbUseJS.SelectedIndex)
            {
                case 0:
                    result.ExecJSRule = ExecJS.None;
                    break;
                case 1:
                    result.ExecJSRule = ExecJS.WebBrowser;
                    break;
                case 2:
                    result.ExecJSRule = ExecJS.Curl;
                    break;
                default:
                    result.ExecJSRule = ExecJS.Indeterminate;
                    break;
            }
            // The result is built completely before this check, but an error still returns null.
            if (!isParsingOk)
                return null;
            return result;
        }

        /// <summary>
        /// Проверить корректность данных
        /// </summary>
        /// <returns>null = есть ошибка ввода. те проверка на заполнения обязательных полей</returns>
        public ProxySettings GetProxySettings()
        {
            // Validates in the same way as GetResourceSettings: a timeout is required in single
            // mode, and in any mode a given value must meet its minimum. All failures are marked
            // before null is returned.
            err.Clear();
            // Protocol and forecast start as Undefined and Unknown. The switches below overwrite
            // them only for recognized selections.
            var value = new ProxySettings()
            {
                CheckPost = ceCheckPOST.CheckState,
                CheckHTTPS = ceCheckHttps.CheckState,
                CheckSpeed = ceCheckSpeed.CheckState,
                CheckSpam = ceCheckOnSpam.CheckState,
                CheckBan = ceCheckGoogle.CheckState,
                OneCheck = ceIsOnlyOneCheck.CheckState,
                UseSecondRequest = ceSecondRequest.CheckState,
                TypeOfProxy = ProxySettings.ProxyType.Undefined,
                ForecastOfProxy = ProxySettings.ProxyForecast.Unknown,
                DnsblBases = dnsblSelectorControl.SelectedBases.Clones(),
                DnsblTimeout = dnsblSelectorControl.Timeout
            };

            // Index 0 means proxies are checked, index 1 means all are treated as alive, and no
            // selection is Indeterminate.
            switch (cbCheckMode.SelectedIndex)
            {
                case 0:
                    value.CheckLive = CheckState.Checked;
                    break;
                case 1:
                    value.CheckLive = CheckState.Unchecked;
                    break;
                case -1:
                    value.CheckLive = CheckState.Indeterminate;
                    break;
            }
            #region Параметры недоступные на форме. Настраиваются по умолчанию
            // These five sub-checks have no editors on the form, so each takes the same state as
            // CheckLive.
            value.CheckCookie = value.CheckLive;
            value.CheckReferer = value.CheckLive;
            value.CheckAnonimouse = value.CheckLive;
            value.CheckLatency = value.CheckLive;
            value.CheckElite = value.CheckLive;
            #endregion


            // Reverse of the protocol mapping in SetProxySettings; no selection gives Undefined.
            switch (cbProtocol.SelectedIndex)
            {
                case 1:
                    value.TypeOfProxy = ProxySettings.ProxyType.Http;
                    break;
                case 2:
                    value.TypeOfProxy = ProxySettings.ProxyType.Socks4;
                    break;
                case 3:
                    value.TypeOfProxy = ProxySettings.ProxyType.Socks5;
                    break;
                case 0:
                    value.TypeOfProxy = ProxySettings.ProxyType.Auto;
                    break;
                case -1:
                    value.TypeOfProxy = ProxySettings.ProxyType.Undefined;
                    break;
            }
            switch (ceDeleteImmediately.CheckState)
            {
                case CheckState.Unchecked:
                    value.ForecastOfProxy = ProxySettings.ProxyForecast.Nothing;
                    break;
                case CheckState.Checked:
                    value.ForecastOfProxy = ProxySettings.ProxyForecast.Yield;
                    break;
                case CheckState.Indeterminate:
                    value.ForecastOfProxy = ProxySettings.ProxyForecast.Unknown;
                    break;
            }
            bool isParsingOk = true;
            value.ProxyCheckTimeout = ParseCheckTimeout();
            // Minimum 1 second; the 60-second maximum comes only from the editor's own limits.
            if ((!IsMulti && value.ProxyCheckTimeout == null) || value.ProxyCheckTimeout < new TimeSpan(0,0,0,1))
            {
                isParsingOk = false;
                err.SetError(teCheckTimeout, ProxyChecker2StringResources.укажите_значение_не_менее_1_секун);
            }
            // Wait timeout: minimum 1 minute, required in single mode.
            value.WaitTimeout = ParseProxyWaitTimeoutAfter();
            if ((!IsMulti && value.WaitTimeout == null) || value.WaitTimeout < new TimeSpan(0,1,0))
            {
                isParsingOk = false;
                err.SetError(teProxyWaitTimeout, ProxyChecker2StringResources.укажите_значение_не_менее_1_минут);
            }
            // Recheck timeout: same rule, minimum 1 minute.
            value.RecheckTimeout = ParseProxyWaitTimeout();
            if ((!IsMulti && value.RecheckTimeout == null) || value.RecheckTimeout < new TimeSpan(0, 1, 0))
            {
                isParsingOk = false;
                err.SetError(teProxyRecheckTimeout, ProxyChecker2StringResources.укажите_значение_не_менее_1_минут);
            }
            value.SecondRequestTime = ParseProxySecondRequestTime();
            // The delay is validated only when the box is fully Checked, but it is stored either
            // way. Example: 20 seconds with the box checked fails the 1–15 range.
            if (ceSecondRequest.CheckState == CheckState.Checked)
                if ((!IsMulti && value.SecondRequestTime == null) ||
                    value.SecondRequestTime < new TimeSpan(0, 0, 0, 1) || 
                    value.SecondRequestTime > new TimeSpan(0, 0, 0, 15))
                {
                    isParsingOk = false;
                    err.SetError(teSecondRequestTime, ProxyChecker2StringResources.укажите_значение_от_1_до_15_секун);
                }
            // Retry count and retry timeout have no editors and are always set to 0 and 30
            // seconds.
            value.CountOfTry = 0;
            value.TimeOutOfTry = TimeSpan.FromSeconds(30);

            // Adds back the prefix that SetProxySettings removed; an indeterminate editor gives
            // null.
            value.AddressBan = teCheckGoogleString.Indeterminate ? null : $@"http://www.google.com/search{teCheckGoogleString.Text}";

            // Writes every row, unselected ones included. Two rows, one selected and one not, give
            // "id1:0;id2:2;".
            var sb = new StringBuilder();
            foreach (var o in _checkRulesList)
            {
                switch (o.State)
                {
                    case true: sb.Append(o.Id + ":0;"); break;
                    case null: sb.Append(o.Id + ":1;"); break;
                    case false: sb.Append(o.Id + ":2;"); break;
                }
            }
            value.CheckRulesString = sb.ToString();

            if (!isParsingOk)
                return null;
            return value;
        }

        /// <summary>
        /// Shows the delay row only while a second request is enabled. In single mode, and while
        /// the editor is enabled, it also takes the editor out of the indeterminate state so it has
        /// a value that validation can check.
        /// </summary>
        private void CeSecondRequestCheckedChanged(object sender, EventArgs e)
        {
            tSecondRequest.Visible = ceSecondRequest.Checked;
            if (teSecondRequestTime.Enabled && !IsMulti)
                teSecondRequestTime.Indeterminate = false;
        }
        /// <summary>
        /// Passes the current check timeout, which may be null, to the rule dialog. On OK, a clone
        /// of the dialog's data is added to the global rules and as a new unselected grid row under
        /// the lock.
        /// </summary>
        private void BNewRuleClick(object sender, EventArgs e)
        {
            try
            {
                var f = new EditCheckAnyUrlRuleForm { Timeout = ParseCheckTimeout() };
                if (f.ShowDialog() == DialogResult.OK)
                {
                    lock (_syncObj)
                    {
                        var data = (CheckRuleData)f.Data.Clone();
                        GlobalManager.PCSettings.CheckRules.Add(data);
                        _checkRulesList.Add(new CheckGridItem(data));
                        gridView1.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Debug(ex, ProxyChecker2StringResources.ошибка_в_newresourcesettingscontr);
            }
        }
        /// <summary>
        /// Edits the first selected row, looked up by its Id cell. The lock is released while the
        /// dialog is open. After OK, CorrectCheckRules is called only if Url, Type or Value
        /// changed, before the global rule and the grid row are updated from the clone. An empty
        /// selection returns without opening the dialog.
        /// </summary>
        private void BEditSelectedClick(object sender, EventArgs e)
        {
            try
            {
                CheckRuleData data;
                var rows = gridView1.GetSelectedRows();
                lock (_syncObj)
                {
                    if (rows.Length == 0) return;
                    var row = rows.First();
                    var v = gridView1.GetRowCellValue(row, "Id");
                    var id = Guid.Parse(v.ToString());
                    data = GlobalManager.PCSettings.CheckRules.Find(o => o.Id == id);
                }
                var f = new EditCheckAnyUrlRuleForm(data) { Timeout = ParseCheckTimeout() };
                if (f.ShowDialog() == DialogResult.OK)
                {
                    lock (_syncObj)
                    {
                        data = (CheckRuleData)f.Data.Clone();
                        var o = GlobalManager.PCSettings.CheckRules.Find(q => q.Id == data.Id);
                        if (!data.Url.Equals(o.Url) || !data.Type.Equals(o.Type) || !data.Value.Equals(o.Value))
                            GlobalManager.PCManager.CorrectCheckRules(data);
                        o.Copy(data);
                        _checkRulesList.Find(q => q.Id == data.Id).Copy(data);
                        gridView1.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Debug(ex, ProxyChecker2StringResources.ошибка_в_newresourcesettingscontrda270773_ed01_46a6_a596_9bcc25e0e772);
            }
        }
        /// <summary>
        /// Asks for confirmation first, then removes the first selected rule from the global list
        /// and from the grid list by Id. With no selection nothing is removed.
        /// </summary>
        private void BRemoveSelectedClick(object sender, EventArgs e)
        {
            try
            {
                if (XtraMessageBox.Show(this, ProxyChecker2StringResources.вы_действительно_хотите_удалить_в59e66c33_20da_416c_b408_fb614730bac2,
                        ProxyChecker2StringResources.подтверждение, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;
                lock (_syncObj)
                {
                    var rows = gridView1.GetSelectedRows();
                    if (rows.Length == 0) return;
                    var row = rows.First();
                    var v = gridView1.GetRowCellValue(row, "Id");
                    var id = Guid.Parse(v.ToString());
                    var cm = GlobalManager.PCSettings.CheckRules.Find(o => o.Id == id);
                    GlobalManager.PCSettings.CheckRules.Remove(cm);
                    var cg = _checkRulesList.Find(o => o.Id == id);
                    _checkRulesList.Remove(cg);
                    gridView1.RefreshData();
                }
            }
            catch (Exception ex)
            {
                _log.Debug(ex, ProxyChecker2StringResources.ошибка_в_newresourcesettingscontr0799e88a_d5ff_4154_af4a_469ae18bcfc1);
            }
        }

        /// <summary>
        /// Unchecking hides the grid and resets every row to false, so the next serialization
        /// writes code 2 for each rule.
        /// </summary>
        private void CeCheckAnyUrl_CheckedChanged(object sender, EventArgs e)
        {
            tCheckAnyUrl.Visible = ceCheckAnyUrl.Checked;
            if (!ceCheckAnyUrl.Checked)
            {
                _checkRulesList.ForEach(r => r.State = false);
                gridView1.RefreshData();
            }
        }

        /// <summary>
        /// The live and dead sub-options are enabled only while the parent box is fully Checked;
        /// Unchecked and Indeterminate both disable them.
        /// </summary>
        private void CeRemoveOld_CheckedChanged(object sender, EventArgs e)
        {
            ceRemoveOldLive.Enabled = ceRemoveOld.CheckState == CheckState.Checked;
            ceRemoveOldDead.Enabled = ceRemoveOld.CheckState == CheckState.Checked;
        }

        /// <summary>
        /// Shows or hides the blacklist selector by setting its height: fixed to 110 px when the
        /// spam check is on, and collapsed to 0 when it is off.
        /// </summary>
        private void CeCheckOnSpam_CheckedChanged(object sender, EventArgs e)
        {
            if (ceCheckOnSpam.Checked)
            {
                dnsblSelectorControl.MinimumSize = new Size(0, 110);
                dnsblSelectorControl.MaximumSize = new Size(0, 110);
            }
            else
            {
                dnsblSelectorControl.MinimumSize = new Size(0, 0);
                dnsblSelectorControl.MaximumSize = new Size(0, 0);
                dnsblSelectorControl.Size = new Size(0, 0);
            }
        }

        #region Component Designer generated code
        private System.ComponentModel.IContainer components;
        private LabelControl RSlTimeoutResurseDownloadingLabel;
        private LabelControl RSlAdressLabel;
        private CheckEdit ceCheckSpeed;
        private CheckEdit ceCheckPOST;
        private CheckEdit ceCheckHttps;
        private ToolTipController toolTipController1;
        private BindingSource resourceSettingsControlBindingSource;
        private CheckEdit ceRemoveOld;
        private CheckEdit ceSecondRequest;
        private CheckEdit ceCheckGoogle;
        private TableLayoutPanel tableLayoutPanel9;
        private LabelControl labelControl1;
        private IndSpinEdit teDownloadResourceTimeout;
        private IndSpinEdit teProxyWaitTimeout;
        private IndSpinEdit teCheckTimeout;
        private IndSpinEdit teSecondRequestTime;
        private IndTextBox teCheckGoogleString;
        private GridControl gridControl1;
        private GridView gridView1;
        private TableLayoutPanel tableLayoutPanel10;
        private SimpleButton bNewRule;
        private SimpleButton bEditSelected;
        private SimpleButton bRemoveSelected;
        private GridColumn gridColumn1;
        private GridColumn gridColumn2;
        private GridColumn gridColumn3;
        private TableLayoutPanel tCheckAnyUrl;
        private GridColumn gridColumn4;
        private GridColumn gridColumn5;
        private GridColumn gridColumn6;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private RepositoryItemPictureEdit repositoryItemPictureEdit1;
        private IndSpinEdit teProxyRecheckTimeout;
        private LabelControl labelControl14;
        private ErrorProvider err;
        private CheckEdit ceIsOnlyOneCheck;
        private TableLayoutPanel tableLayoutPanel12;
        private LabelControl labelControl11;
        private LabelControl labelControl12;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel14;
        private LabelControl labelControl16;
        private TableLayoutPanel tableLayoutPanel15;
        private ComboBoxEdit cbUseJS;
        private TableLayoutPanel tableLayoutPanel16;
        private ComboBoxEdit cbCheckMode;
        private LabelControl labelControl17;
        private ComboBoxEdit cbProtocol;
        private LabelControl labelControl18;
        private TableLayoutPanel tGoogleRequest;
        private LabelControl labelControl19;
        private LabelControl labelControl20;
        private LabelControl labelControl21;
        private TableLayoutPanel tSecondRequest;
        private LabelControl labelControl23;
        private LabelControl labelControl22;
        private CheckEdit ceCheckAnyUrl;
        private XtraTabControl xtraTabControl1;
        private XtraTabPage xtraTabPage1;
        private XtraTabPage xtraTabPage2;
        private LabelControl labelControl26;
        private LabelControl labelControl27;
        private LabelControl labelControl24;
        private TableLayoutPanel tableLayoutPanel1;
        private LabelControl labelControl8;
        private LabelControl labelControl25;
        private TableLayoutPanel tableLayoutPanel3;
        private TableLayoutPanel tableLayoutPanel4;
        private LabelControl labelControl3;
        private CheckEdit ceDeleteImmediately;
        private CheckEdit ceParseRss;
        private CheckEdit ceParseRssLinks;
        private CheckEdit ceUseLocalAddresses;
        private TextEdit teAdress;
        private CheckEdit ceRemoveOldLive;
        private CheckEdit ceCheckOnSpam;
        private DnsblSelectorControl dnsblSelectorControl;
        private CheckEdit ceRemoveOldDead;

        /// <summary>
        /// Disposes components, the container that owns the tooltip controller, binding source and
        /// error provider.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds two tabs. The first holds the source address, parsing options, check options and
        /// the rule grid; the second holds the auto-mode intervals and the delete option. The
        /// check-box and button event handlers used above are wired here. The row numbers given to
        /// Controls.Add in each table set the top-to-bottom order of the options.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            RSlTimeoutResurseDownloadingLabel = new LabelControl();
            RSlAdressLabel = new LabelControl();
            ceCheckHttps = new CheckEdit();
            ceCheckSpeed = new CheckEdit();
            ceCheckPOST = new CheckEdit();
            toolTipController1 = new ToolTipController(components);
            teDownloadResourceTimeout = new IndSpinEdit();
            teProxyWaitTimeout = new IndSpinEdit();
            teCheckTimeout = new IndSpinEdit();
            teSecondRequestTime = new IndSpinEdit();
            teProxyRecheckTimeout = new IndSpinEdit();
            ceRemoveOld = new CheckEdit();
            ceSecondRequest = new CheckEdit();
            ceIsOnlyOneCheck = new CheckEdit();
            tableLayoutPanel9 = new TableLayoutPanel();
            labelControl14 = new LabelControl();
            labelControl1 = new LabelControl();
            tableLayoutPanel3 = new TableLayoutPanel();
            labelControl27 = new LabelControl();
            tableLayoutPanel4 = new TableLayoutPanel();
            labelControl26 = new LabelControl();
            tCheckAnyUrl = new TableLayoutPanel();
            gridControl1 = new GridControl();
            gridView1 = new GridView();
            gridColumn1 = new GridColumn();
            repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
            gridColumn2 = new GridColumn();
            repositoryItemPictureEdit1 = new RepositoryItemPictureEdit();
            gridColumn3 = new GridColumn();
            gridColumn4 = new GridColumn();
            gridColumn5 = new GridColumn();
            gridColumn6 = new GridColumn();
            tableLayoutPanel10 = new TableLayoutPanel();
            bNewRule = new SimpleButton();
            bEditSelected = new SimpleButton();
            bRemoveSelected = new SimpleButton();
            ceCheckGoogle = new CheckEdit();
            teCheckGoogleString = new IndTextBox();
            resourceSettingsControlBindingSource = new BindingSource(components);
            err = new ErrorProvider(components);
            tableLayoutPanel12 = new TableLayoutPanel();
            ceCheckOnSpam = new CheckEdit();
            ceCheckAnyUrl = new CheckEdit();
            tSecondRequest = new TableLayoutPanel();
            labelControl23 = new LabelControl();
            labelControl22 = new LabelControl();
            tGoogleRequest = new TableLayoutPanel();
            labelControl19 = new LabelControl();
            tableLayoutPanel16 = new TableLayoutPanel();
            labelControl21 = new LabelControl();
            cbProtocol = new ComboBoxEdit();
            labelControl20 = new LabelControl();
            labelControl17 = new LabelControl();
            labelControl18 = new LabelControl();
            cbCheckMode = new ComboBoxEdit();
            tableLayoutPanel15 = new TableLayoutPanel();
            labelControl16 = new LabelControl();
            cbUseJS = new ComboBoxEdit();
            tableLayoutPanel2 = new TableLayoutPanel();
            teAdress = new TextEdit();
            labelControl11 = new LabelControl();
            labelControl12 = new LabelControl();
            ceParseRssLinks = new CheckEdit();
            ceParseRss = new CheckEdit();
            ceUseLocalAddresses = new CheckEdit();
            ceRemoveOldLive = new CheckEdit();
            dnsblSelectorControl = new DnsblSelectorControl();
            ceRemoveOldDead = new CheckEdit();
            tableLayoutPanel14 = new TableLayoutPanel();
            labelControl3 = new LabelControl();
            labelControl24 = new LabelControl();
            tableLayoutPanel1 = new TableLayoutPanel();
            labelControl8 = new LabelControl();
            labelControl25 = new LabelControl();
            ceDeleteImmediately = new CheckEdit();
            xtraTabControl1 = new XtraTabControl();
            xtraTabPage1 = new XtraTabPage();
            xtraTabPage2 = new XtraTabPage();
            ((ISupportInitialize)ceCheckHttps.Properties).BeginInit();
            ((ISupportInitialize)ceCheckSpeed.Properties).BeginInit();
            ((ISupportInitialize)ceCheckPOST.Properties).BeginInit();
            ((ISupportInitialize)ceRemoveOld.Properties).BeginInit();
            ((ISupportInitialize)ceSecondRequest.Properties).BeginInit();
            ((ISupportInitialize)ceIsOnlyOneCheck.Properties).BeginInit();
            tableLayoutPanel9.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
            tCheckAnyUrl.SuspendLayout();
            ((ISupportInitialize)gridControl1).BeginInit();
            ((ISupportInitialize)gridView1).BeginInit();
            ((ISupportInitialize)repositoryItemCheckEdit1).BeginInit();
            ((ISupportInitialize)repositoryItemPictureEdit1).BeginInit();
            tableLayoutPanel10.SuspendLayout();
            ((ISupportInitialize)ceCheckGoogle.Properties).BeginInit();
            ((ISupportInitialize)resourceSettingsControlBindingSource).BeginInit();
            ((ISupportInitialize)err).BeginInit();
            tableLayoutPanel12.SuspendLayout();
            ((ISupportInitialize)ceCheckOnSpam.Properties).BeginInit();
            ((ISupportInitialize)ceCheckAnyUrl.Properties).BeginInit();
            tSecondRequest.SuspendLayout();
            tGoogleRequest.SuspendLayout();
            tableLayoutPanel16.SuspendLayout();
            ((ISupportInitialize)cbProtocol.Properties).BeginInit();
            ((ISupportInitialize)cbCheckMode.Properties).BeginInit();
            tableLayoutPanel15.SuspendLayout();
            ((ISupportInitialize)cbUseJS.Properties).BeginInit();
            tableLayoutPanel2.SuspendLayout();
            ((ISupportInitialize)teAdress.Properties).BeginInit();
            ((ISupportInitialize)ceParseRssLinks.Properties).BeginInit();
            ((ISupportInitialize)ceParseRss.Properties).BeginInit();
            ((ISupportInitialize)ceUseLocalAddresses.Properties).BeginInit();
            ((ISupportInitialize)ceRemoveOldLive.Properties).BeginInit();
            ((ISupportInitialize)ceRemoveOldDead.Properties).BeginInit();
            tableLayoutPanel14.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)ceDeleteImmediately.Properties).BeginInit();
            ((ISupportInitialize)xtraTabControl1).BeginInit();
            xtraTabControl1.SuspendLayout();
            xtraTabPage1.SuspendLayout();
            xtraTabPage2.SuspendLayout();
            SuspendLayout();
            // 
            // RSlTimeoutResurseDownloadingLabel
            // 
            RSlTimeoutResurseDownloadingLabel.Anchor = AnchorStyles.Left;
            RSlTimeoutResurseDownloadingLabel.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            RSlTimeoutResurseDownloadingLabel.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            RSlTimeoutResurseDownloadingLabel.Appearance.Options.UseFont = true;
            RSlTimeoutResurseDownloadingLabel.Appearance.Options.UseImageAlign = true;
            RSlTimeoutResurseDownloadingLabel.Appearance.Options.UseTextOptions = true;
            RSlTimeoutResurseDownloadingLabel.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
            RSlTimeoutResurseDownloadingLabel.ImageAlignToText = ImageAlignToText.LeftCenter;
            RSlTimeoutResurseDownloadingLabel.Location = new Point(3, 6);
            RSlTimeoutResurseDownloadingLabel.Name = "RSlTimeoutResurseDownloadingLabel";
            RSlTimeoutResurseDownloadingLabel.Size = new Size(233, 14);
            RSlTimeoutResurseDownloadingLabel.TabIndex = 0;
            RSlTimeoutResurseDownloadingLabel.Text = ProxyChecker2StringResources.интервал_загрузки_проксей_c_источ;
            RSlTimeoutResurseDownloadingLabel.ToolTip = ProxyChecker2StringResources.через_какое_время_следует_снова_з;
            // 
            // RSlAdressLabel
            // 
            RSlAdressLabel.Anchor = AnchorStyles.Left;
            RSlAdressLabel.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            RSlAdressLabel.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            RSlAdressLabel.Appearance.ImageIndex = 9;
            RSlAdressLabel.Appearance.Options.UseFont = true;
            RSlAdressLabel.Appearance.Options.UseImageAlign = true;
            RSlAdressLabel.Appearance.Options.UseImageIndex = true;
            RSlAdressLabel.Location = new Point(3, 6);
            RSlAdressLabel.Name = "RSlAdressLabel";
            RSlAdressLabel.Size = new Size(39, 14);
            RSlAdressLabel.TabIndex = 0;
            RSlAdressLabel.Text = ProxyChecker2StringResources.адрес5666eb06_5a69_45da_9317_c00d8fb550b4;
            RSlAdressLabel.ToolTip = ProxyChecker2StringResources.адрес_или_путь_к_источнику;
            // 
            // ceCheckHttps
            // 
            ceCheckHttps.Anchor = AnchorStyles.Left;
            ceCheckHttps.EditValue = true;
            ceCheckHttps.Location = new Point(327, 30);
            ceCheckHttps.Margin = new Padding(0, 1, 3, 0);
            ceCheckHttps.Name = "ceCheckHttps";
            ceCheckHttps.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceCheckHttps.Properties.Appearance.Options.UseFont = true;
            ceCheckHttps.Properties.AutoWidth = true;
            ceCheckHttps.Properties.Caption = ProxyChecker2StringResources.проверять_https;
            ceCheckHttps.Size = new Size(125, 19);
            ceCheckHttps.TabIndex = 4;
            ceCheckHttps.ToolTip = ProxyChecker2StringResources.дополнительный_запрос_по_https_мо;
            // 
            // ceCheckSpeed
            // 
            ceCheckSpeed.Anchor = AnchorStyles.Left;
            ceCheckSpeed.Location = new Point(327, 56);
            ceCheckSpeed.Margin = new Padding(0, 1, 3, 0);
            ceCheckSpeed.Name = "ceCheckSpeed";
            ceCheckSpeed.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceCheckSpeed.Properties.Appearance.Options.UseFont = true;
            ceCheckSpeed.Properties.AutoWidth = true;
            ceCheckSpeed.Properties.Caption = ProxyChecker2StringResources.измерить_скорость;
            ceCheckSpeed.Size = new Size(131, 19);
            ceCheckSpeed.TabIndex = 5;
            ceCheckSpeed.ToolTip = ProxyChecker2StringResources.дополнительный_запрос_на_небольшо;
            // 
            // ceCheckPOST
            // 
            ceCheckPOST.Anchor = AnchorStyles.Left;
            ceCheckPOST.EditValue = true;
            ceCheckPOST.Location = new Point(327, 4);
            ceCheckPOST.Margin = new Padding(0, 1, 3, 0);
            ceCheckPOST.Name = "ceCheckPOST";
            ceCheckPOST.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceCheckPOST.Properties.Appearance.Options.UseFont = true;
            ceCheckPOST.Properties.AutoWidth = true;
            ceCheckPOST.Properties.Caption = ProxyChecker2StringResources.проверять_post;
            ceCheckPOST.Size = new Size(118, 19);
            ceCheckPOST.TabIndex = 3;
            ceCheckPOST.ToolTip = ProxyChecker2StringResources.проверять_поддержку_post_часто_ис;
            // 
            // toolTipController1
            // 
            toolTipController1.CloseOnClick = DefaultBoolean.True;
            toolTipController1.ToolTipType = ToolTipType.Standard;
            // 
            // teDownloadResourceTimeout
            // 
            teDownloadResourceTimeout.Anchor = AnchorStyles.Left;
            teDownloadResourceTimeout.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            teDownloadResourceTimeout.Appearance.Options.UseFont = true;
            teDownloadResourceTimeout.ControlFont = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            teDownloadResourceTimeout.Indeterminate = false;
            teDownloadResourceTimeout.LabelText = "<...>";
            teDownloadResourceTimeout.Location = new Point(242, 3);
            teDownloadResourceTimeout.Margin = new Padding(3, 1, 3, 0);
            teDownloadResourceTimeout.Mask = "";
            teDownloadResourceTimeout.Name = "teDownloadResourceTimeout";
            teDownloadResourceTimeout.Size = new Size(50, 21);
            teDownloadResourceTimeout.TabIndex = 0;
            toolTipController1.SetToolTip(teDownloadResourceTimeout, ProxyChecker2StringResources.через_какое_время_следует_снова_з);
            // 
            // teProxyWaitTimeout
            // 
            teProxyWaitTimeout.Anchor = AnchorStyles.Left;
            teProxyWaitTimeout.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            teProxyWaitTimeout.Appearance.Options.UseFont = true;
            teProxyWaitTimeout.ControlFont = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            teProxyWaitTimeout.Indeterminate = false;
            teProxyWaitTimeout.LabelText = "<...>";
            teProxyWaitTimeout.Location = new Point(3, 4);
            teProxyWaitTimeout.Margin = new Padding(3, 2, 3, 0);
            teProxyWaitTimeout.Mask = "";
            teProxyWaitTimeout.Name = "teProxyWaitTimeout";
            teProxyWaitTimeout.Size = new Size(50, 21);
            teProxyWaitTimeout.TabIndex = 1;
            toolTipController1.SetToolTip(teProxyWaitTimeout, ProxyChecker2StringResources.интервал_в_течение_которого_прокс);
            // 
            // teCheckTimeout
            // 
            teCheckTimeout.Anchor = AnchorStyles.Left;
            teCheckTimeout.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            teCheckTimeout.Appearance.Options.UseFont = true;
            teCheckTimeout.ControlFont = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            teCheckTimeout.Indeterminate = false;
            teCheckTimeout.LabelText = "<...>";
            teCheckTimeout.Location = new Point(110, 55);
            teCheckTimeout.Margin = new Padding(3, 1, 3, 0);
            teCheckTimeout.Mask = "";
            teCheckTimeout.Name = "teCheckTimeout";
            teCheckTimeout.Size = new Size(50, 21);
            teCheckTimeout.TabIndex = 2;
            toolTipController1.SetToolTip(teCheckTimeout, ProxyChecker2StringResources.максимальное_время_ожидания_ответ);
            // 
            // teSecondRequestTime
            // 
            teSecondRequestTime.Anchor = AnchorStyles.Left;
            teSecondRequestTime.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 204);
            teSecondRequestTime.Appearance.Options.UseFont = true;
            teSecondRequestTime.ControlFont = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            teSecondRequestTime.Indeterminate = false;
            teSecondRequestTime.LabelText = "<...>";
            teSecondRequestTime.Location = new Point(155, 3);
            teSecondRequestTime.Margin = new Padding(3, 1, 3, 0);
            teSecondRequestTime.Mask = "";
            teSecondRequestTime.Name = "teSecondRequestTime";
            teSecondRequestTime.Size = new Size(50, 21);
            teSecondRequestTime.TabIndex = 1;
            toolTipController1.SetToolTip(teSecondRequestTime, ProxyChecker2StringResources.таймаут_после_первого_запроса_115);
            // 
            // teProxyRecheckTimeout
            // 
            teProxyRecheckTimeout.Anchor = AnchorStyles.Left;
            teProxyRecheckTimeout.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            teProxyRecheckTimeout.Appearance.Options.UseFont = true;
            teProxyRecheckTimeout.ControlFont = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            teProxyRecheckTimeout.Indeterminate = false;
            teProxyRecheckTimeout.LabelText = "<...>";
            teProxyRecheckTimeout.Location = new Point(3, 4);
            teProxyRecheckTimeout.Margin = new Padding(3, 2, 3, 0);
            teProxyRecheckTimeout.Mask = "";
            teProxyRecheckTimeout.Name = "teProxyRecheckTimeout";
            teProxyRecheckTimeout.Size = new Size(50, 21);
            teProxyRecheckTimeout.TabIndex = 0;
            toolTipController1.SetToolTip(teProxyRecheckTimeout, ProxyChecker2StringResources.интервал_в_течение_которого_прокс);
            // 
            // ceRemoveOld
            // 
            ceRemoveOld.Anchor = AnchorStyles.Left;
            ceRemoveOld.Location = new Point(30, 95);
            ceRemoveOld.Margin = new Padding(20, 3, 3, 3);
            ceRemoveOld.Name = "ceRemoveOld";
            ceRemoveOld.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceRemoveOld.Properties.Appearance.Options.UseFont = true;
            ceRemoveOld.Properties.AutoWidth = true;
            ceRemoveOld.Properties.Caption = ProxyChecker2StringResources.удалять_прежние_прокси_при_загруз;
            ceRemoveOld.Size = new Size(244, 19);
            ceRemoveOld.TabIndex = 1;
            ceRemoveOld.ToolTip = ProxyChecker2StringResources.надо_ли_удалять_прокси_источника_;
            ceRemoveOld.CheckedChanged += CeRemoveOld_CheckedChanged;
            // 
            // ceSecondRequest
            // 
            ceSecondRequest.Anchor = AnchorStyles.Left;
            ceSecondRequest.Location = new Point(30, 365);
            ceSecondRequest.Margin = new Padding(20, 1, 3, 0);
            ceSecondRequest.Name = "ceSecondRequest";
            ceSecondRequest.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceSecondRequest.Properties.Appearance.Options.UseFont = true;
            ceSecondRequest.Properties.AutoWidth = true;
            ceSecondRequest.Properties.Caption = ProxyChecker2StringResources.делать_повторный_запрос;
            ceSecondRequest.Size = new Size(170, 19);
            ceSecondRequest.TabIndex = 2;
            ceSecondRequest.ToolTip = ProxyChecker2StringResources.послать_запрос_еще_раз_в_случае_у;
            ceSecondRequest.CheckedChanged += CeSecondRequestCheckedChanged;
            // 
            // ceIsOnlyOneCheck
            // 
            ceIsOnlyOneCheck.Anchor = AnchorStyles.Left;
            ceIsOnlyOneCheck.Location = new Point(30, 69);
            ceIsOnlyOneCheck.Margin = new Padding(20, 3, 3, 3);
            ceIsOnlyOneCheck.Name = "ceIsOnlyOneCheck";
            ceIsOnlyOneCheck.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceIsOnlyOneCheck.Properties.Appearance.Options.UseFont = true;
            ceIsOnlyOneCheck.Properties.AutoWidth = true;
            ceIsOnlyOneCheck.Properties.Caption = ProxyChecker2StringResources.проверить_прокси_только_один_раз;
            ceIsOnlyOneCheck.Size = new Size(224, 19);
            ceIsOnlyOneCheck.TabIndex = 0;
            ceIsOnlyOneCheck.ToolTip = ProxyChecker2StringResources.все_прокси_этого_источника_будут_;
            // 
            // tableLayoutPanel9
            // 
            tableLayoutPanel9.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel9.ColumnCount = 2;
            tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel9.Controls.Add(labelControl14, 0, 0);
            tableLayoutPanel9.Controls.Add(labelControl1, 0, 1);
            tableLayoutPanel9.Controls.Add(tableLayoutPanel3, 1, 1);
            tableLayoutPanel9.Controls.Add(tableLayoutPanel4, 1, 0);
            tableLayoutPanel9.Location = new Point(30, 132);
            tableLayoutPanel9.Margin = new Padding(20, 0, 0, 0);
            tableLayoutPanel9.Name = "tableLayoutPanel9";
            tableLayoutPanel9.RowCount = 2;
            tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel9.Size = new Size(487, 56);
            tableLayoutPanel9.TabIndex = 1;
            // 
            // labelControl14
            // 
            labelControl14.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            labelControl14.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl14.Appearance.Options.UseFont = true;
            labelControl14.Location = new Point(6, 7);
            labelControl14.Margin = new Padding(6, 3, 3, 3);
            labelControl14.Name = "labelControl14";
            labelControl14.Size = new Size(312, 14);
            labelControl14.TabIndex = 48;
            labelControl14.Text = ProxyChecker2StringResources.минимальный_интервал_после_предыд;
            labelControl14.ToolTip = ProxyChecker2StringResources.интервал_в_течение_которого_прокс;
            // 
            // labelControl1
            // 
            labelControl1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            labelControl1.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl1.Appearance.Options.UseFont = true;
            labelControl1.Location = new Point(6, 35);
            labelControl1.Margin = new Padding(6, 3, 3, 3);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new Size(324, 14);
            labelControl1.TabIndex = 0;
            labelControl1.Text = ProxyChecker2StringResources.минимальный_интервал_после_взятия;
            labelControl1.ToolTip = ProxyChecker2StringResources.интервал_в_течение_которого_прокс;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.ColumnCount = 2;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.Controls.Add(labelControl27, 1, 0);
            tableLayoutPanel3.Controls.Add(teProxyWaitTimeout, 0, 0);
            tableLayoutPanel3.Dock = DockStyle.Fill;
            tableLayoutPanel3.Location = new Point(333, 28);
            tableLayoutPanel3.Margin = new Padding(0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 1;
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel3.Size = new Size(154, 28);
            tableLayoutPanel3.TabIndex = 56;
            // 
            // labelControl27
            // 
            labelControl27.Anchor = AnchorStyles.Left;
            labelControl27.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl27.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl27.Appearance.ImageIndex = 9;
            labelControl27.Appearance.Options.UseFont = true;
            labelControl27.Appearance.Options.UseImageAlign = true;
            labelControl27.Appearance.Options.UseImageIndex = true;
            labelControl27.Location = new Point(59, 7);
            labelControl27.Name = "labelControl27";
            labelControl27.Size = new Size(26, 14);
            labelControl27.TabIndex = 55;
            labelControl27.Text = ProxyChecker2StringResources.мин;
            // 
            // tableLayoutPanel4
            // 
            tableLayoutPanel4.ColumnCount = 2;
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel4.Controls.Add(teProxyRecheckTimeout, 0, 0);
            tableLayoutPanel4.Controls.Add(labelControl26, 1, 0);
            tableLayoutPanel4.Dock = DockStyle.Fill;
            tableLayoutPanel4.Location = new Point(333, 0);
            tableLayoutPanel4.Margin = new Padding(0);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            tableLayoutPanel4.RowCount = 1;
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel4.Size = new Size(154, 28);
            tableLayoutPanel4.TabIndex = 57;
            // 
            // labelControl26
            // 
            labelControl26.Anchor = AnchorStyles.Left;
            labelControl26.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl26.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl26.Appearance.ImageIndex = 9;
            labelControl26.Appearance.Options.UseFont = true;
            labelControl26.Appearance.Options.UseImageAlign = true;
            labelControl26.Appearance.Options.UseImageIndex = true;
            labelControl26.Location = new Point(59, 7);
            labelControl26.Name = "labelControl26";
            labelControl26.Size = new Size(26, 14);
            labelControl26.TabIndex = 54;
            labelControl26.Text = ProxyChecker2StringResources.мин;
            // 
            // tCheckAnyUrl
            // 
            tCheckAnyUrl.ColumnCount = 2;
            tCheckAnyUrl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tCheckAnyUrl.ColumnStyles.Add(new ColumnStyle());
            tCheckAnyUrl.Controls.Add(gridControl1, 0, 0);
            tCheckAnyUrl.Controls.Add(tableLayoutPanel10, 1, 0);
            tCheckAnyUrl.Dock = DockStyle.Fill;
            tCheckAnyUrl.Location = new Point(48, 627);
            tCheckAnyUrl.Margin = new Padding(38, 0, 0, 0);
            tCheckAnyUrl.Name = "tCheckAnyUrl";
            tCheckAnyUrl.RowCount = 1;
            tCheckAnyUrl.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tCheckAnyUrl.Size = new Size(469, 97);
            tCheckAnyUrl.TabIndex = 7;
            tCheckAnyUrl.Visible = false;
            // 
            // gridControl1
            // 
            gridControl1.Dock = DockStyle.Fill;
            gridControl1.Location = new Point(3, 3);
            gridControl1.MainView = gridView1;
            gridControl1.Name = "gridControl1";
            gridControl1.RepositoryItems.AddRange(new RepositoryItem[] { repositoryItemPictureEdit1, repositoryItemCheckEdit1 });
            gridControl1.Size = new Size(343, 91);
            gridControl1.TabIndex = 0;
            gridControl1.ViewCollection.AddRange(new BaseView[] { gridView1 });
            // 
            // gridView1
            // 
            gridView1.Columns.AddRange(new GridColumn[] { gridColumn1, gridColumn2, gridColumn3, gridColumn4, gridColumn5, gridColumn6 });
            gridView1.GridControl = gridControl1;
            gridView1.Name = "gridView1";
            gridView1.OptionsView.ShowGroupPanel = false;
            gridView1.OptionsView.ShowHorizontalLines = DefaultBoolean.False;
            gridView1.OptionsView.ShowIndicator = false;
            gridView1.OptionsView.ShowVerticalLines = DefaultBoolean.False;
            // 
            // gridColumn1
            // 
            gridColumn1.Caption = " ";
            gridColumn1.ColumnEdit = repositoryItemCheckEdit1;
            gridColumn1.FieldName = "State";
            gridColumn1.MaxWidth = 20;
            gridColumn1.Name = "gridColumn1";
            gridColumn1.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gridColumn1.OptionsColumn.AllowMove = false;
            gridColumn1.OptionsColumn.AllowSort = DefaultBoolean.True;
            gridColumn1.OptionsColumn.FixedWidth = true;
            gridColumn1.ToolTip = ProxyChecker2StringResources.выбор;
            gridColumn1.Visible = true;
            gridColumn1.VisibleIndex = 0;
            gridColumn1.Width = 20;
            // 
            // repositoryItemCheckEdit1
            // 
            repositoryItemCheckEdit1.AutoHeight = false;
            repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // gridColumn2
            // 
            gridColumn2.Caption = " ";
            gridColumn2.ColumnEdit = repositoryItemPictureEdit1;
            gridColumn2.FieldName = "Favicon";
            gridColumn2.MaxWidth = 20;
            gridColumn2.Name = "gridColumn2";
            gridColumn2.OptionsColumn.AllowEdit = false;
            gridColumn2.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gridColumn2.OptionsColumn.AllowMove = false;
            gridColumn2.OptionsColumn.AllowSort = DefaultBoolean.True;
            gridColumn2.OptionsColumn.FixedWidth = true;
            gridColumn2.OptionsColumn.ReadOnly = true;
            gridColumn2.ToolTip = ProxyChecker2StringResources.иконка_сайта;
            gridColumn2.Visible = true;
            gridColumn2.VisibleIndex = 1;
            gridColumn2.Width = 20;
            // 
            // repositoryItemPictureEdit1
            // 
            repositoryItemPictureEdit1.Name = "repositoryItemPictureEdit1";
            // 
            // gridColumn3
            // 
            gridColumn3.Caption = ProxyChecker2StringResources.имя;
            gridColumn3.FieldName = "Label";
            gridColumn3.Name = "gridColumn3";
            gridColumn3.OptionsColumn.AllowEdit = false;
            gridColumn3.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gridColumn3.OptionsColumn.AllowMove = false;
            gridColumn3.OptionsColumn.ReadOnly = true;
            gridColumn3.Visible = true;
            gridColumn3.VisibleIndex = 2;
            gridColumn3.Width = 74;
            // 
            // gridColumn4
            // 
            gridColumn4.Caption = "URL";
            gridColumn4.FieldName = "Url";
            gridColumn4.Name = "gridColumn4";
            gridColumn4.OptionsColumn.AllowEdit = false;
            gridColumn4.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gridColumn4.OptionsColumn.AllowMove = false;
            gridColumn4.OptionsColumn.ReadOnly = true;
            gridColumn4.Visible = true;
            gridColumn4.VisibleIndex = 3;
            gridColumn4.Width = 85;
            // 
            // gridColumn5
            // 
            gridColumn5.Caption = ProxyChecker2StringResources.тип;
            gridColumn5.FieldName = "Type";
            gridColumn5.Name = "gridColumn5";
            gridColumn5.OptionsColumn.AllowEdit = false;
            gridColumn5.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gridColumn5.OptionsColumn.AllowMove = false;
            gridColumn5.OptionsColumn.ReadOnly = true;
            gridColumn5.Visible = true;
            gridColumn5.VisibleIndex = 4;
            gridColumn5.Width = 79;
            // 
            // gridColumn6
            // 
            gridColumn6.Caption = ProxyChecker2StringResources.значение;
            gridColumn6.FieldName = "Value";
            gridColumn6.Name = "gridColumn6";
            gridColumn6.OptionsColumn.AllowEdit = false;
            gridColumn6.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gridColumn6.OptionsColumn.AllowMove = false;
            gridColumn6.OptionsColumn.ReadOnly = true;
            gridColumn6.Visible = true;
            gridColumn6.VisibleIndex = 5;
            gridColumn6.Width = 79;
            // 
            // tableLayoutPanel10
            // 
            tableLayoutPanel10.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            tableLayoutPanel10.ColumnCount = 1;
            tableLayoutPanel10.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel10.Controls.Add(bNewRule, 0, 0);
            tableLayoutPanel10.Controls.Add(bEditSelected, 0, 1);
            tableLayoutPanel10.Controls.Add(bRemoveSelected, 0, 2);
            tableLayoutPanel10.Location = new Point(349, 22);
            tableLayoutPanel10.Margin = new Padding(0, 22, 0, 0);
            tableLayoutPanel10.Name = "tableLayoutPanel10";
            tableLayoutPanel10.RowCount = 4;
            tableLayoutPanel10.RowStyles.Add(new RowStyle());
            tableLayoutPanel10.RowStyles.Add(new RowStyle());
            tableLayoutPanel10.RowStyles.Add(new RowStyle());
            tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel10.Size = new Size(120, 75);
            tableLayoutPanel10.TabIndex = 1;
            // 
            // bNewRule
            // 
            bNewRule.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            bNewRule.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            bNewRule.Appearance.Options.UseFont = true;
            bNewRule.Location = new Point(3, 3);
            bNewRule.Name = "bNewRule";
            bNewRule.Size = new Size(114, 23);
            bNewRule.TabIndex = 0;
            bNewRule.Text = ProxyChecker2StringResources.новое_правило;
            bNewRule.Click += BNewRuleClick;
            // 
            // bEditSelected
            // 
            bEditSelected.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            bEditSelected.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            bEditSelected.Appearance.Options.UseFont = true;
            bEditSelected.Location = new Point(3, 32);
            bEditSelected.Name = "bEditSelected";
            bEditSelected.Size = new Size(114, 23);
            bEditSelected.TabIndex = 1;
            bEditSelected.Text = ProxyChecker2StringResources.редактировать;
            bEditSelected.Click += BEditSelectedClick;
            // 
            // bRemoveSelected
            // 
            bRemoveSelected.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            bRemoveSelected.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            bRemoveSelected.Appearance.Options.UseFont = true;
            bRemoveSelected.Location = new Point(3, 61);
            bRemoveSelected.Name = "bRemoveSelected";
            bRemoveSelected.Size = new Size(114, 23);
            bRemoveSelected.TabIndex = 2;
            bRemoveSelected.Text = ProxyChecker2StringResources.удалить;
            bRemoveSelected.Click += BRemoveSelectedClick;
            // 
            // ceCheckGoogle
            // 
            ceCheckGoogle.Anchor = AnchorStyles.Left;
            ceCheckGoogle.Location = new Point(30, 417);
            ceCheckGoogle.Margin = new Padding(20, 1, 3, 0);
            ceCheckGoogle.Name = "ceCheckGoogle";
            ceCheckGoogle.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceCheckGoogle.Properties.Appearance.Options.UseFont = true;
            ceCheckGoogle.Properties.AutoWidth = true;
            ceCheckGoogle.Properties.Caption = ProxyChecker2StringResources.проверять_на_бан_в_google;
            ceCheckGoogle.Size = new Size(176, 19);
            ceCheckGoogle.TabIndex = 3;
            ceCheckGoogle.CheckedChanged += PSceCheckGoogleCheckedChanged;
            // 
            // teCheckGoogleString
            // 
            teCheckGoogleString.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            teCheckGoogleString.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 204);
            teCheckGoogleString.Appearance.Options.UseFont = true;
            teCheckGoogleString.ControlFont = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            teCheckGoogleString.Indeterminate = false;
            teCheckGoogleString.LabelText = "<...>";
            teCheckGoogleString.Location = new Point(205, 2);
            teCheckGoogleString.Margin = new Padding(0, 0, 3, 0);
            teCheckGoogleString.Mask = "";
            teCheckGoogleString.MaskType = MaskType.RegEx;
            teCheckGoogleString.Name = "teCheckGoogleString";
            teCheckGoogleString.Size = new Size(261, 21);
            teCheckGoogleString.TabIndex = 1;
            // 
            // err
            // 
            err.ContainerControl = this;
            // 
            // tableLayoutPanel12
            // 
            tableLayoutPanel12.BackColor = Color.Transparent;
            tableLayoutPanel12.ColumnCount = 1;
            tableLayoutPanel12.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel12.Controls.Add(ceCheckOnSpam, 0, 16);
            tableLayoutPanel12.Controls.Add(ceCheckAnyUrl, 0, 18);
            tableLayoutPanel12.Controls.Add(tSecondRequest, 0, 13);
            tableLayoutPanel12.Controls.Add(tCheckAnyUrl, 0, 19);
            tableLayoutPanel12.Controls.Add(tGoogleRequest, 0, 15);
            tableLayoutPanel12.Controls.Add(tableLayoutPanel16, 0, 11);
            tableLayoutPanel12.Controls.Add(ceCheckGoogle, 0, 14);
            tableLayoutPanel12.Controls.Add(tableLayoutPanel15, 0, 2);
            tableLayoutPanel12.Controls.Add(tableLayoutPanel2, 0, 1);
            tableLayoutPanel12.Controls.Add(ceSecondRequest, 0, 12);
            tableLayoutPanel12.Controls.Add(labelControl11, 0, 0);
            tableLayoutPanel12.Controls.Add(labelControl12, 0, 10);
            tableLayoutPanel12.Controls.Add(ceParseRssLinks, 0, 8);
            tableLayoutPanel12.Controls.Add(ceParseRss, 0, 7);
            tableLayoutPanel12.Controls.Add(ceUseLocalAddresses, 0, 6);
            tableLayoutPanel12.Controls.Add(ceRemoveOld, 0, 3);
            tableLayoutPanel12.Controls.Add(ceRemoveOldLive, 0, 5);
            tableLayoutPanel12.Controls.Add(dnsblSelectorControl, 0, 17);
            tableLayoutPanel12.Controls.Add(ceRemoveOldDead, 0, 4);
            tableLayoutPanel12.Dock = DockStyle.Fill;
            tableLayoutPanel12.Location = new Point(0, 0);
            tableLayoutPanel12.Name = "tableLayoutPanel12";
            tableLayoutPanel12.Padding = new Padding(10);
            tableLayoutPanel12.RowCount = 20;
            tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel12.RowStyles.Add(new RowStyle());
            tableLayoutPanel12.RowStyles.Add(new RowStyle());
            tableLayoutPanel12.RowStyles.Add(new RowStyle());
            tableLayoutPanel12.RowStyles.Add(new RowStyle());
            tableLayoutPanel12.RowStyles.Add(new RowStyle());
            tableLayoutPanel12.RowStyles.Add(new RowStyle());
            tableLayoutPanel12.RowStyles.Add(new RowStyle());
            tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel12.RowStyles.Add(new RowStyle());
            tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tableLayoutPanel12.RowStyles.Add(new RowStyle());
            tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tableLayoutPanel12.RowStyles.Add(new RowStyle());
            tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tableLayoutPanel12.RowStyles.Add(new RowStyle());
            tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel12.Size = new Size(527, 734);
            tableLayoutPanel12.TabIndex = 48;
            // 
            // ceCheckOnSpam
            // 
            ceCheckOnSpam.Anchor = AnchorStyles.Left;
            ceCheckOnSpam.Location = new Point(30, 469);
            ceCheckOnSpam.Margin = new Padding(20, 1, 3, 0);
            ceCheckOnSpam.Name = "ceCheckOnSpam";
            ceCheckOnSpam.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceCheckOnSpam.Properties.Appearance.Options.UseFont = true;
            ceCheckOnSpam.Properties.AutoWidth = true;
            ceCheckOnSpam.Properties.Caption = ProxyChecker2StringResources.проверять_на_наличие_в_чрных_спис;
            ceCheckOnSpam.Size = new Size(256, 19);
            ceCheckOnSpam.TabIndex = 54;
            ceCheckOnSpam.ToolTip = ProxyChecker2StringResources.проверять_прокси_на_наличие_в_чрн;
            ceCheckOnSpam.CheckedChanged += CeCheckOnSpam_CheckedChanged;
            // 
            // ceCheckAnyUrl
            // 
            ceCheckAnyUrl.Anchor = AnchorStyles.Left;
            ceCheckAnyUrl.Location = new Point(30, 605);
            ceCheckAnyUrl.Margin = new Padding(20, 1, 3, 0);
            ceCheckAnyUrl.Name = "ceCheckAnyUrl";
            ceCheckAnyUrl.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceCheckAnyUrl.Properties.Appearance.Options.UseFont = true;
            ceCheckAnyUrl.Properties.AutoWidth = true;
            ceCheckAnyUrl.Properties.Caption = ProxyChecker2StringResources.проверка_на_любой_url;
            ceCheckAnyUrl.Size = new Size(159, 19);
            ceCheckAnyUrl.TabIndex = 4;
            ceCheckAnyUrl.CheckedChanged += CeCheckAnyUrl_CheckedChanged;
            // 
            // tSecondRequest
            // 
            tSecondRequest.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tSecondRequest.ColumnCount = 3;
            tSecondRequest.ColumnStyles.Add(new ColumnStyle());
            tSecondRequest.ColumnStyles.Add(new ColumnStyle());
            tSecondRequest.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tSecondRequest.Controls.Add(labelControl23, 2, 0);
            tSecondRequest.Controls.Add(labelControl22, 0, 0);
            tSecondRequest.Controls.Add(teSecondRequestTime, 1, 0);
            tSecondRequest.Location = new Point(48, 387);
            tSecondRequest.Margin = new Padding(38, 0, 0, 0);
            tSecondRequest.Name = "tSecondRequest";
            tSecondRequest.RowCount = 1;
            tSecondRequest.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tSecondRequest.Size = new Size(469, 26);
            tSecondRequest.TabIndex = 51;
            tSecondRequest.Visible = false;
            // 
            // labelControl23
            // 
            labelControl23.Anchor = AnchorStyles.Left;
            labelControl23.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl23.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl23.Appearance.ImageIndex = 9;
            labelControl23.Appearance.Options.UseFont = true;
            labelControl23.Appearance.Options.UseImageAlign = true;
            labelControl23.Appearance.Options.UseImageIndex = true;
            labelControl23.Location = new Point(211, 6);
            labelControl23.Name = "labelControl23";
            labelControl23.Size = new Size(23, 14);
            labelControl23.TabIndex = 2;
            labelControl23.Text = ProxyChecker2StringResources.сек;
            // 
            // labelControl22
            // 
            labelControl22.Anchor = AnchorStyles.Left;
            labelControl22.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl22.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl22.Appearance.ImageIndex = 9;
            labelControl22.Appearance.Options.UseFont = true;
            labelControl22.Appearance.Options.UseImageAlign = true;
            labelControl22.Appearance.Options.UseImageIndex = true;
            labelControl22.Location = new Point(3, 6);
            labelControl22.Name = "labelControl22";
            labelControl22.Size = new Size(146, 14);
            labelControl22.TabIndex = 0;
            labelControl22.Text = ProxyChecker2StringResources.повторный_запрос_через;
            labelControl22.ToolTip = ProxyChecker2StringResources.таймаут_после_первого_запроса_115;
            // 
            // tGoogleRequest
            // 
            tGoogleRequest.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tGoogleRequest.ColumnCount = 2;
            tGoogleRequest.ColumnStyles.Add(new ColumnStyle());
            tGoogleRequest.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tGoogleRequest.Controls.Add(teCheckGoogleString, 1, 0);
            tGoogleRequest.Controls.Add(labelControl19, 0, 0);
            tGoogleRequest.Location = new Point(48, 439);
            tGoogleRequest.Margin = new Padding(38, 0, 0, 0);
            tGoogleRequest.Name = "tGoogleRequest";
            tGoogleRequest.RowCount = 1;
            tGoogleRequest.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tGoogleRequest.Size = new Size(469, 26);
            tGoogleRequest.TabIndex = 51;
            tGoogleRequest.Visible = false;
            // 
            // labelControl19
            // 
            labelControl19.Anchor = AnchorStyles.Left;
            labelControl19.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl19.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl19.Appearance.ImageIndex = 9;
            labelControl19.Appearance.Options.UseFont = true;
            labelControl19.Appearance.Options.UseImageAlign = true;
            labelControl19.Appearance.Options.UseImageIndex = true;
            labelControl19.Location = new Point(3, 6);
            labelControl19.Margin = new Padding(3, 3, 0, 3);
            labelControl19.Name = "labelControl19";
            labelControl19.Size = new Size(202, 14);
            labelControl19.TabIndex = 0;
            labelControl19.Text = ProxyChecker2StringResources.запрос_на_httpgooglecomsearch;
            // 
            // tableLayoutPanel16
            // 
            tableLayoutPanel16.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel16.ColumnCount = 4;
            tableLayoutPanel16.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel16.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel16.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel16.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            tableLayoutPanel16.Controls.Add(ceCheckSpeed, 3, 2);
            tableLayoutPanel16.Controls.Add(ceCheckHttps, 3, 1);
            tableLayoutPanel16.Controls.Add(ceCheckPOST, 3, 0);
            tableLayoutPanel16.Controls.Add(labelControl21, 2, 2);
            tableLayoutPanel16.Controls.Add(cbProtocol, 1, 1);
            tableLayoutPanel16.Controls.Add(teCheckTimeout, 1, 2);
            tableLayoutPanel16.Controls.Add(labelControl20, 0, 2);
            tableLayoutPanel16.Controls.Add(labelControl17, 0, 0);
            tableLayoutPanel16.Controls.Add(labelControl18, 0, 1);
            tableLayoutPanel16.Controls.Add(cbCheckMode, 1, 0);
            tableLayoutPanel16.Location = new Point(30, 283);
            tableLayoutPanel16.Margin = new Padding(20, 0, 0, 0);
            tableLayoutPanel16.Name = "tableLayoutPanel16";
            tableLayoutPanel16.RowCount = 3;
            tableLayoutPanel16.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tableLayoutPanel16.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tableLayoutPanel16.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tableLayoutPanel16.Size = new Size(487, 78);
            tableLayoutPanel16.TabIndex = 51;
            // 
            // labelControl21
            // 
            labelControl21.Anchor = AnchorStyles.Left;
            labelControl21.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl21.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl21.Appearance.ImageIndex = 9;
            labelControl21.Appearance.Options.UseFont = true;
            labelControl21.Appearance.Options.UseImageAlign = true;
            labelControl21.Appearance.Options.UseImageIndex = true;
            labelControl21.Location = new Point(166, 58);
            labelControl21.Name = "labelControl21";
            labelControl21.Size = new Size(23, 14);
            labelControl21.TabIndex = 52;
            labelControl21.Text = ProxyChecker2StringResources.сек;
            // 
            // cbProtocol
            // 
            cbProtocol.Anchor = AnchorStyles.Left;
            tableLayoutPanel16.SetColumnSpan(cbProtocol, 2);
            cbProtocol.EditValue = ProxyChecker2StringResources.определить_автоматически;
            cbProtocol.Location = new Point(110, 29);
            cbProtocol.Margin = new Padding(3, 1, 3, 0);
            cbProtocol.Name = "cbProtocol";
            cbProtocol.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            cbProtocol.Properties.Appearance.Options.UseFont = true;
            cbProtocol.Properties.AppearanceDropDown.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            cbProtocol.Properties.AppearanceDropDown.Options.UseFont = true;
            cbProtocol.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            cbProtocol.Properties.Items.AddRange(new object[] { ProxyChecker2StringResources.определить_автоматически, "HTTP", "SOCKS4", "SOCKS5" });
            cbProtocol.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbProtocol.Size = new Size(194, 20);
            cbProtocol.TabIndex = 1;
            // 
            // labelControl20
            // 
            labelControl20.Anchor = AnchorStyles.Left;
            labelControl20.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl20.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl20.Appearance.ImageIndex = 9;
            labelControl20.Appearance.Options.UseFont = true;
            labelControl20.Appearance.Options.UseImageAlign = true;
            labelControl20.Appearance.Options.UseImageIndex = true;
            labelControl20.Location = new Point(3, 58);
            labelControl20.Name = "labelControl20";
            labelControl20.Size = new Size(77, 14);
            labelControl20.TabIndex = 51;
            labelControl20.Text = ProxyChecker2StringResources.ждать_ответ;
            labelControl20.ToolTip = ProxyChecker2StringResources.максимальное_время_ожидания_ответ;
            // 
            // labelControl17
            // 
            labelControl17.Anchor = AnchorStyles.Left;
            labelControl17.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl17.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl17.Appearance.ImageIndex = 9;
            labelControl17.Appearance.Options.UseFont = true;
            labelControl17.Appearance.Options.UseImageAlign = true;
            labelControl17.Appearance.Options.UseImageIndex = true;
            labelControl17.Location = new Point(3, 6);
            labelControl17.Name = "labelControl17";
            labelControl17.Size = new Size(101, 14);
            labelControl17.TabIndex = 50;
            labelControl17.Text = ProxyChecker2StringResources.режим_проверки;
            // 
            // labelControl18
            // 
            labelControl18.Anchor = AnchorStyles.Left;
            labelControl18.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl18.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl18.Appearance.ImageIndex = 9;
            labelControl18.Appearance.Options.UseFont = true;
            labelControl18.Appearance.Options.UseImageAlign = true;
            labelControl18.Appearance.Options.UseImageIndex = true;
            labelControl18.Location = new Point(3, 32);
            labelControl18.Name = "labelControl18";
            labelControl18.Size = new Size(59, 14);
            labelControl18.TabIndex = 50;
            labelControl18.Text = ProxyChecker2StringResources.протокол;
            // 
            // cbCheckMode
            // 
            cbCheckMode.Anchor = AnchorStyles.Left;
            tableLayoutPanel16.SetColumnSpan(cbCheckMode, 2);
            cbCheckMode.EditValue = ProxyChecker2StringResources.проверять_прокси;
            cbCheckMode.Location = new Point(110, 3);
            cbCheckMode.Margin = new Padding(3, 1, 3, 0);
            cbCheckMode.Name = "cbCheckMode";
            cbCheckMode.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            cbCheckMode.Properties.Appearance.Options.UseFont = true;
            cbCheckMode.Properties.AppearanceDropDown.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            cbCheckMode.Properties.AppearanceDropDown.Options.UseFont = true;
            cbCheckMode.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            cbCheckMode.Properties.Items.AddRange(new object[] { ProxyChecker2StringResources.проверять_прокси, ProxyChecker2StringResources.считать_все_прокси_живыми });
            cbCheckMode.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbCheckMode.Size = new Size(194, 20);
            cbCheckMode.TabIndex = 0;
            // 
            // tableLayoutPanel15
            // 
            tableLayoutPanel15.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel15.ColumnCount = 2;
            tableLayoutPanel15.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel15.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel15.Controls.Add(labelControl16, 0, 0);
            tableLayoutPanel15.Controls.Add(cbUseJS, 1, 0);
            tableLayoutPanel15.Location = new Point(30, 66);
            tableLayoutPanel15.Margin = new Padding(20, 0, 0, 0);
            tableLayoutPanel15.Name = "tableLayoutPanel15";
            tableLayoutPanel15.RowCount = 1;
            tableLayoutPanel15.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel15.Size = new Size(487, 26);
            tableLayoutPanel15.TabIndex = 51;
            // 
            // labelControl16
            // 
            labelControl16.Anchor = AnchorStyles.Left;
            labelControl16.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl16.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl16.Appearance.ImageIndex = 9;
            labelControl16.Appearance.Options.UseFont = true;
            labelControl16.Appearance.Options.UseImageAlign = true;
            labelControl16.Appearance.Options.UseImageIndex = true;
            labelControl16.Location = new Point(3, 6);
            labelControl16.Name = "labelControl16";
            labelControl16.Size = new Size(133, 14);
            labelControl16.TabIndex = 0;
            labelControl16.Text = ProxyChecker2StringResources.выполнение_javascript;
            labelControl16.ToolTip = ProxyChecker2StringResources.нужно_ли_выполнять_javascript_на_;
            // 
            // cbUseJS
            // 
            cbUseJS.Anchor = AnchorStyles.Left;
            cbUseJS.EditValue = ProxyChecker2StringResources.автоопределение;
            cbUseJS.Location = new Point(142, 3);
            cbUseJS.Margin = new Padding(3, 1, 3, 0);
            cbUseJS.Name = "cbUseJS";
            cbUseJS.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            cbUseJS.Properties.Appearance.Options.UseFont = true;
            cbUseJS.Properties.AppearanceDropDown.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            cbUseJS.Properties.AppearanceDropDown.Options.UseFont = true;
            cbUseJS.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            cbUseJS.Properties.Items.AddRange(new object[] { ProxyChecker2StringResources.автоопределение, ProxyChecker2StringResources.включено, ProxyChecker2StringResources.отключено });
            cbUseJS.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbUseJS.Size = new Size(165, 20);
            cbUseJS.TabIndex = 1;
            cbUseJS.ToolTip = ProxyChecker2StringResources.нужно_ли_выполнять_javascript_на_;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Controls.Add(RSlAdressLabel, 0, 0);
            tableLayoutPanel2.Controls.Add(teAdress, 1, 0);
            tableLayoutPanel2.Location = new Point(30, 40);
            tableLayoutPanel2.Margin = new Padding(20, 0, 0, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.Size = new Size(487, 26);
            tableLayoutPanel2.TabIndex = 49;
            // 
            // teAdress
            // 
            teAdress.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            teAdress.EditValue = "";
            teAdress.Location = new Point(48, 3);
            teAdress.Margin = new Padding(3, 3, 23, 3);
            teAdress.Name = "teAdress";
            teAdress.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            teAdress.Properties.Appearance.Options.UseFont = true;
            teAdress.Size = new Size(416, 20);
            teAdress.TabIndex = 1;
            // 
            // labelControl11
            // 
            labelControl11.Anchor = AnchorStyles.Left;
            labelControl11.Appearance.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl11.Appearance.Options.UseFont = true;
            labelControl11.Appearance.Options.UseImage = true;
            labelControl11.ImageAlignToText = ImageAlignToText.LeftCenter;
            labelControl11.ImageOptions.SvgImage = Resources.ParsingSVG;
            labelControl11.Location = new Point(10, 13);
            labelControl11.Margin = new Padding(0, 3, 3, 6);
            labelControl11.Name = "labelControl11";
            labelControl11.Size = new Size(139, 20);
            labelControl11.TabIndex = 0;
            labelControl11.Text = ProxyChecker2StringResources.настройки_парсинга;
            // 
            // labelControl12
            // 
            labelControl12.Anchor = AnchorStyles.Left;
            labelControl12.Appearance.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl12.Appearance.Options.UseFont = true;
            labelControl12.Appearance.Options.UseImage = true;
            labelControl12.ImageAlignToText = ImageAlignToText.LeftCenter;
            labelControl12.ImageOptions.SvgImage = Resources.ProxyCheckingSVG;
            labelControl12.Location = new Point(10, 256);
            labelControl12.Margin = new Padding(0, 3, 3, 6);
            labelControl12.Name = "labelControl12";
            labelControl12.Size = new Size(185, 20);
            labelControl12.TabIndex = 50;
            labelControl12.Text = ProxyChecker2StringResources.настройки_проверки_прокси;
            // 
            // ceParseRssLinks
            // 
            ceParseRssLinks.Anchor = AnchorStyles.Left;
            ceParseRssLinks.Location = new Point(30, 220);
            ceParseRssLinks.Margin = new Padding(20, 3, 3, 3);
            ceParseRssLinks.Name = "ceParseRssLinks";
            ceParseRssLinks.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceParseRssLinks.Properties.Appearance.Options.UseFont = true;
            ceParseRssLinks.Properties.AutoWidth = true;
            ceParseRssLinks.Properties.Caption = ProxyChecker2StringResources.парсить_ссылки_rss;
            ceParseRssLinks.Size = new Size(137, 19);
            ceParseRssLinks.TabIndex = 53;
            ceParseRssLinks.ToolTip = ProxyChecker2StringResources.надо_ли_проверять_страницы_ссылки;
            // 
            // ceParseRss
            // 
            ceParseRss.Anchor = AnchorStyles.Left;
            ceParseRss.Location = new Point(30, 195);
            ceParseRss.Margin = new Padding(20, 3, 3, 3);
            ceParseRss.Name = "ceParseRss";
            ceParseRss.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceParseRss.Properties.Appearance.Options.UseFont = true;
            ceParseRss.Properties.AutoWidth = true;
            ceParseRss.Properties.Caption = ProxyChecker2StringResources.парсить_текст_rss;
            ceParseRss.Size = new Size(128, 19);
            ceParseRss.TabIndex = 52;
            ceParseRss.ToolTip = ProxyChecker2StringResources.надо_ли_парсить_текст_rss_и_все_с;
            // 
            // ceUseLocalAddresses
            // 
            ceUseLocalAddresses.Anchor = AnchorStyles.Left;
            ceUseLocalAddresses.Location = new Point(30, 170);
            ceUseLocalAddresses.Margin = new Padding(20, 3, 3, 3);
            ceUseLocalAddresses.Name = "ceUseLocalAddresses";
            ceUseLocalAddresses.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceUseLocalAddresses.Properties.Appearance.Options.UseFont = true;
            ceUseLocalAddresses.Properties.AutoWidth = true;
            ceUseLocalAddresses.Properties.Caption = ProxyChecker2StringResources.добавлять_адреса_локальных_сетей;
            ceUseLocalAddresses.Size = new Size(226, 19);
            ceUseLocalAddresses.TabIndex = 52;
            ceUseLocalAddresses.ToolTip = ProxyChecker2StringResources.надо_ли_добавлять_локальные_адрес;
            // 
            // ceRemoveOldLive
            // 
            ceRemoveOldLive.Anchor = AnchorStyles.Left;
            ceRemoveOldLive.Enabled = false;
            ceRemoveOldLive.Location = new Point(30, 145);
            ceRemoveOldLive.Margin = new Padding(20, 3, 3, 3);
            ceRemoveOldLive.Name = "ceRemoveOldLive";
            ceRemoveOldLive.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceRemoveOldLive.Properties.Appearance.Options.UseFont = true;
            ceRemoveOldLive.Properties.AutoWidth = true;
            ceRemoveOldLive.Properties.Caption = ProxyChecker2StringResources.удалять_прежние_прокси_из_живого_;
            ceRemoveOldLive.Size = new Size(348, 19);
            ceRemoveOldLive.TabIndex = 1;
            ceRemoveOldLive.ToolTip = ProxyChecker2StringResources.надо_ли_удалять_прокси_источника_1f70215d_87fe_4504_8386_d2f701ff0dfb;
            // 
            // dnsblSelectorControl
            // 
            dnsblSelectorControl.Dock = DockStyle.Fill;
            dnsblSelectorControl.Location = new Point(48, 491);
            dnsblSelectorControl.Margin = new Padding(38, 0, 0, 0);
            dnsblSelectorControl.MaximumSize = new Size(0, 110);
            dnsblSelectorControl.MinimumSize = new Size(0, 110);
            dnsblSelectorControl.Name = "dnsblSelectorControl";
            dnsblSelectorControl.Size = new Size(469, 110);
            dnsblSelectorControl.TabIndex = 55;
            dnsblSelectorControl.Timeout = 5;
            // 
            // ceRemoveOldDead
            // 
            ceRemoveOldDead.Anchor = AnchorStyles.Left;
            ceRemoveOldDead.Enabled = false;
            ceRemoveOldDead.Location = new Point(30, 120);
            ceRemoveOldDead.Margin = new Padding(20, 3, 3, 3);
            ceRemoveOldDead.Name = "ceRemoveOldDead";
            ceRemoveOldDead.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceRemoveOldDead.Properties.Appearance.Options.UseFont = true;
            ceRemoveOldDead.Properties.AutoWidth = true;
            ceRemoveOldDead.Properties.Caption = ProxyChecker2StringResources.удалять_прежние_прокси_кроме_живы;
            ceRemoveOldDead.Size = new Size(375, 19);
            ceRemoveOldDead.TabIndex = 1;
            ceRemoveOldDead.ToolTip = ProxyChecker2StringResources.надо_ли_удалять_живые_прокси_исто;
            // 
            // tableLayoutPanel14
            // 
            tableLayoutPanel14.ColumnCount = 1;
            tableLayoutPanel14.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel14.Controls.Add(labelControl3, 0, 7);
            tableLayoutPanel14.Controls.Add(labelControl24, 0, 0);
            tableLayoutPanel14.Controls.Add(tableLayoutPanel1, 0, 1);
            tableLayoutPanel14.Controls.Add(ceIsOnlyOneCheck, 0, 2);
            tableLayoutPanel14.Controls.Add(labelControl25, 0, 4);
            tableLayoutPanel14.Controls.Add(tableLayoutPanel9, 0, 5);
            tableLayoutPanel14.Controls.Add(ceDeleteImmediately, 0, 8);
            tableLayoutPanel14.Dock = DockStyle.Fill;
            tableLayoutPanel14.Location = new Point(0, 0);
            tableLayoutPanel14.Margin = new Padding(0);
            tableLayoutPanel14.Name = "tableLayoutPanel14";
            tableLayoutPanel14.Padding = new Padding(10);
            tableLayoutPanel14.RowCount = 10;
            tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel14.RowStyles.Add(new RowStyle());
            tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel14.RowStyles.Add(new RowStyle());
            tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel14.Size = new Size(527, 734);
            tableLayoutPanel14.TabIndex = 50;
            // 
            // labelControl3
            // 
            labelControl3.Anchor = AnchorStyles.Left;
            labelControl3.Appearance.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl3.ImageOptions.SvgImage = Resources.AliveListSVG;
            labelControl3.Appearance.Options.UseFont = true;
            labelControl3.Appearance.Options.UseImage = true;
            labelControl3.ImageAlignToText = ImageAlignToText.LeftCenter;
            labelControl3.Location = new Point(10, 201);
            labelControl3.Margin = new Padding(0, 3, 3, 6);
            labelControl3.Name = "labelControl3";
            labelControl3.Size = new Size(105, 20);
            labelControl3.TabIndex = 54;
            labelControl3.Text = ProxyChecker2StringResources.живой_список;
            // 
            // labelControl24
            // 
            labelControl24.Anchor = AnchorStyles.Left;
            labelControl24.Appearance.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl24.Appearance.Options.UseFont = true;
            labelControl24.Appearance.Options.UseImage = true;
            labelControl24.ImageAlignToText = ImageAlignToText.LeftCenter;
            labelControl24.ImageOptions.SvgImage = Resources.AutoParsingSVG;
            labelControl24.Location = new Point(10, 13);
            labelControl24.Margin = new Padding(0, 3, 3, 6);
            labelControl24.Name = "labelControl24";
            labelControl24.Size = new Size(243, 20);
            labelControl24.TabIndex = 53;
            labelControl24.Text = ProxyChecker2StringResources.настройки_автоматического_парсинг;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(labelControl8, 2, 0);
            tableLayoutPanel1.Controls.Add(teDownloadResourceTimeout, 1, 0);
            tableLayoutPanel1.Controls.Add(RSlTimeoutResurseDownloadingLabel, 0, 0);
            tableLayoutPanel1.Location = new Point(30, 40);
            tableLayoutPanel1.Margin = new Padding(20, 0, 0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(487, 26);
            tableLayoutPanel1.TabIndex = 53;
            // 
            // labelControl8
            // 
            labelControl8.Anchor = AnchorStyles.Left;
            labelControl8.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl8.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl8.Appearance.ImageIndex = 9;
            labelControl8.Appearance.Options.UseFont = true;
            labelControl8.Appearance.Options.UseImageAlign = true;
            labelControl8.Appearance.Options.UseImageIndex = true;
            labelControl8.Location = new Point(298, 6);
            labelControl8.Name = "labelControl8";
            labelControl8.Size = new Size(26, 14);
            labelControl8.TabIndex = 53;
            labelControl8.Text = ProxyChecker2StringResources.мин;
            // 
            // labelControl25
            // 
            labelControl25.Anchor = AnchorStyles.Left;
            labelControl25.Appearance.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl25.ImageOptions.SvgImage = Resources.AutoCheckingSVG;
            labelControl25.Appearance.Options.UseFont = true;
            labelControl25.Appearance.Options.UseImage = true;
            labelControl25.ImageAlignToText = ImageAlignToText.LeftCenter;
            labelControl25.Location = new Point(10, 105);
            labelControl25.Margin = new Padding(0, 3, 3, 6);
            labelControl25.Name = "labelControl25";
            labelControl25.Size = new Size(240, 20);
            labelControl25.TabIndex = 53;
            labelControl25.Text = ProxyChecker2StringResources.настройки_автоматической_проверки;
            // 
            // ceDeleteImmediately
            // 
            ceDeleteImmediately.Anchor = AnchorStyles.Left;
            ceDeleteImmediately.Location = new Point(30, 231);
            ceDeleteImmediately.Margin = new Padding(20, 3, 3, 3);
            ceDeleteImmediately.Name = "ceDeleteImmediately";
            ceDeleteImmediately.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            ceDeleteImmediately.Properties.Appearance.Options.UseFont = true;
            ceDeleteImmediately.Properties.AutoWidth = true;
            ceDeleteImmediately.Properties.Caption = ProxyChecker2StringResources.при_неудачной_проверке_удалять_пр;
            ceDeleteImmediately.Size = new Size(439, 19);
            ceDeleteImmediately.TabIndex = 55;
            ceDeleteImmediately.ToolTip = ProxyChecker2StringResources.рекомендуется_отключить_для_публи;
            // 
            // xtraTabControl1
            // 
            xtraTabControl1.Appearance.BackColor = Color.Transparent;
            xtraTabControl1.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 204);
            xtraTabControl1.Appearance.Options.UseBackColor = true;
            xtraTabControl1.Appearance.Options.UseFont = true;
            xtraTabControl1.AppearancePage.Header.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
            xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            xtraTabControl1.AppearancePage.Header.Options.UseTextOptions = true;
            xtraTabControl1.AppearancePage.Header.TextOptions.HAlignment = HorzAlignment.Center;
            xtraTabControl1.Dock = DockStyle.Fill;
            xtraTabControl1.Location = new Point(6, 6);
            xtraTabControl1.Name = "xtraTabControl1";
            xtraTabControl1.SelectedTabPage = xtraTabPage1;
            xtraTabControl1.Size = new Size(533, 763);
            xtraTabControl1.TabIndex = 51;
            xtraTabControl1.TabPages.AddRange(new XtraTabPage[] { xtraTabPage1, xtraTabPage2 });
            // 
            // xtraTabPage1
            // 
            xtraTabPage1.Controls.Add(tableLayoutPanel12);
            xtraTabPage1.Name = "xtraTabPage1";
            xtraTabPage1.Size = new Size(527, 734);
            xtraTabPage1.Text = ProxyChecker2StringResources.источник_прокси;
            // 
            // xtraTabPage2
            // 
            xtraTabPage2.Controls.Add(tableLayoutPanel14);
            xtraTabPage2.Name = "xtraTabPage2";
            xtraTabPage2.Size = new Size(527, 734);
            xtraTabPage2.Text = ProxyChecker2StringResources.авторежим;
            // 
            // ResourceSettingsControl
            // 
            AutoScaleMode = AutoScaleMode.None;
            AutoScroll = true;
            Controls.Add(xtraTabControl1);
            LookAndFeel.Style = LookAndFeelStyle.Flat;
            Name = "ResourceSettingsControl";
            Padding = new Padding(6, 6, 0, 0);
            Size = new Size(539, 769);
            ((ISupportInitialize)ceCheckHttps.Properties).EndInit();
            ((ISupportInitialize)ceCheckSpeed.Properties).EndInit();
            ((ISupportInitialize)ceCheckPOST.Properties).EndInit();
            ((ISupportInitialize)ceRemoveOld.Properties).EndInit();
            ((ISupportInitialize)ceSecondRequest.Properties).EndInit();
            ((ISupportInitialize)ceIsOnlyOneCheck.Properties).EndInit();
            tableLayoutPanel9.ResumeLayout(false);
            tableLayoutPanel9.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            tCheckAnyUrl.ResumeLayout(false);
            ((ISupportInitialize)gridControl1).EndInit();
            ((ISupportInitialize)gridView1).EndInit();
            ((ISupportInitialize)repositoryItemCheckEdit1).EndInit();
            ((ISupportInitialize)repositoryItemPictureEdit1).EndInit();
            tableLayoutPanel10.ResumeLayout(false);
            ((ISupportInitialize)ceCheckGoogle.Properties).EndInit();
            ((ISupportInitialize)resourceSettingsControlBindingSource).EndInit();
            ((ISupportInitialize)err).EndInit();
            tableLayoutPanel12.ResumeLayout(false);
            tableLayoutPanel12.PerformLayout();
            ((ISupportInitialize)ceCheckOnSpam.Properties).EndInit();
            ((ISupportInitialize)ceCheckAnyUrl.Properties).EndInit();
            tSecondRequest.ResumeLayout(false);
            tSecondRequest.PerformLayout();
            tGoogleRequest.ResumeLayout(false);
            tGoogleRequest.PerformLayout();
            tableLayoutPanel16.ResumeLayout(false);
            tableLayoutPanel16.PerformLayout();
            ((ISupportInitialize)cbProtocol.Properties).EndInit();
            ((ISupportInitialize)cbCheckMode.Properties).EndInit();
            tableLayoutPanel15.ResumeLayout(false);
            tableLayoutPanel15.PerformLayout();
            ((ISupportInitialize)cbUseJS.Properties).EndInit();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((ISupportInitialize)teAdress.Properties).EndInit();
            ((ISupportInitialize)ceParseRssLinks.Properties).EndInit();
            ((ISupportInitialize)ceParseRss.Properties).EndInit();
            ((ISupportInitialize)ceUseLocalAddresses.Properties).EndInit();
            ((ISupportInitialize)ceRemoveOldLive.Properties).EndInit();
            ((ISupportInitialize)ceRemoveOldDead.Properties).EndInit();
            tableLayoutPanel14.ResumeLayout(false);
            tableLayoutPanel14.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)ceDeleteImmediately.Properties).EndInit();
            ((ISupportInitialize)xtraTabControl1).EndInit();
            xtraTabControl1.ResumeLayout(false);
            xtraTabPage1.ResumeLayout(false);
            xtraTabPage2.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
    }
}
