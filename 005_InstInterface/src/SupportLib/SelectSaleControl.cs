/*
 * Hosts a list of sale options with an Automatic button and a Select button, and hands the chosen
 * option to the AccessibilitySelected callback. The Automatic button, or an automatic-selection
 * command from InstallerService, picks the lowest-cost entry; a completion command acts like
 * clicking Select. Service callbacks are marshalled onto the UI thread with Invoke, and
 * InstallerService.Instance.ExecutedCommand is reset to None once the automatic command has run or
 * has been abandoned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;

using InstInterface;
using SupportLib.Services;

namespace SupportLib
{
	public class SelectSaleControl : XtraUserControl
	{
		/// <summary>
		/// One list instance for the control's lifetime; the Accessibilities getter returns it
		/// directly, so callers can change it in place.
		/// </summary>
		private readonly List<SaleHardwareAccessibility> _accessibilities = new List<SaleHardwareAccessibility>();
		private Action<SaleHardwareAccessibility> _accessibilitySelected;
		private SaleHardwareAccessibility _selectedAccessibility;

		private IContainer components;
		private ListBoxControl _xlbxAccessibility;
		private TableLayoutPanel _tableLayoutPanel;
		private SimpleButton _xsbtAutomatic;
		private SimpleButton _xsbtSelect;

		
		public List<SaleHardwareAccessibility> Accessibilities
		{
			get
			{
				return _accessibilities;
			}
			set
			{
				// A null assignment is ignored, so the previous entries stay.
				if (null == value)
				{
					return;
				}
				_accessibilities.Clear();
				_accessibilities.AddRange(value);
				UpdateList();
			}
		}
		
		public Action<SaleHardwareAccessibility> AccessibilitySelected
		{
			get
			{
				return _accessibilitySelected;
			}
			set
			{
				_accessibilitySelected = value;
			}
		}
		
		public SaleHardwareAccessibility SelectedAccessibility
		{
			get
			{
				return _selectedAccessibility;
			}
			private set
			{
				_selectedAccessibility = value;
			}
		}
		
		private void ServiceOnCallback(object sender, ServiceCommandArgs args)
		{
			if (InstallerServiceCommand.SelectLicenceAutomaticaly == args.Command)
			{
				try
				{
					// Polls every 50 ms until the window handle exists, because Invoke needs one;
					// it stops early if a license has already been received.
					while (!IsHandleCreated)
					{
						if (InstallerService.Instance.LicenseReceived)
						{
							InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
							return;
						}
						Thread.Sleep(50);
					}
					Invoke(new MethodInvoker(AutomaticSelect));
					InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
				}
				catch (Exception exc)
				{
					Logger.WriteE(string.Format(CultureInfo.InvariantCulture, "{0}", exc));
				}
				return;
			}
			if (InstallerServiceCommand.SelectLicenceComplete != args.Command)
			{
				return;
			}
			try
			{
				if (!IsHandleCreated)
				{
					InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
					return;
				}
				// Runs the Select click handler on the UI thread, with null sender and args.
				Invoke(new MethodInvoker(() => _xsbtSelect_Click(null, null)));
			}
			catch (Exception exc)
			{
				Logger.WriteE(string.Format(CultureInfo.InvariantCulture, "{0}", exc));
			}
		}
		
		private void _xlbxAccessibility_SelectedValueChanged(object sender, EventArgs e)
		{
			// A cleared selection returns early, so SelectedAccessibility and the Select button
			// keep their previous state.
			if (null == _xlbxAccessibility.SelectedItem)
			{
				return;
			}
			SelectedAccessibility = _xlbxAccessibility.SelectedItem as SaleHardwareAccessibility;
			_xsbtSelect.Enabled = null != _xlbxAccessibility.SelectedItem;
		}
		
		public void UpdateList()
		{
			_xlbxAccessibility.Refresh();
			_xsbtSelect.Enabled = null != _xlbxAccessibility.SelectedItem;
		}
		private void AutomaticSelect()
		{
			if (0 == _accessibilities.Count)
			{
				return;
			}
			// Sorts a copy so the stored order is untouched; for costs 30, 10, 20, the entry
			// costing 10 is selected.
			List<SaleHardwareAccessibility> accessibilities = new List<SaleHardwareAccessibility>(_accessibilities);
			accessibilities.Sort((item1, item2) => item1.Cost - item2.Cost);
			_xlbxAccessibility.SelectedItem = accessibilities[0];
		}
		
		private void _xsbtAutomatic_Click(object sender, EventArgs e)
		{
			AutomaticSelect();
			XtraMessageBox.Show("Profile configuration file is found. You may click the [Select] button.",
				MainSupportControl.ControlName,
				MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		
		private void _xsbtSelect_Click(object sender, EventArgs e)
		{
			if (null != AccessibilitySelected)
			{
				// SelectedAccessibility can still be null if nothing has been selected.
				AccessibilitySelected(SelectedAccessibility);
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Three rows: Automatic in a 35-pixel row, the list filling the middle, and Select in a
		/// 35-pixel row anchored right.
		/// </summary>
		private void InitializeComponent()
		{
			_xlbxAccessibility = new ListBoxControl();
			_tableLayoutPanel = new TableLayoutPanel();
			_xsbtAutomatic = new SimpleButton();
			_xsbtSelect = new SimpleButton();
			((ISupportInitialize)_xlbxAccessibility).BeginInit();
			_tableLayoutPanel.SuspendLayout();
			SuspendLayout();
			// 
			// _xlbxAccessibility
			// 
			_xlbxAccessibility.Dock = DockStyle.Fill;
			_xlbxAccessibility.Location = new Point(3, 38);
			_xlbxAccessibility.Name = "_xlbxAccessibility";
			_xlbxAccessibility.Size = new Size(477, 178);
			_xlbxAccessibility.TabIndex = 0;
			// 
			// _tableLayoutPanel
			// 
			_tableLayoutPanel.ColumnCount = 1;
			_tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			_tableLayoutPanel.Controls.Add(_xlbxAccessibility, 0, 1);
			_tableLayoutPanel.Controls.Add(_xsbtAutomatic, 0, 0);
			_tableLayoutPanel.Controls.Add(_xsbtSelect, 0, 2);
			_tableLayoutPanel.Dock = DockStyle.Fill;
			_tableLayoutPanel.Location = new Point(0, 0);
			_tableLayoutPanel.Name = "_tableLayoutPanel";
			_tableLayoutPanel.RowCount = 3;
			_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
			_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
			_tableLayoutPanel.Size = new Size(483, 254);
			_tableLayoutPanel.TabIndex = 1;
			// 
			// _xsbtAutomatic
			// 
			_xsbtAutomatic.Location = new Point(0, 5);
			_xsbtAutomatic.Margin = new Padding(0, 5, 0, 0);
			_xsbtAutomatic.Name = "_xsbtAutomatic";
			_xsbtAutomatic.Size = new Size(161, 23);
			_xsbtAutomatic.TabIndex = 2;
			_xsbtAutomatic.Text = "Automatic";
			_xsbtAutomatic.Click += new EventHandler(_xsbtAutomatic_Click);
			// 
			// _xsbtSelect
			// 
			_xsbtSelect.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			_xsbtSelect.Location = new Point(408, 224);
			_xsbtSelect.Margin = new Padding(0, 5, 0, 0);
			_xsbtSelect.Name = "_xsbtSelect";
			_xsbtSelect.Size = new Size(75, 23);
			_xsbtSelect.TabIndex = 3;
			_xsbtSelect.Text = "Select";
			_xsbtSelect.Click += new EventHandler(_xsbtSelect_Click);
			// 
			// SelectSaleControl
			// 
			Appearance.BackColor = Color.White;
			Appearance.Options.UseBackColor = true;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(_tableLayoutPanel);
			LookAndFeel.Style = LookAndFeelStyle.Flat;
			LookAndFeel.UseDefaultLookAndFeel = false;
			Name = "SelectSaleControl";
			Size = new Size(483, 254);
			((ISupportInitialize)_xlbxAccessibility).EndInit();
			_tableLayoutPanel.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
