/*
 * Edits a resource's resource settings and proxy settings through an embedded settings control, in
 * one of four modes picked by the Show method called: add one, edit shared defaults, edit one, or
 * edit many. Each Show method sets the mode flags on both this form and the control, loads the
 * control where there is something to load, then shows the form modally. On OK, the click handler
 * reads both settings back and checks whether newly enabled pre-filters would delete proxies,
 * asking the user first. It then writes the result into the resource or resources, saves them and
 * re-applies filters. Any failed step sets _isAbortClosing, which the Closing handler turns into a
 * cancelled close so the dialog stays open.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Linq;
using ProxyChecker2.Properties;
using ProxyChecker2.ProxyResources;
using CommonTypes;
using System.ComponentModel;
using System.Windows.Forms;
using Global.SpecialForms;
using System.Drawing;
using ProxyChecker2.Filters;
using ProxyChecker2.Managers;
using ProxyChecker2.Design.Controls;

namespace ProxyChecker2.Design.Dialogs
{
    public class ResSettingsDialog : XtraForm
    {
        /// <summary>
        /// Holds the resource being added or edited, or the shared defaults in common mode; it is
        /// set to null after a multi edit and replaced by a new object when a single edit changes
        /// the URI.
        /// </summary>
        public Resource ResourceOut { get; private set; }
        /// <summary>
        /// Filled only by ShowForEditMulti; SbOkClick skips any filter in it when working out which
        /// filters the edit newly brings in.
        /// </summary>
        private readonly List<Filter> _filtersBefore = new List<Filter>();
        /// <summary>
        /// _isAbortClosing is set by SbOkClick when the form must stay open, and read and reset by
        /// the Closing handler.
        /// </summary>
        private bool _isMulti, _isCommon, _isAnonymous, _isAbortClosing;
        private List<Resource> _resourceListIn;
        public ResSettingsDialog()
        {
            InitializeComponent();
            // The window icon follows which application is running.
            if (Global.Variables.IsProxyChecker)
                Icon = Resources.pc_logo5;
            else
                Icon = Resources.zp_icon;
            // Gives the control a reference to the form that hosts it.
            resourceSettingsControl1.PanetForm = this;
        }

        /// <summary>
        /// A fresh Resource is the target, and the control is not loaded with any settings before
        /// it is shown.
        /// </summary>
        public DialogResult ShowForAddOne()
        {
            resourceSettingsControl1.IsMulti = _isMulti = false;
            resourceSettingsControl1.IsCommon = _isCommon = false;
            resourceSettingsControl1.IsAnonymous = _isAnonymous = false;
            ResourceOut = new Resource();
            return ShowDialog();
        }
        
        public DialogResult ShowForEditCommonSettings(ResourceSettings resourceSettings,ProxySettings proxySettings)
        {
            // Missing settings are replaced by predefined http settings, so the control always has
            // something to show.
            if (resourceSettings == null)
                resourceSettings = ResourceSettings.CreatePredefined(ProvidedProxyTypeEnum.http);
            if (proxySettings == null)
                proxySettings = ProxySettings.CreatePredefined(ProvidedProxyTypeEnum.http);
            ResourceOut = new Resource(){ResourceSettings = resourceSettings,ProxySettings = proxySettings};
            resourceSettingsControl1.IsMulti = _isMulti = false;
            resourceSettingsControl1.IsCommon = _isCommon = true;
            resourceSettingsControl1.IsAnonymous = _isAnonymous = false;
            resourceSettingsControl1.SetResourceSettings(resourceSettings);
            resourceSettingsControl1.SetProxySettings(proxySettings);
            return ShowDialog();
        }

        public DialogResult ShowForEditOne(Resource resource)
        {
            // A null resource shows an error and returns Cancel without opening the dialog.
            if (resource == null)
            {
                XtraMessageBox.Show(ProxyChecker2StringResources.не_передан_ресурс_для_изменения, ProxyChecker2StringResources.ошибка, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return DialogResult.Cancel;
            }
            ResourceOut = resource;
            resourceSettingsControl1.IsMulti = _isMulti = false;
            resourceSettingsControl1.IsCommon = _isCommon = false;
            // Only this mode passes the resource's own anonymous flag through; every other mode
            // clears it.
            resourceSettingsControl1.IsAnonymous = _isAnonymous = resource.IsAnonymous;
            resourceSettingsControl1.SetResourceSettings(resource.ResourceSettings);
            resourceSettingsControl1.SetProxySettings(resource.ProxySettings);
            return ShowDialog();
        }

        /// <summary>
        /// The control shows one settings object built by Delta from all the resources' settings.
        /// </summary>
        public DialogResult ShowForEditMulti(List<Resource> resourceList)
        {
            if (resourceList == null || resourceList.Count == 0)
            {
                XtraMessageBox.Show(ProxyChecker2StringResources.не_переданы_ресурсы_для_изменения, ProxyChecker2StringResources.ошибка, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return DialogResult.Cancel;
            }
            _resourceListIn = resourceList;
            resourceSettingsControl1.IsMulti = _isMulti = true;
            resourceSettingsControl1.IsCommon = _isCommon = false;
            resourceSettingsControl1.IsAnonymous = _isAnonymous = false;
            var d = new List<ResourceSettings>(resourceList.ConvertAll(r => r.ResourceSettings));
            var rs = ResourceSettings.Delta(d);
            resourceSettingsControl1.SetResourceSettings(rs);
            resourceSettingsControl1.SetProxySettings(ProxySettings.Delta(new List<ProxySettings>(resourceList.ConvertAll(p => p.ProxySettings))));
            // The filters that already match the merged labels are stored, so that only filters
            // the edit brings in are treated as new on OK.
            _filtersBefore.Clear();
            _filtersBefore.AddRange(GlobalManager.PreFilterManager.GetFiltersForLabels(rs.Labels));
            return ShowDialog();
        }

        /// <summary>
        /// OK handler, which runs before the form closes because sbOK carries DialogResult.OK.
        /// </summary>
        private void SbOkClick(object sender, EventArgs e)
        {
            var ps = resourceSettingsControl1.GetProxySettings();
            // A null result from the control aborts the close, so the dialog stays open for
            // correction.
            if (ps == null)
            {
                _isAbortClosing = true;
                return;
            }
            var rs = resourceSettingsControl1.GetResourceSettings();
            if (rs == null)
            {
                _isAbortClosing = true;
                return;
            }

            // Common mode only hands the settings back through ResourceOut; it does no filter
            // check, no save and no filter re-apply.
            if (_isCommon)
            {
                ResourceOut.ResourceSettings = rs;
                ResourceOut.ProxySettings = ps;
                return;
            }

            // Keeps the enabled filters that match the new labels and were not matched before;
            // before {A}, after {A, B} with B enabled, gives {B}.
            var com = GlobalManager.PreFilterManager.GetFiltersForLabels(rs.Labels);
            var addFilters = new List<Filter>();
            foreach (var filter in com)
            {
                if (_filtersBefore.Contains(filter))
                    continue;
                if (!filter.IsEnabled)
                    continue;
                addFilters.Add(filter);
            }

            if (addFilters.Count > 0)
            {
                List<Resource> restmp;
                // The proxy deletion check covers every edited resource in multi mode, or just the
                // single ResourceOut otherwise.
                if (_isMulti)
                    restmp = _resourceListIn;
                else
                    restmp = new List<Resource>(new[]{ResourceOut});

                int c;
                using (var splash = new Splash(ProxyChecker2StringResources.подождите,true))
                {
                    c = GlobalManager.NewDataManager.GetCountOfProxyWillDeletedWhenApply(addFilters,
                        restmp.ConvertAll(r => r.RID));
                }

                // If proxies would be deleted, Yes deletes them and flags proxy ids for reinit,
                // while No aborts the close and leaves every resource unchanged.
                if (c > 0)
                {
                    if (XtraMessageBox.Show(
                            string.Format(ProxyChecker2StringResources.будет_удалено_0_прокси_продолжить,
                                c), ProxyChecker2StringResources.применение_фильтра,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Information) ==
                        DialogResult.Yes)
                    {
                        using (var splash = new Splash(ProxyChecker2StringResources.удаление,true))
                        {
                            GlobalManager.NewDataManager.DeleteProxiesForFilters(addFilters,
                                restmp.ConvertAll(r => r.RID));
                        }
                        GlobalManager.PPManager.IsNeedReinitProxyIds = true;
                    }
                    else
                    {
                        _isAbortClosing = true;
                        return;
                    }
                }
            }

            if (_isMulti==false)
            {
                if (ResourceOut != null)
                {
                    lock (ResourceOut)
                    {
                        // Normalize runs on the proxy settings before they are stored in either
                        // branch below.
                        ps = ProxySettings.Normalize(ps);
                        // A changed URI replaces the resource: the old one is removed from the
                        // request manager and a new object with the edited settings is added in
                        // its place.
                        if (ResourceOut.ResourceSettings != null && ResourceOut.ResourceSettings.URI != null &&
                            ResourceOut.ResourceSettings.URI != rs.URI)
                        {
                            var newRes = new Resource()
                            {
                                ProxySettings = ps,
                                ResourceSettings = rs
                            };
                            GlobalManager.RQManager.DeleteResources(new List<Resource>() {ResourceOut});
                            ResourceOut = newRes;
                            GlobalManager.RQManager.AddResources(new List<Resource>() {ResourceOut});
                        }
                        else
                        {
                            // Same URI, so the resource is updated in place.
                            ResourceOut.ProxySettings = ps;
                            ResourceOut.ResourceSettings = rs;
                            // Resources run through the WebBrowser rule lose their JS-tested flag
                            // after any edit.
                            if (ResourceOut.ExecJSRule == ExecJS.WebBrowser)
                            {
                                ResourceOut.IsJSTested = false;
                            }

                            // For a resource the data manager does not hold yet, GetNewResources
                            // returning nothing is treated as a name clash: an error is shown and
                            // the close is aborted before saving.
                            if (!GlobalManager.NewDataManager.ContainsResource(ResourceOut))
                            {
                                if (GlobalManager.RQManager.GetNewResources(new List<Resource>() {ResourceOut})
                                        .Count == 0)
                                {
                                    XtraMessageBox.Show(ProxyChecker2StringResources.источник_с_таким_именем_уже_есть_,
                                        Text, MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                                    _isAbortClosing = true;
                                    return;
                                }
                            }
                            Resource.SaveResourcesToDb(new List<Resource>() {ResourceOut});
                        }
                    }
                    
                }
               
            }
            else
            {
                // In multi mode, ResourceOut is null after OK.
                ResourceOut = null;
                _resourceListIn.ForEach(r =>
                    {
                        // Each resource is locked while its flag is reset and the shared settings
                        // are applied, and all of them are saved in one call afterwards.
                        lock (r)
                        {
                            if (r.ExecJSRule == ExecJS.WebBrowser)
                            {
                                r.IsJSTested = false;
                            }
                            r.ApplySettings(rs, ps);
                        }
                    });
                Resource.SaveResourcesToDb(_resourceListIn);
            }
            // Reached after any non-common OK that got this far, so the alive list reflects the
            // new settings and filters.
            GlobalManager.PCManager.ReApplyFiltersToAliveList();
        }

        private void SbCancelClick(object sender, EventArgs e)
        {

        }

        private void ResSettingsDialogClosing(object sender, CancelEventArgs e)
        {
            // Cancels the close only when the OK handler asked for it, then resets the flag so a
            // later close such as Cancel is not blocked.
            e.Cancel = _isAbortClosing;
            _isAbortClosing = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            sbOK = new DevExpress.XtraEditors.SimpleButton();
            sbCancel = new DevExpress.XtraEditors.SimpleButton();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            scrollableControl1 = new System.Windows.Forms.ScrollableControl();
            resourceSettingsControl1 = new ResourceSettingsControl();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            scrollableControl1.SuspendLayout();
            SuspendLayout();
            // 
            // sbOK
            // 
            sbOK.Anchor = AnchorStyles.Right;
            sbOK.DialogResult = DialogResult.OK;
            sbOK.Location = new System.Drawing.Point(33, 8);
            sbOK.Margin = new Padding(3, 3, 6, 3);
            sbOK.Name = "sbOK";
            sbOK.Size = new System.Drawing.Size(75, 23);
            sbOK.TabIndex = 1;
            sbOK.Text = "OK";
            sbOK.Click += new EventHandler(SbOkClick);
            // 
            // sbCancel
            // 
            sbCancel.Anchor = AnchorStyles.Right;
            sbCancel.DialogResult = DialogResult.Cancel;
            sbCancel.Location = new System.Drawing.Point(117, 8);
            sbCancel.Margin = new Padding(3, 3, 8, 3);
            sbCancel.Name = "sbCancel";
            sbCancel.Size = new System.Drawing.Size(75, 23);
            sbCancel.TabIndex = 2;
            sbCancel.Text = ProxyChecker2StringResources.отмена;
            sbCancel.Click += new EventHandler(SbCancelClick);
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 1);
            tableLayoutPanel1.Controls.Add(scrollableControl1, 0, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.Size = new System.Drawing.Size(544, 741);
            tableLayoutPanel1.TabIndex = 4;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel2.Controls.Add(sbCancel, 1, 0);
            tableLayoutPanel2.Controls.Add(sbOK, 0, 0);
            tableLayoutPanel2.Location = new System.Drawing.Point(344, 701);
            tableLayoutPanel2.Margin = new Padding(0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Size = new System.Drawing.Size(200, 40);
            tableLayoutPanel2.TabIndex = 5;
            // 
            // scrollableControl1
            // 
            scrollableControl1.AutoScroll = true;
            scrollableControl1.Controls.Add(resourceSettingsControl1);
            scrollableControl1.Dock = DockStyle.Fill;
            scrollableControl1.Location = new System.Drawing.Point(0, 0);
            scrollableControl1.Margin = new Padding(0);
            scrollableControl1.Name = "scrollableControl1";
            scrollableControl1.Size = new System.Drawing.Size(544, 701);
            scrollableControl1.TabIndex = 6;
            scrollableControl1.Text = "scrollableControl1";
            // 
            // resourceSettingsControl1
            // 
            resourceSettingsControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            resourceSettingsControl1.AutoScroll = true;
            resourceSettingsControl1.IsAnonymous = false;
            resourceSettingsControl1.IsCommon = false;
            resourceSettingsControl1.IsMulti = false;
            resourceSettingsControl1.Location = new System.Drawing.Point(0, 0);
            resourceSettingsControl1.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            resourceSettingsControl1.Name = "resourceSettingsControl1";
            resourceSettingsControl1.Padding = new Padding(6, 6, 0, 0);
            resourceSettingsControl1.PanetForm = null;
            resourceSettingsControl1.Size = new System.Drawing.Size(540, 700);
            resourceSettingsControl1.TabIndex = 0;
            // 
            // ResSettingsDialog
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(544, 741);
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ResSettingsDialog";
            StartPosition = FormStartPosition.CenterParent;
            Text = ProxyChecker2StringResources.настройки_источника;
            Closing += new CancelEventHandler(ResSettingsDialogClosing);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            scrollableControl1.ResumeLayout(false);
            ResumeLayout(false);

        }

        private IContainer components = null;
        private SimpleButton sbOK;
        private SimpleButton sbCancel;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private ScrollableControl scrollableControl1;
        private ResourceSettingsControl resourceSettingsControl1;
    }
}
