/*
 * Collects product requirements on a background thread and shows those that are missing or carry a
 * warning in a two-column grid, with a splash picture shown while the work runs. Define hides the
 * grid and starts GetReqList, which evaluates each distinct requirement from the Soft instructions
 * and sorts them by severity. It then builds GridItem rows and hands them to the UI thread through
 * Invoke, where the grid is shown, Defined is raised and, when any requirement needs a reboot, a
 * restart is offered. The grid's draw, edit and click handlers all treat an "Image" value of
 * "link" as a row holding an external link.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using InstInterface;
using DevExpress.XtraEditors;
using InstInterface.Requirements;
using System.Diagnostics;
using InstHost.Forms;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using Microsoft.Win32;
using ShowButtonModeEnum = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum;
using DevExpress.XtraGrid.Columns;
using DevExpress.Data;
using SupportLib.Services;

namespace InstHost
{
    public partial class RequirementsControl : XtraUserControl
    {
        /// <summary>
        /// Access flags for OpenProcessToken and the attribute for AdjustTokenPrivileges used by
        /// SetShutdownPrivilege; the privilege name is turned into a LUID by LookupPrivilegeValue.
        /// </summary>
        private const int TOKEN_QUERY = 0x00000008;
        private const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        private const int SE_PRIVILEGE_ENABLED = 0x00000002;
        private const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

        /// <summary>
        /// Written by GetReqList on its worker thread, which clears it at the start of every run,
        /// and read through ContainsMissing and Requirements.
        /// </summary>
        private readonly List<ProductRequirement> requirements;
        /// <summary>
        /// GetReqList locks this list object with Monitor while it reads it, so code that changes
        /// its contents should lock the same object.
        /// </summary>
        private List<IProductInstallInstruction> soft = null;
        public List<IProductInstallInstruction> Soft
        {
            get { return soft; }
            set { soft = value; }
        }

        /// <summary>
        /// Invoked on the UI thread just after the grid receives its rows and before any reboot
        /// prompt.
        /// </summary>
        public DotNet4Replacement.Action Defined;

        /// <summary>
        /// One grid row: Text is shown in colText, and Image holds an image index as a string or
        /// "link" for a row whose Text is a URL.
        /// </summary>
        public class GridItem
        {
            public string Text { get; set; }
            public string Image { get; set; }

            public GridItem(string text, string image)
            {
                Text = text;
                Image = image;
            }
        }      
        /// <summary>
        /// True when at least one gathered requirement reports IsAvailable false, and false for an
        /// empty list.
        /// </summary>
        public bool ContainsMissing { get { return requirements.ConvertAll<bool>(req => req.IsAvailable).Contains(false); } }
        
        public List<ProductRequirement> Requirements { get { return requirements; } }

        /// <summary>
        /// True if system restart is needed after all requirements will be installed or enabled
        /// </summary>
        private bool needReboot = false;
        /// <summary>
        /// Only GetReqList sets this, and only to true, so once a run finds a reboot need it stays
        /// true for later runs.
        /// </summary>
        public bool NeedReboot
        {
            get { return needReboot; }
            set { needReboot = value; }
        }

        public RequirementsControl()
        {
            InitializeComponent();
            NeedReboot = false;
            requirements = new List<ProductRequirement>();
        }

        /// <summary>
        /// Each call starts a new worker thread; the grid stays hidden until that thread's Invoke
        /// fills it.
        /// </summary>
        public void Define()
        {
            gridControl.Visible = false;
            gridControl.DataSource = null;
            gridControl.RefreshDataSource();
            pictureEdit.Visible = true;
            new Thread(GetReqList).Start();
        }

        private void GetReqList() //obtain requirements of software
        {
            Thread.Sleep(1000);

            // The local copy keeps the lock, the loop and the unlock on one list object even if
            // Soft is replaced during the run.
            List<IProductInstallInstruction> SoftCopy = Soft;
            if (SoftCopy != null)
            {
                Monitor.Enter(SoftCopy);
                try
                {
                    requirements.Clear();
                    // Once a requirement with BreakProccess is added, sl ends both loops: the
                    // inner break leaves the current instruction, and the check at the top of the
                    // outer loop stops the rest.
                    bool sl = false;
                    foreach (IProductInstallInstruction s in SoftCopy)
                    {
                        if (sl)
                            break;

                        foreach (ProductRequirement req in s.GetRequirements())
                        {
                            // Duplicates found by Contains are skipped, so each distinct
                            // requirement is defined and added once; a skipped duplicate is not
                            // checked for BreakProccess.
                            if (!requirements.Contains(req))
                            {
                                req.NoAddSoftware = Program.NoAddSoftware;
                                req.Define();
                                requirements.Add(req);
                                if (req.BreakProccess)
                                {
                                    sl = true;
                                    break;
                                }
                            }
                        }
                    }
				}
				finally
				{
                    Monitor.Exit(SoftCopy);
				}
            }
            // The arguments are swapped, so the list is sorted in descending order of score, where
            // missing adds 2 and warning adds 1; for example the order runs missing with warning
            // (3), missing (2), available with warning (1), then available (0).
            requirements.Sort(
                delegate(ProductRequirement r2, ProductRequirement r1)
                {
                    return (r1.IsAvailable ? 0 : 2) + (r1.IsWarning ? 1 : 0) - ((r2.IsAvailable ? 0 : 2) + (r2.IsWarning ? 1 : 0));
                }
            );

            // Fully available requirements without a warning get no row; missing ones get image
            // "0" and available ones with a warning get "2".
            var gridItemList = new List<GridItem>();
            foreach (var req in requirements)
            {
                if (req.NeedReboot)
                {
                    NeedReboot = true;
                }
                if (req.IsAvailable && !req.IsWarning)
                    continue;
                // For example, a missing requirement that needs a reboot shows its WarningText
                // instead of its Name; a link row, if any, follows directly after its
                // requirement's row.
                bool useWarning = req.NeedReboot || (req.IsWarning && !string.IsNullOrEmpty(req.WarningText as string));
                gridItemList.Add(new GridItem(useWarning ? req.WarningText as string : req.Name as string, (req.IsAvailable ? (req.IsWarning ? 2 : 1) : 0).ToString()));
                if (!string.IsNullOrEmpty((string)req.ExternalLink))
                {
                    gridItemList.Add(new GridItem(req.ExternalLink, "link"));
                }
            }
            try
            {
            // Invoke blocks this worker thread until the UI work, including any reboot prompt, has
            // finished.
            this.Invoke(new MethodInvoker(() =>
            {
                gridControl.Visible = true;
                gridControl.DataSource = gridItemList;
                pictureEdit.Visible = false;
                OnDefined();
                if (NeedReboot)
                {
                    // The RunOnce entry is written before the prompt, so it is set even if the
                    // user declines; on Yes, the privilege is enabled, a reboot of the local
                    // machine is requested with a 10-second timeout without forcing applications
                    // closed, and the application exits.
                    SetRestartByRegistry();
                    if (RebootMessageBox.Show() == DialogResult.Yes)
                    {
                        SetShutdownPrivilege();
                        InitiateSystemShutdownEx(null, null, 10, false, true, 0);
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

            // Runs after the UI update, and only on test systems.
            if (Program.TestSystem)
                InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
        }

        private void OnDefined()
        {
            if (Defined != null)
                Defined();
        }

        /// <summary>
        /// Stores DateTime.Now.ToBinary() as RestartDataTime under the current user's
        /// RunOnce\PBAPTInstaller key, creating the subkey when it is absent; any exception is
        /// logged as a warning and not rethrown.
        /// </summary>
        private void SetRestartByRegistry()
        {
            Microsoft.Win32.RegistryKey rk = null;
            try
            {
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\RunOnce", true);
                if (key != null)
                {
                    if (!DotNet4Replacement.Linq.Contains(key.GetSubKeyNames(), "PBAPTInstaller"))
                    {
                        rk = key.CreateSubKey("PBAPTInstaller");
                    }
                    else
                        rk = key.OpenSubKey("PBAPTInstaller", true);
                    if (rk != null)
                    {
                        rk.SetValue("RestartDataTime", DateTime.Now.ToBinary());
                        rk.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write("setRestartByRegistry() error: " + ex, Logger.MessageStatus.Warning);
            }
        }

        /// <summary>
        /// Enables the shutdown privilege on this process's token so that InitiateSystemShutdownEx
        /// may be called; if the token cannot be opened, nothing is adjusted, and exceptions are
        /// only logged.
        /// </summary>
        private void SetShutdownPrivilege()
        {
            try
            {
                IntPtr hToken = IntPtr.Zero;
                if (OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref hToken))
                {
                    TOKEN_PRIVILEGES tp;
                    tp.PrivilegeCount = 1;
                    tp.Attributes = SE_PRIVILEGE_ENABLED;
                    tp.Luid = 0;
                    LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tp.Luid);
                    AdjustTokenPrivileges(hToken, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
                }
            }
            catch (Exception ex)
            {
                Logger.Write("SetShutdownPrivilege() error: " + ex, Logger.MessageStatus.Warning);
            }
        }

        /// <summary>
        /// A left click on the Text cell of a row whose Image is "link" opens that URL with
        /// Process.Start.
        /// </summary>
        private void GridViewOnRowCellClick(object sender, RowCellClickEventArgs e)
        {            
            try
            {
                if (e.Column.FieldName == "Text")
                {
                    GridView view = sender as GridView;
                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        if (view.GetRowCellValue(e.RowHandle, view.Columns["Image"]).ToString() == "link")
                            Process.Start(e.CellValue.ToString());
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Write("GridViewOnRowCellClick " + ex, Logger.MessageStatus.Warning);
            }

        }

        /// <summary>
        /// Draws a row's status icon centred across the combined height of that row and the link
        /// row that follows it, so the icon lines up with both lines of the entry.
        /// </summary>
        private void GridViewCustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            try
            {
                if (e.Column.FieldName == "Image")
                {
                    int rowDisplayIndex, rIndex;
                    DevExpress.XtraGrid.Views.Grid.ViewInfo.GridRowInfo currInfo;
                    
                    Image ico;

                    // The +1 looks at the data row after the one being drawn; drawing goes ahead
                    // only when that next item exists and is a link row.
                    int vIndex = gridView.GetDataSourceRowIndex(e.RowHandle) + 1;
                    List<GridItem> list = gridControl.DataSource as List<GridItem>;
                    if (list == null)
                            return;
                    if (vIndex >= list.Count || vIndex <= 0 || list[vIndex].Image != "link")
                        return;

                    rowDisplayIndex = gridView.GetVisibleIndex(gridView.GetRowHandle(vIndex));
                    GridViewInfo info = gridView.GetViewInfo() as GridViewInfo;
                    if (info == null) return;
                    currInfo = info.RowsInfo[rowDisplayIndex] as DevExpress.XtraGrid.Views.Grid.ViewInfo.GridRowInfo;
                    if (!int.TryParse(e.CellValue as string, out rIndex)) return;
                    ico = imageCollection.Images[rIndex];
                    int rowHeight = e.Bounds.Height;
                    // For example, with this row 20 px high, the link row 16 px high and a 16 px
                    // icon, h = (20 + 16) / 2 - 8 = 10, so the icon is drawn 10 px below the
                    // cell's top.
                    var h = (rowHeight + currInfo.Bounds.Height)/2f - ico.Height/2f;
                    e.Graphics.DrawImage(ico, new Point(e.Bounds.Location.X, e.Bounds.Location.Y + (int) h));
                    // Marking the event handled stops the grid's default image drawing for this
                    // cell; every earlier return leaves default drawing in place.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Write("GridViewCustomDrawCell() error: " + ex, Logger.MessageStatus.Warning);
            }
        }

        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern IntPtr GetCurrentProcess();

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);

        /// <summary>
        /// Packing of 1 keeps the count, LUID and attributes back to back, giving the 16-byte
        /// layout of a single-entry Win32 TOKEN_PRIVILEGES.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TOKEN_PRIVILEGES
        {
            public int PrivilegeCount;
            public long Luid;
            public int Attributes;
        }

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall,
            ref TOKEN_PRIVILEGES newst, int len, IntPtr prev, IntPtr relen);

        /// <summary>
        /// A null machine name targets the local computer; the call above passes a 10-second
        /// timeout, asks for a reboot and gives a reason of 0.
        /// </summary>
        [DllImport("advapi32.dll")]
        static extern int InitiateSystemShutdownEx
            (
                string lpMachineName,
                string lpMessage,
                int dwTimeout,
                bool bForceAppsClosed,
                bool bRebootAfterShutdown,
                int dwReason
            );

        /// <summary>
        /// Picks the editor for each Text cell per row: the single-click hyperlink editor for link
        /// rows and the memo editor for all other rows, matching the click handler's check.
        /// </summary>
        void View_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            GridView view;
            if (e.Column.FieldName != "Text")
                return;
            view = sender as GridView;
            if (view.GetRowCellValue(e.RowHandle, view.Columns["Image"]).ToString() == "link")
                e.RepositoryItem = linkEdit;
            else
                e.RepositoryItem = memoEdit;
        }
    }
}
