/*
 * Drives page-to-page navigation in the installer wizard. Before each page change, the handler
 * looks at the target page, the page being left and the direction, and may redirect to another
 * page or cancel the move. Install and uninstall take separate branches, chosen by
 * AppSettings.Instance.Uninstall. The selected products from fQcxTJQ1k9 are copied into rbaaYmXLNR
 * so a later visit can tell whether the selection changed. applyChosenOptions stores the first
 * selected instruction in cnea6O7APV, which getNextInstallPage and getSupportPage then read to
 * pick the next page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using InstInterface;
using InstInterface.Requirements;
using SupportLib;
using SupportLib.Services;

namespace InstHost
{
	public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
	{
		/// <summary>
		/// Assigning e.Page reroutes the move and setting e.Cancel keeps the current page. Several
		/// blocks can fire in one call, and later blocks see an e.Page set by earlier ones. For
		/// example, leaving LidxVAeRrt forward with requirements sets e.Page to glnayMm95m, and the
		/// next block then starts the requirement check.
		/// </summary>
		private void wizardControl1_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
		{
			Logger.Write(StringTable.Get(7474) + e.Page.Name);
			if (e.Page == PCHaKfAFZ5)
			{
				Logger.Write(StringTable.Get(7486));
				L9XxZRkm5T.RefreshReport();
			}
			// When llDaEeNq9k is set, only the logging and report refresh above run, and no
			// rerouting happens.
			if (llDaEeNq9k)
			{
				return;
			}
			if (!AppSettings.Instance.Uninstall)
			{
				if (e.Page == eF9xFfswbO)
				{
					fQcxTJQ1k9.ProductSelectChanged = new DotNet4Replacement.Action(installSelectionChanged);
					fQcxTJQ1k9.LoadProducts();
				}
				if (e.Page == LidxVAeRrt)
				{
					IProductInstallInstruction first = fQcxTJQ1k9.ProductsSelected[0];
					// The prompt appears in two cases: a fresh install (Install status, no
					// installed version) while an old-installer-style update exists, or a first
					// selection that is itself old-installer style. The default button is No.
					if ((first.Status == ProductInstructionStatusEnum.Install && first.InstalledVersion == null && fQcxTJQ1k9.HasOldInstallerStyleUpdate) || first.IsOldInstallerStyle)
					{
						if (XtraMessageBox.Show(string.Format(StringTable.Get(7502), fQcxTJQ1k9.OldInstallerStyleUpdateVersion), StringTable.Get(7536), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
						{
							fQcxTJQ1k9.ProductsSelected[0].UpdateOldInstallerStyle(fQcxTJQ1k9.SelectedVersion);
						}
					}
					// Next stays disabled on this page until NFyx9TgghD reports Agreed.
					e.Page.AllowNext = NFyx9TgghD.Agreed;
					if (SupportLib.Program.IsServiceMode)
					{
						SupportLib.Program.Instance.PerformCommand(InstallerServiceCommand.None);
					}
				}
				// After LidxVAeRrt the route goes to requirements first, then to HcPxaH95Qv when
				// an install lacks a EULA, otherwise straight to applyChosenOptions. The snapshot
				// is refreshed here only in the last case, because the other two pages refresh it
				// in their own blocks.
				if (e.PrevPage == LidxVAeRrt && e.Direction == Direction.Forward)
				{
					if (hasRequirements())
					{
						e.Page = glnayMm95m;
					}
					else if (installProductsSelectedWithNotConcordedEula())
					{
						e.Page = HcPxaH95Qv;
					}
					else
					{
						rbaaYmXLNR.Clear();
						rbaaYmXLNR.AddRange(fQcxTJQ1k9.ProductsSelected);
						e.Page = applyChosenOptions();
					}
				}
				if (e.Page == glnayMm95m && e.PrevPage == LidxVAeRrt)
				{
					// The check reruns when QKZaP8wVSH is set or the selection differs from the
					// snapshot; otherwise the earlier result stands. Back and Next are locked, and
					// requirementsChecked is handed to D5Zx1ZlbV9 as the callback.
					if (QKZaP8wVSH || !InstInterface.Utils.Compare<IProductInstallInstruction>(rbaaYmXLNR, fQcxTJQ1k9.ProductsSelected))
					{
						rbaaYmXLNR.Clear();
						rbaaYmXLNR.AddRange(fQcxTJQ1k9.ProductsSelected);
						glnayMm95m.AllowBack = false;
						glnayMm95m.AllowNext = false;
						D5Zx1ZlbV9.Soft = rbaaYmXLNR;
						Logger.Write(StringTable.Get(7548));
						D5Zx1ZlbV9.Defined = new DotNet4Replacement.Action(requirementsChecked);
						D5Zx1ZlbV9.CheckRequirements();
					}
				}
				if (e.PrevPage == glnayMm95m)
				{
					if (e.Direction == Direction.Forward)
					{
						if (installProductsSelectedWithNotConcordedEula())
						{
							e.Page = HcPxaH95Qv;
						}
						else
						{
							e.Page = applyChosenOptions();
						}
					}
					else
					{
						e.Page = LidxVAeRrt;
					}
				}
				if (e.Page == HcPxaH95Qv && e.PrevPage == LidxVAeRrt)
				{
					rbaaYmXLNR.Clear();
					rbaaYmXLNR.AddRange(fQcxTJQ1k9.ProductsSelected);
				}
				if (e.PrevPage == HcPxaH95Qv && e.Direction == Direction.Backward)
				{
					e.Page = LidxVAeRrt;
				}
				// The path must be at least three characters long with a colon second, as in
				// C:\Apps, and must not match the StringTable pattern. Any other path leaves
				// pathValid false, which cancels the move and shows a message.
				if (e.PrevPage == HcPxaH95Qv && e.Direction == Direction.Forward)
				{
					bool pathValid = false;
					Exception error = null;
					string path = KEBxBIrcY1.Path;
					Regex invalidPath = new Regex(StringTable.Get(7562));
					if (path.Length >= 3 && path[1] == ':' && !invalidPath.IsMatch(path))
					{
						try
						{
							string drive = path.Split(new string[1] { StringTable.Get(7674) }, StringSplitOptions.RemoveEmptyEntries)[0];
							// Dividing by 1048576 turns free bytes into MiB, which are compared
							// with RequiredDiskSpace of the first product. Because the test is <=,
							// 500 MiB free against a requirement of 500 is refused.
							if (new DriveInfo(drive).AvailableFreeSpace / 1048576L <= fQcxTJQ1k9.ProductsSelected[0].ProductDescription.RequiredDiskSpace)
							{
								XtraMessageBox.Show(string.Format(StringTable.Get(7680), DriveGuidance.LocateFriendlyName(drive)), StringTable.Get(7808), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
								e.Cancel = true;
								return;
							}
						}
						catch (Exception ex)
						{
							// A failed disk check is only recorded. The writability test below
							// still runs, and its result alone decides pathValid.
							error = ex;
						}
						try
						{
							// A missing folder is created. An existing one is tested by writing
							// and deleting a randomly named file. An exception from either branch
							// marks the path invalid.
							if (!Directory.Exists(path))
							{
								Directory.CreateDirectory(path);
							}
							else
							{
								string testFile = string.Concat(path, StringTable.Get(7842), new Random().Next(0, 999999));
								using (StreamWriter writer = new StreamWriter(testFile))
								{
									writer.Write(StringTable.Get(6358));
								}
								Thread.Sleep(100);
								File.Delete(testFile);
							}
							pathValid = true;
						}
						catch (Exception ex)
						{
							error = ex;
							pathValid = false;
						}
					}
					if (pathValid)
					{
						Logger.Write(string.Format(StringTable.Get(7894), KEBxBIrcY1.Path));
						e.Page = applyChosenOptions();
					}
					else
					{
						e.Cancel = true;
						XtraMessageBox.Show(string.Format(StringTable.Get(7864), error != null ? error.Message : ""), StringTable.Get(7808), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
				// Leaving the support page forward adds the license from nKNxQ3qDGh to cnea6O7APV
				// before the shortcuts page.
				if (e.PrevPage == bOIxRe6anp && e.Direction == Direction.Forward)
				{
					cnea6O7APV.Licenses.Add((ILicense)nKNxQ3qDGh.License);
					e.Page = getShortcutsPage();
				}
				if (e.PrevPage == Af5xuXFJ9f && e.Direction == Direction.Forward)
				{
					Logger.Write(StringTable.Get(7912));
					nJux55sZTa.CreateSelectedShortcuts();
					// This parameter comparison chooses between the external install page and the
					// regular one.
					e.Page = cnea6O7APV.GetParameter(StringTable.Get(7928)) == StringTable.Get(7952) ? getExternalInstallPage() : getInstallPage();
					if (SupportLib.Program.IsServiceMode)
					{
						SupportLib.Program.Instance.PerformCommand(InstallerServiceCommand.None);
					}
				}
			}
			else
			{
				// In uninstall mode the snapshot is refreshed on every visit to the product page.
				// The details page reached from it leads forward through applyChosenOptions or
				// back to the product page.
				if (e.Page == eF9xFfswbO)
				{
					fQcxTJQ1k9.ProductSelectChanged = new DotNet4Replacement.Action(uninstallSelectionChanged);
					fQcxTJQ1k9.RefreshList();
					rbaaYmXLNR.Clear();
					rbaaYmXLNR.AddRange(fQcxTJQ1k9.ProductsSelected);
				}
				if (e.PrevPage == eF9xFfswbO && e.Direction == Direction.Forward)
				{
					e.Page = getUninstalDetailsPage();
				}
				if (e.PrevPage == lBnxGIvV3o)
				{
					e.Page = e.Direction == Direction.Forward ? applyChosenOptions() : eF9xFfswbO;
				}
			}
		}

		/// <summary>
		/// Gathers the requirements of every selected product and reports whether there are any. An
		/// empty selection yields false.
		/// </summary>
		private bool hasRequirements()
		{
			List<ProductRequirement> requirements = new List<ProductRequirement>();
			foreach (IProductInstallInstruction productInstruction in fQcxTJQ1k9.ProductsSelected)
			{
				requirements.AddRange(productInstruction.GetRequirements());
			}
			return requirements.Count > 0;
		}

		/// <summary>
		/// True when any selected product with Install status has a null Eula.
		/// </summary>
		private bool installProductsSelectedWithNotConcordedEula()
		{
			return fQcxTJQ1k9.ProductsSelected.FindAll(delegate(IProductInstallInstruction w)
			{
				if (w.Status == ProductInstructionStatusEnum.Install)
				{
					return w.ProductDescription.Eula == null;
				}
				return false;
			}).Count > 0;
		}

		private WizardPage getUninstalDetailsPage()
		{
			// Both removal options are cleared each time the details page is entered.
			vjWxbKbTZr.Settings = false;
			vjWxbKbTZr.AppData = false;
			return lBnxGIvV3o;
		}

		private WizardPage applyChosenOptions()
		{
			// Only the first selected instruction becomes cnea6O7APV. The removal flags from
			// vjWxbKbTZr are copied into it during install as well.
			cnea6O7APV = fQcxTJQ1k9.ProductsSelected[0];
			cnea6O7APV.RemoveSettings = vjWxbKbTZr.Settings;
			cnea6O7APV.RemoveAppData = vjWxbKbTZr.AppData;
			return getNextInstallPage();
		}

		private WizardPage getNextInstallPage()
		{
			// Clears AbortPending before moving on. Uninstall and non-Full products skip the
			// support page and go to shortcuts.
			AbortPending = false;
			if (AppSettings.Instance.Uninstall)
			{
				Logger.Write(string.Format(StringTable.Get(7994), cnea6O7APV.ProductDescription.Version));
				return getShortcutsPage();
			}
			Logger.Write(string.Format(StringTable.Get(7964), cnea6O7APV.ProductDescription.Name));
			if (cnea6O7APV.ProductDescription.ProductType != ProductTypeEnum.Full)
			{
				return getShortcutsPage();
			}
			return getSupportPage();
		}

		private WizardPage getSupportPage()
		{
			Logger.Write(StringTable.Get(8024));
			if (cnea6O7APV.GetParameter(StringTable.Get(8044)) == StringTable.Get(7952))
			{
				Logger.Write(StringTable.Get(8082));
			}
			// The comparison logged above is passed to Load as a flag.
			nKNxQ3qDGh.Load(cnea6O7APV, cnea6O7APV.GetParameter(StringTable.Get(8044)) == StringTable.Get(7952));
			nKNxQ3qDGh.OtherInstalledProducts = oClaccl0Js;
			// Back and Next stay disabled while nKNxQ3qDGh runs, and supportControlCompleted is
			// the callback given to Start. In service mode, serviceStatusWorker also starts on a
			// new thread.
			bOIxRe6anp.AllowBack = false;
			bOIxRe6anp.AllowNext = false;
			nKNxQ3qDGh.Title = string.Format(StringTable.Get(8106), cnea6O7APV.ProductDescription);
			nKNxQ3qDGh.Start(new DotNet4Replacement.Action(supportControlCompleted));
			if (SupportLib.Program.IsServiceMode)
			{
				new Thread(new ThreadStart(serviceStatusWorker)).Start();
			}
			return bOIxRe6anp;
		}
	}
}
