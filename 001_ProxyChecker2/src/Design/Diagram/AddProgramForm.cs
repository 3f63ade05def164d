/*
 * Dialog that collects a program name and a list of process names, then registers them with the
 * global connection checker. Process names can be typed into the memo, picked from the
 * running-process submenu, or taken from executable files chosen in the open dialog. _strs mirrors
 * the memo so that picks are appended without duplicates. OK checks the name and the list, adds a
 * ProcessConnections entry, then disposes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Global.ZenvalorExtensions;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;
using ProxyChecker2.Utils;

namespace ProxyChecker2.Design.Diagram
{
	public class AddProgramForm : XtraForm
	{
		private IContainer components;

		private TextEdit teName;

		private MemoEdit meProcesses;

		private DropDownButton btnAdd;

		private PopupMenu popupMenu1;

		private BarListItem barListItem1;

		private BarButtonItem bsiView;

		private BarManager barManager1;

		private BarDockControl barDockControlTop;

		private BarDockControl barDockControlBottom;

		private BarDockControl barDockControlLeft;

		private BarDockControl barDockControlRight;

		private BarSubItem bsiProcess;

		private BarListItem bliListNames;

		private SimpleButton btnOk;

		private OpenFileDialog openFileDialog1;

		private ErrorProvider err;

		/// <summary>
		/// Working copy of the memo lines. Every pick rewrites the memo from this list, so it is
		/// rebuilt on Leave to keep typed edits.
		/// </summary>
		private readonly List<string> _strs = new List<string>();

		public AddProgramForm()
		{
			InitializeComponent();
		}

		private void BtnAddClick(object sender, EventArgs e)
		{
			// Opens the popup just below the button by offsetting it by the button's height.
			btnAdd.DropDownControl.Show(barManager1, btnAdd,
				new Point(0, btnAdd.Height));
		}

		private void BliListNamesGetItemData(object sender, EventArgs e)
		{
			// Refills the list each time its data is requested, so the menu shows current process
			// names rather than an earlier snapshot.
			var names = ConnectionChecker.GetProcNamesAll();
			bliListNames.Strings.Clear();
			bliListNames.Strings.AddRange(names.ToArray());
		}

		private void BliListNamesListItemClick(object sender, ListItemClickEventArgs e)
		{
			var name = bliListNames.Strings[e.Index];
			// A name already in the list is ignored, so repeated picks add nothing.
			if (_strs.Contains(name))
				return;
			_strs.Add(name);
			meProcesses.Lines = _strs.ToArray();
		}

		private void BsiViewItemClick(object sender,
								DevExpress.XtraBars.ItemClickEventArgs e) =>
							this.InvokeSelf(GetValue);

		private void GetValue()
		{
			if (openFileDialog1.ShowDialog() != DialogResult.OK)
				return;
			if (openFileDialog1.CheckFileExists == false)
				return;
			foreach (var safeFileName in openFileDialog1.SafeFileNames)
			{
				// Only names with exactly one dot are taken: "chrome.exe" gives "chrome", while
				// "my.app.exe" splits into three parts and is skipped.
				var str = safeFileName.Split('.');
				if (str.Length != 2)
					continue;
				if (_strs.Contains(str[0]))
					continue;
				_strs.Add(str[0]);
				meProcesses.Lines = _strs.ToArray();
			}
		}

		private void OpenFileDialog1FileOk(object sender, CancelEventArgs e)
		{
		}

		private void BtnOkClick(object sender, EventArgs e)
		{
			err.Clear();
			if (string.IsNullOrEmpty(teName.Text))
			{
				err.SetError(teName,
					ProxyChecker2StringResources.введите_имя_программы);
				return;
			}
			if (GlobalManager.ConnChecker.State.Values.FindIndex(
					v => v.Name == teName.Text) >= 0)
			{
				err.SetError(teName,
					ProxyChecker2StringResources.совпадение_имен_программ);
				return;
			}
			var repl = new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
			// Scans lines up to the first one that holds a path-invalid character, and passes only
			// if some scanned line has text. For example, ["", "a:b"] scans just "" and fails,
			// while ["x"] passes.
			var isEmpty = meProcesses.Lines.TakeWhile(
							line => line.IndexOfAny(repl) < 0).All(string.IsNullOrEmpty);
			if ((meProcesses.Lines.Length == 0) | isEmpty)
			{
				err.SetError(teName,
					ProxyChecker2StringResources.введите_имена_процессов);
				return;
			}

			var processCheck = new CommonTypes.ProcessConnections {
				Name = teName.Text
			};
			processCheck.ProcessNames.AddRange(meProcesses.Lines);
			GlobalManager.ConnChecker.Add(processCheck);

			// Disposing closes the dialog once the entry has been added.
			Dispose();
		}

		private void MeProcessesLeave(object sender, EventArgs e)
		{
			// Rebuilds the working list from whatever the user typed, so later picks append to the
			// edited text instead of overwriting it.
			_strs.Clear();
			foreach (var line in meProcesses.Lines)
			{
				_strs.Add(line);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			teName = new DevExpress.XtraEditors.TextEdit();
			meProcesses = new DevExpress.XtraEditors.MemoEdit();
			btnAdd = new DevExpress.XtraEditors.DropDownButton();
			popupMenu1 = new DevExpress.XtraBars.PopupMenu();
			bsiView = new DevExpress.XtraBars.BarButtonItem();
			bsiProcess = new DevExpress.XtraBars.BarSubItem();
			bliListNames = new DevExpress.XtraBars.BarListItem();
			barManager1 = new DevExpress.XtraBars.BarManager();
			barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			barListItem1 = new DevExpress.XtraBars.BarListItem();
			btnOk = new DevExpress.XtraEditors.SimpleButton();
			openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			err = new System.Windows.Forms.ErrorProvider();
			((System.ComponentModel.ISupportInitialize)(teName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(meProcesses.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(popupMenu1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(barManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)err).BeginInit();
			SuspendLayout();
			
			teName.Location = new System.Drawing.Point(12, 12);
			teName.Name = "teName";
			teName.Size = new System.Drawing.Size(260, 20);
			teName.TabIndex = 0;
			
			meProcesses.Location = new System.Drawing.Point(12, 38);
			meProcesses.Name = "meProcesses";
			meProcesses.Size = new System.Drawing.Size(260, 117);
			meProcesses.TabIndex = 1;
			meProcesses.Leave += new System.EventHandler(MeProcessesLeave);
			
			btnAdd.DropDownControl = popupMenu1;
			btnAdd.Location = new System.Drawing.Point(12, 161);
			btnAdd.Name = "btnAdd";
			barManager1.SetPopupContextMenu(btnAdd, popupMenu1);
			btnAdd.Size = new System.Drawing.Size(135, 23);
			btnAdd.TabIndex = 2;
			btnAdd.Text = ProxyChecker2StringResources.добавить;
			btnAdd.Click += new System.EventHandler(BtnAddClick);
			
			popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
			new DevExpress.XtraBars.LinkPersistInfo(bsiView),
			new DevExpress.XtraBars.LinkPersistInfo(bsiProcess)});
			popupMenu1.Manager = barManager1;
			popupMenu1.Name = "popupMenu1";

			bsiView.Caption = ProxyChecker2StringResources.обзор;
			bsiView.Id = 1;
			bsiView.Name = "bsiView";
			bsiView.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(BsiViewItemClick);
			
			bsiProcess.Caption = ProxyChecker2StringResources.запущенные;
			bsiProcess.Id = 2;
			bsiProcess.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
			new DevExpress.XtraBars.LinkPersistInfo(bliListNames)});
			bsiProcess.Name = "bsiProcess";
			bsiProcess.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionInMenu;
			bliListNames.Caption = ProxyChecker2StringResources.процессы;
			bliListNames.Id = 3;
			bliListNames.Name = "bliListNames";
			bliListNames.ListItemClick += new DevExpress.XtraBars.ListItemClickEventHandler(BliListNamesListItemClick);
			bliListNames.GetItemData += new System.EventHandler(BliListNamesGetItemData);
			
			barManager1.DockControls.Add(barDockControlTop);
			barManager1.DockControls.Add(barDockControlBottom);
			barManager1.DockControls.Add(barDockControlLeft);
			barManager1.DockControls.Add(barDockControlRight);
			barManager1.Form = this;
			barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
			barListItem1,
			bsiView,
			bsiProcess,
			bliListNames});
			barManager1.MaxItemId = 4;
			
			barDockControlTop.CausesValidation = false;
			barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			barDockControlTop.Location = new System.Drawing.Point(0, 0);
			barDockControlTop.Size = new System.Drawing.Size(297, 0);

			barDockControlBottom.CausesValidation = false;
			barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			barDockControlBottom.Location = new System.Drawing.Point(0, 194);
			barDockControlBottom.Size = new System.Drawing.Size(297, 0);

			barDockControlLeft.CausesValidation = false;
			barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			barDockControlLeft.Location = new System.Drawing.Point(0, 0);
			barDockControlLeft.Size = new System.Drawing.Size(0, 194);
			
			barDockControlRight.CausesValidation = false;
			barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			barDockControlRight.Location = new System.Drawing.Point(297, 0);
			barDockControlRight.Size = new System.Drawing.Size(0, 194);

			barListItem1.Caption = ProxyChecker2StringResources.запущенные;
			barListItem1.Id = 0;
			barListItem1.Name = "barListItem1";
			barListItem1.Strings.AddRange(new object[] {
			"dgsdgdsg",
			"sdg",
			"sdgsdg"});
			
			btnOk.Location = new System.Drawing.Point(197, 161);
			btnOk.Name = "btnOk";
			btnOk.Size = new System.Drawing.Size(75, 23);
			btnOk.TabIndex = 4;
			btnOk.Text = ProxyChecker2StringResources.ок;
			btnOk.Click += new System.EventHandler(BtnOkClick);
			
			openFileDialog1.FileName = "openFileDialog1";
			openFileDialog1.Filter = ProxyChecker2StringResources.выполняемые_файлы_exeexeвсе_файлы;
			openFileDialog1.FileOk += new System.ComponentModel.CancelEventHandler(OpenFileDialog1FileOk);
			
			err.ContainerControl = this;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(297, 194);
			Controls.Add(btnOk);
			Controls.Add(btnAdd);
			Controls.Add(meProcesses);
			Controls.Add(teName);
			Controls.Add(barDockControlLeft);
			Controls.Add(barDockControlRight);
			Controls.Add(barDockControlBottom);
			Controls.Add(barDockControlTop);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			Name = "AddProgramForm";
			Text = "AddProgramForm";
			((System.ComponentModel.ISupportInitialize)(teName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(meProcesses.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(popupMenu1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(barManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)err).EndInit();
			ResumeLayout(false);
		}
	}
}
