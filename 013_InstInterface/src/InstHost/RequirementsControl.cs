/*
 * Checks the install requirements of the selected products and lists the missing or warning ones
 * in a borderless grid. Define clears the grid, shows the status picture and starts a background
 * thread running UpdateWorking, which evaluates the requirements, sorts them and builds GridItem
 * rows. It then uses Invoke to show the grid on the UI thread, raise Defined and, if a reboot is
 * needed, store the time and offer a restart. Each link row follows its requirement row; the grid
 * handlers give it a hyperlink editor, open it on click and center the row above's icon across
 * both rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Runtime.InteropServices;
using SupportLib.Services;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using InstInterface;
using InstInterface.Requirements;
using Logger = InstInterface.Logger;
using Application = System.Windows.Forms.Application;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

namespace InstHost
{
	public partial class RequirementsControl : DevExpress.XtraEditors.XtraUserControl
	{
		public partial class GridItem
		{
			public string Text { get; set; }
			/// <summary>
			/// Holds either an image index as a string ("0" or "2" here) or the link marker value
			/// that the image combo box maps to no image (-1).
			/// </summary>
			public string Image { get; set; }
		}


		private readonly List<ProductRequirement> _requirements;
		private List<IProductInstallInstruction> _soft;
		public bool ContainsMissing
		{
			// True when at least one gathered requirement is unavailable; false when the list is
			// empty.
			get { return _requirements.ConvertAll(req => req.IsAvailable).Contains(false); }
		}

		public List<IProductInstallInstruction> Soft
		{
			get { return _soft; }
			set { _soft = value; }
		}
		public List<ProductRequirement> Requirements
		{
			get
			{
				return _requirements;
			}
		}

		private bool _needReboot;
		public bool NeedReboot
		{
			get
			{
				return _needReboot;
			}
			set
			{
				_needReboot = value;
			}
		}

		/// <summary>
		/// Raised on the UI thread once the grid has been filled, before any reboot prompt.
		/// </summary>
		public DotNet4Replacement.Action Defined;

		public RequirementsControl()
		{
			InitializeComponent();
			
			_requirements = new List<ProductRequirement>();

			NeedReboot = false;
		}

		public void Define()
		{
			gridControlSoft.DataSource = null;
			gridControlSoft.RefreshDataSource();
			gridControlSoft.Visible = false;
			pictureEditStatus.Visible = true;

			// Evaluating requirements may block, so it runs off the UI thread; UpdateWorking
			// returns to the UI thread through Invoke.
			new Thread(UpdateWorking).Start();
		}
		
		private void UpdateWorking()
		{
			Thread.Sleep(1000);
			if (Soft != null)
			{
				List<IProductInstallInstruction> soft = Soft;
				// Locks on the list instance read here, so any other code locking the same list
				// waits while requirements are gathered.
				Monitor.Enter(soft);
				try
				{
					_requirements.Clear();
					bool breakProcess = false;
					foreach (IProductInstallInstruction softItem in Soft)
					{
						if (breakProcess)
						{
							break;
						}
						foreach (ProductRequirement requirement in softItem.GetRequirements())
						{
							// Contains uses the requirements' equality, so a requirement shared by
							// several products is defined and listed only once.
							if (_requirements.Contains(requirement))
							{
								continue;
							}
							requirement.NoAddSoftware = Program.NoAddSoftware;
							requirement.Define();
							_requirements.Add(requirement);
							// A requirement that sets BreakProccess ends both loops, so later
							// products' requirements are never gathered or defined.
							if (requirement.BreakProccess)
							{
								breakProcess = true;
								break;
							}
						}
					}
				}
				finally
				{
					Monitor.Exit(soft);
				}
			}
			// The delegate's parameters are swapped, so rows sort by descending score: missing is
			// 2 and warning is 1. Missing with a warning (3) comes first, then missing (2), then
			// available with a warning (1).
			_requirements.Sort(delegate(ProductRequirement r2, ProductRequirement r1)
			{
				return ((!r1.IsAvailable ? 2 : 0) + (r1.IsWarning ? 1 : 0)) - ((!r2.IsAvailable ? 2 : 0) + (r2.IsWarning ? 1 : 0));
			});
			List<GridItem> list = new List<GridItem>();
			foreach (ProductRequirement requirement in _requirements)
			{
				// NeedReboot is set for every requirement needing a reboot, including available
				// ones that get no grid row.
				if (requirement.NeedReboot)
				{
					NeedReboot = true;
				}
				if (requirement.IsAvailable && !requirement.IsWarning)
				{
					continue;
				}
				// A reboot requirement always shows its WarningText; a warning shows it only when
				// it is non-empty, otherwise the requirement Name.
				string text = (requirement.NeedReboot || (requirement.IsWarning && !string.IsNullOrEmpty(requirement.WarningText))) ? requirement.WarningText : requirement.Name;
				int image = requirement.IsAvailable ? (requirement.IsWarning ? 2 : 1) : 0;
				list.Add(new GridItem(text, image.ToString()));
				// The link gets its own row right after the requirement, tagged with the marker
				// that the grid handlers look for.
				if (!string.IsNullOrEmpty(requirement.ExternalLink))
				{
					list.Add(new GridItem(requirement.ExternalLink, hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6056)));
				}
			}
			try
			{
			this.Invoke(new MethodInvoker(delegate
			{
				gridControlSoft.Visible = true;
				gridControlSoft.DataSource = list;
				pictureEditStatus.Visible = false;
				OnDefined();
				if (NeedReboot)
				{
					// The time is stored before asking, so it is written even if the user declines
					// the restart.
					SaveRebootTime();
					if (InstHost.Forms.RebootMessageBox.Show() == System.Windows.Forms.DialogResult.Yes)
					{
						EnableShutdownPrivilege();
						// Reboots with a 10-second timeout and does not force apps to close. The
						// installer then exits on its own.
						// Reason: SHTDN_REASON_MAJOR_APPLICATION | SHTDN_REASON_MINOR_INSTALLATION | SHTDN_REASON_FLAG_PLANNED.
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
			// In test mode the service command is reset once the check is done.
			if (Program.TestSystem)
			{
				InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
			}
		}

	    void OnDefined()
		{
			if (Defined != null)
				Defined();
		}

		void SaveRebootTime()
		{
			try
			{
				var hklm = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6064), true);
				// If the parent key does not exist nothing is created or written.
				if (hklm == null)
				{
					return;
				}
				Microsoft.Win32.RegistryKey key = DotNet4Replacement.Linq.Contains<string>(hklm.GetSubKeyNames(), hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(534)) ? hklm.OpenSubKey(hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(534), true) : hklm.CreateSubKey(hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(534));
				if (key != null)
				{
					// ToBinary packs the local time and its kind into a long that
					// DateTime.FromBinary can restore.
					key.SetValue(hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(4424), DateTime.Now.ToBinary());
                    key.Close();
				}
			}
			catch (Exception ex)
			{
				Logger.Write(hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6084) + ex, Logger.MessageStatus.Warning);
			}
		}

		private void EnableShutdownPrivilege()
		{
			try
			{
				IntPtr hToken = IntPtr.Zero;
				// Access mask 40 is TOKEN_ADJUST_PRIVILEGES (0x20) plus TOKEN_QUERY (0x8), the
				// rights AdjustTokenPrivileges needs.
				if (OpenProcessToken(GetCurrentProcess(), 40, out hToken))
				{                
				TokenPrivileges Tp;
				Tp.Count = 1;
				Tp.Luid = 0;

				// Attribute 2 is SE_PRIVILEGE_ENABLED, so the looked-up privilege is turned on
				// rather than removed.
				Tp.Type = 2;
				LookupPrivilegeValue(null, hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6112), out Tp.Luid);

				AdjustTokenPrivileges(hToken, false, ref Tp, 0, IntPtr.Zero, IntPtr.Zero);
				}
			}
			catch (Exception ex)
			{
				Logger.Write(hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6154) + ex, Logger.MessageStatus.Warning);
			}
		}

		[DllImport("advapi32.dll")]
		static extern int InitiateSystemShutdownEx(string lpMachineName, string lpMessage, int dwTimeout, bool bForceAppsClosed, bool bRebootAfterShutdown, uint dwReason);

		/// <summary>
		/// Packed to match TOKEN_PRIVILEGES with a single LUID_AND_ATTRIBUTES entry: count, 64-bit
		/// LUID, attributes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TokenPrivileges
		{
			public UInt32 Count;
			public Int64 Luid;
			public UInt32 Type;
		}

		[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool AdjustTokenPrivileges(IntPtr TokenHandle, [MarshalAs(UnmanagedType.Bool)]bool DisableAllPrivileges, ref TokenPrivileges NewState, UInt32 Zero, IntPtr Null1, IntPtr Null2);

		[DllImport("kernel32.dll", ExactSpelling = true)]
		internal static extern IntPtr GetCurrentProcess();

		[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool OpenProcessToken(IntPtr ProcessHandle, UInt32 DesiredAccess, out IntPtr TokenHandle);

		[DllImport("advapi32.dll", SetLastError = true)]
		internal static extern bool LookupPrivilegeValue(string lpSystemName, string lpName, out Int64 lpLuid);

		private void GridViewSoftware_CustomRowCellEdit(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
		{
			if (e.Column.FieldName == hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6170))
			{
				DevExpress.XtraGrid.Views.Grid.GridView view = sender as DevExpress.XtraGrid.Views.Grid.GridView;
				// Rows whose image value is the link marker get the single-click hyperlink editor;
				// all other text cells get the wrapping memo editor, which together with
				// RowAutoHeight lets long warnings span several lines.
				if (view.GetRowCellValue(e.RowHandle, view.Columns[hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6182)]).ToString() == hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6056))
				{
					e.RepositoryItem = repositoryItemHyperLinkEdit1;
				}
				else
				{
					e.RepositoryItem = repositoryItemMemoEdit1;
				}
			}
		}

		private void GridViewSoftware_RowCellClick(object sender, DevExpress.XtraGrid.Views.Grid.RowCellClickEventArgs e)
		{
			try
			{
                if (e.Column.FieldName == hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6170) && e.Button == System.Windows.Forms.MouseButtons.Left)
				{
					DevExpress.XtraGrid.Views.Grid.GridView view = sender as DevExpress.XtraGrid.Views.Grid.GridView;
					if (view.GetRowCellValue(e.RowHandle, view.Columns[hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6182)]).ToString() == hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6056))
					{
						// The cell text is the requirement's ExternalLink, which the shell opens
						// with its default handler.
						System.Diagnostics.Process.Start(e.CellValue.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Write(hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6196) + ex, Logger.MessageStatus.Warning);
			}
		}

		private void GridViewSoftware_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
		{
			try
			{
				if (e.Column.FieldName == hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6182))
				{
					// Looks at the data row after the one being drawn, to see whether it is a link
					// row belonging to this requirement.
					int listRowIndex = gridViewSoft.GetDataSourceRowIndex(e.RowHandle) + 1;
					List<GridItem> list = gridControlSoft.DataSource as List<GridItem>;
					if (list != null)
					{
						if (listRowIndex < list.Count && listRowIndex > 0)
						{
							if (list[listRowIndex].Image == hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6056))
							{
								int rowHandle = gridViewSoft.GetRowHandle(listRowIndex);
								int visibleIndex = gridViewSoft.GetVisibleIndex(rowHandle);
								GridViewInfo gridViewInfo = gridViewSoft.GetViewInfo() as GridViewInfo;
								if (gridViewInfo != null)
								{
									GridRowInfo gridRowInfo = gridViewInfo.RowsInfo[visibleIndex];
									int imageIndex;
									if (int.TryParse(e.CellValue as string, out imageIndex))
									{
										System.Drawing.Image img = imageCollection.Images[imageIndex];
										// Centers the icon over the cell plus the link row below
										// it. With a 20-pixel cell, a 20-pixel link row and a
										// 16-pixel image, the offset is 40/2 - 8 = 12.
										float offset = (e.Bounds.Height + gridRowInfo.Bounds.Height) / 2f - img.Height / 2f;
										e.Graphics.DrawImage(img, new Point(e.Bounds.X, e.Bounds.Y + (int)offset));
										// Handled stops the grid's own drawing, so the icon is not
										// painted twice.
										e.Handled = true;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Write("Wrong img" + ex, Logger.MessageStatus.Warning);
			}
		}
	}
}
