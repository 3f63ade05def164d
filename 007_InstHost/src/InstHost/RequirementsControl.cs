/*
 * Checks product requirements on a background thread and shows, in a grid, the requirements that
 * are missing or carry a warning. Define clears the grid, shows the loading picture and starts
 * Fill. Fill gathers and evaluates the requirements of the products in Soft, sorts them and builds
 * the grid rows. Then, on the UI thread, it shows the grid, raises Defined and, if a requirement
 * needs a reboot, records the check time and offers to restart the machine. The grid handlers draw
 * link rows as clickable hyperlinks and line up a requirement's icon with the link row under it.
 */
using System;
using System.Collections.Generic;
using InstInterface;
using InstInterface.Requirements;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using SupportLib.Services;
using InstHost.Forms;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace InstHost
{
    public partial class RequirementsControl
    {
        #region Properties

        #region public

        /// <summary>
        /// Fill locks this list while reading it; when it is null, Fill skips gathering and shows
        /// again whatever _requirements already holds.
        /// </summary>
        public System.Collections.Generic.List<IProductInstallInstruction> Soft
        {
            get { return _soft; }
            set { _soft = value; }
        }
        private System.Collections.Generic.List<IProductInstallInstruction> _soft = null;

        /// <summary>
        /// True when at least one gathered requirement is unavailable; an empty list gives false.
        /// </summary>
        public bool ContainsMissing
        {
            get { return _requirements.ConvertAll<bool>(delegate(ProductRequirement req) { return req.IsAvailable; }).Contains(false); }
        }

        public System.Collections.Generic.List<ProductRequirement> Requirements
        {
            get { return _requirements; }
        }
        private readonly System.Collections.Generic.List<ProductRequirement> _requirements;

        /// <summary>
        /// Fill only ever sets this to true, so once a check finds a requirement that needs a
        /// reboot, it stays true for later checks unless a caller sets it back.
        /// </summary>
        public bool NeedReboot
        {
            get { return _needReboot; }
            set { _needReboot = value; }
        }
        private bool _needReboot;

        #endregion public

        #endregion Properties

        #region Controls

        #region public

        /// <summary>
        /// Raised on the UI thread after the grid has been filled and before any reboot prompt.
        /// </summary>
        public DotNet4Replacement.Action Defined;

        public RequirementsControl()
        {
            NeedReboot = false;
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            _requirements = new System.Collections.Generic.List<ProductRequirement>();
        }

        /// <summary>
        /// Each call starts its own thread running Fill, and the grid stays hidden behind the
        /// loading picture until Fill hands its rows back to the UI thread.
        /// </summary>
        public void Define()
        {
            dgGrid.DataSource = null;
            dgGrid.RefreshDataSource();
            dgGrid.Visible = false;
            pbLoading.Visible = true;
            System.Threading.Thread _thread = new System.Threading.Thread(new System.Threading.ThreadStart(Fill));
            _thread.Start();
        }

        #endregion public

        #region private

        /// <summary>
        /// Runs off the UI thread, so it touches controls only inside Invoke.
        /// </summary>
        private void Fill()
        {
            //получим все продукиы
            System.Threading.Thread.Sleep(1000);
            if (Soft != null)
            {
                lock (Soft)
                {
                    // Cleared under the lock, so a new check starts from an empty list.
                    _requirements.Clear();
                    bool IsAdmin = false;
                    foreach (IProductInstallInstruction product in Soft)
                    {
                        // Once a requirement with BreakProccess has been added, IsAdmin makes
                        // every remaining product skip, so gathering stops right after that
                        // requirement.
                        if (IsAdmin) continue;
                        foreach (ProductRequirement require in product.GetRequirements())
                        {
                            // Requirements shared by several products are skipped after their
                            // first appearance, judged by the requirement type's equality, so each
                            // one is defined and listed once.
                            if (_requirements.Contains(require)) continue;
                            require.NoAddSoftware = Program.NoAddSoftware;
                            require.Define();
                            _requirements.Add(require);
                            if (!require.BreakProccess) continue;
                            IsAdmin = true;
                            break;
                        }
                    }
                }
            }
            // The arguments are swapped, so requirements sort by descending score, where
            // unavailable adds 2 and a warning adds 1. An unavailable requirement with a warning
            // (3) comes first, then one that is only unavailable (2), then an available one with a
            // warning (1), then available ones (0).
            _requirements.Sort(delegate(ProductRequirement r2, ProductRequirement r1)
                {
                    return ((r1.IsAvailable ? 0 : 2) + (r1.IsWarning ? 1 : 0)) - ((r2.IsAvailable ? 0 : 2) + (r2.IsWarning ? 1 : 0));
                }
            );

            List<GridItem> dgSource = new List<GridItem>();
            foreach (ProductRequirement req in _requirements)
            {
                // Checked before the skip below, so requirements that pass still count toward the
                // reboot.
                if (req.NeedReboot) NeedReboot = true;
                if (req.IsAvailable && !req.IsWarning) continue;
                // Rows that reach this line are unavailable or have a warning; the warning text
                // replaces the name when a reboot is needed or when the warning has non-empty
                // text.
                string text = ((req.NeedReboot || (req.IsWarning && !string.IsNullOrEmpty(req.WarningText))) ? req.WarningText : req.Name);
                // Image key 0 marks an unavailable requirement and 2 an available one with a
                // warning, since available requirements without a warning were skipped above.
                int image = (req.IsAvailable ? (req.IsWarning ? 2 : 1) : 0);
                dgSource.Add(new GridItem(text, image.ToString()));
                // The link goes in its own row directly after its requirement, keyed "none"; the
                // grid handlers depend on this order to draw it as a hyperlink and to align the
                // icon in the row above.
                if (!string.IsNullOrEmpty(req.ExternalLink))
                    dgSource.Add(new GridItem(req.ExternalLink, "none"));
            }

            try
            {
            // Invoke blocks this thread until the UI work, including the reboot prompt, has
            // finished.
            Invoke(new MethodInvoker(delegate
            {
                dgGrid.Visible = true;
                dgGrid.DataSource = dgSource;
                pbLoading.Visible = false;
                OnDefined();
                if (NeedReboot)
                {
                    SaveLastCheckTime();
                    if (DialogResult.Yes == RebootMessageBox.Show())
                    {
                        EnableShutdownPrivilege();
                        // Asks Windows to reboot after a 10-second timeout without forcing
                        // applications closed, then exits this application without waiting for the
                        // shutdown.
                        InitiateSystemShutdownEx(null, null, 10, false, true, 0x80040002u);
                        Application.Exit();
                    }
                }
            }));
            }
            catch (InvalidOperationException)
            {
                // The window was closed while requirements were being gathered.
                if (!IsDisposed && !Disposing)
                    throw;
            }

            // In test mode, the installer service's pending command is reset after each check.
            if (Program.TestSystem)
            {
                InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
            }
        }

        private void OnDefined()
        {
            if (Defined != null)
                Defined();
        }

        /// <summary>
        /// Stores the current local time, in DateTime.ToBinary form, as _LastReqCheck under the
        /// Scripters.NET subkey of Durables in the current user hive; a missing Durables key
        /// silently skips the save, and any exception is only logged.
        /// </summary>
        private void SaveLastCheckTime()
        {
            try
            {
                RegistryKey parentKey = Registry.CurrentUser.OpenSubKey("Durables", true);
                if (parentKey == null)
                    return;
                // Opens the subkey for writing if it exists, otherwise creates it.
                RegistryKey SubKey = DotNet4Replacement.Linq.Contains<string>(parentKey.GetSubKeyNames(), "Scripters.NET")
                    ? parentKey.OpenSubKey("Scripters.NET", true)
                    : parentKey.CreateSubKey("Scripters.NET");
                if (SubKey == null)
                    return;
                SubKey.SetValue("_LastReqCheck", DateTime.Now.ToBinary());
                SubKey.Close();
            }
            catch (Exception Ex)
            {
                Logger.Write("Не удалось сохранить время последней проверки: " + Ex, Logger.MessageStatus.Warning);
            }
        }

        /// <summary>
        /// Windows requires the shutdown privilege to be enabled in the caller's token before
        /// InitiateSystemShutdownEx can run; thrown exceptions are logged as warnings, so the
        /// reboot attempt goes ahead either way.
        /// </summary>
        private void EnableShutdownPrivilege()
        {
            try
            {
                IntPtr hToken = System.IntPtr.Zero;
                if (OpenProcessToken(GetCurrentProcess(), 40, ref hToken))
                {
                    TOKEN_PRIVILEGES tp;
                    // One privilege entry, whose LUID is written into tp.Luid by
                    // LookupPrivilegeValue.
                    tp.PrivilegeCount = 1;
                    tp.Luid = 0;
                    tp.Attr = 2;
                    LookupPrivilegeValue(null, "SeShutdownPrivilege", ref tp.Luid);
                    AdjustTokenPrivileges(hToken, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
                }
            }
            catch (Exception Ex)
            {
                Logger.Write("Не удалось использовать AdjustTokenPrivileges: " + Ex, Logger.MessageStatus.Warning);
            }
        }

        #endregion private

        #endregion Controls

        #region Grid

        /// <summary>
        /// For an image cell whose next data row is a link row, draws the icon itself, centred over
        /// the combined height of this cell and the link row; all other cells keep the default
        /// drawing. Example: a 20-pixel cell, a 16-pixel link row and a 16-pixel icon give y = (20
        /// + 16) / 2 - 8 = 10.
        /// </summary>
        private void dgView_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            try
            {
                if (e.Column.FieldName == gclImg.FieldName)
                {
                    // Index points at the row after the one being drawn; the range check rules out
                    // the last row, which has no row after it, and the index 0 that an invalid
                    // handle yields.
                    int Index = (dgView.GetDataSourceRowIndex(e.RowHandle) + 1);
                    List<GridItem> dgSource = dgGrid.DataSource as List<GridItem>;
                    if (dgSource != null)
                    {
                        if ((Index < dgSource.Count) && (Index > 0))
                        {
                            if (dgSource[Index].Image == "none")
                            {
                                int RHandle = dgView.GetRowHandle(Index);
                                int visibleIndex = dgView.GetVisibleIndex(RHandle);
                                GridViewInfo viewInfo = dgView.GetViewInfo() as GridViewInfo;
                                if (null == viewInfo)
                                    return;
                                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridRowInfo rowInfo = viewInfo.RowsInfo[visibleIndex];
                                int imageIndex = 0;
                                // The cell value is this row's image key; a key that does not
                                // parse, such as "none", leaves the default drawing in place.
                                if (int.TryParse(e.CellValue as string, out imageIndex))
                                {
                                    System.Drawing.Image picture = dgImages.Images[imageIndex];
                                    float y = (float)(e.Bounds.Height + rowInfo.Bounds.Height) / 2 - (float)picture.Height / 2;

                                    e.Graphics.DrawImage(picture, new System.Drawing.Point(e.Bounds.Location.X, e.Bounds.Y + (int)y));

                                    e.Handled = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Ошибка при работе с изображениями ('CustomDrawCell'): " + ex, Logger.MessageStatus.Warning);
            }
        }

        /// <summary>
        /// Caption cells in link rows get the single-click hyperlink editor; all other rows get the
        /// memo editor.
        /// </summary>
        private void dgView_CustomRowCellEdit(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView gView = sender as DevExpress.XtraGrid.Views.Grid.GridView;

            if (e.Column.FieldName == gclCaption.FieldName)
            {
                if (gView.GetRowCellValue(e.RowHandle, gclImg).ToString() == "none")
                    e.RepositoryItem = reposHyperLinkEditors;
                else
                    e.RepositoryItem = reposMemoEditors;
            }
        }

        /// <summary>
        /// A left click on a link row's text opens the link with Process.Start; errors are logged
        /// rather than shown.
        /// </summary>
        private void dgView_RowCellClick(object sender, DevExpress.XtraGrid.Views.Grid.RowCellClickEventArgs e)
        {
            try
            {
                if (e.Column.FieldName == gclCaption.FieldName)
                {
                    DevExpress.XtraGrid.Views.Grid.GridView gView = sender as DevExpress.XtraGrid.Views.Grid.GridView;

                    if ((gView.GetRowCellValue(e.RowHandle, gclImg).ToString() == "none") && (e.Button == System.Windows.Forms.MouseButtons.Left))
                    {
                        System.Diagnostics.Process.Start(e.CellValue.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Ошибка при работе со ссылкой. " + ex, Logger.MessageStatus.Warning);
            }
        }
        #endregion Grid

        #region Api

        [DllImport("advapi32.dll", EntryPoint = "InitiateSystemShutdownEx")]
        private static extern int InitiateSystemShutdownEx(string lpMachineName, string lpMessage, int dwTimeout, bool bForceAppsClosed, bool bRebootAfterShutdown, uint dwReason);

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall,
ref TOKEN_PRIVILEGES newst, int len, IntPtr prev, IntPtr relen);

        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern IntPtr GetCurrentProcess();

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);

        /// <summary>
        /// Follows the Windows TOKEN_PRIVILEGES layout for exactly one privilege: a count, then one
        /// 64-bit LUID and its attributes, with Pack = 1 keeping the fields adjacent.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
        internal struct TOKEN_PRIVILEGES
        {
            public Int32 PrivilegeCount;
            public long Luid;
            public Int32 Attr;
        }

        #endregion Api
    }
}
