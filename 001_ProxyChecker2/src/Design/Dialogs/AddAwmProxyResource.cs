/*
 * Dialog that asks for an absolute URL and shows a clickable link. OK starts disabled and is
 * enabled only while the text parses as an absolute Uri. The Url property returns the parsed Uri,
 * or null, and also updates the button. The link label opens its target through Process.Start.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Dialogs
{
	public class AddAwmProxyResource : XtraForm
	{
		private IContainer components;

		private SimpleButton simpleButton1;

		private SimpleButton simpleButton2;

		private TableLayoutPanel tableLayoutPanel1;

		private LabelControl labelControl1;

		private TextEdit textEdit1;

		private ErrorProvider err;

		private LabelControl labelControl3;

		private TableLayoutPanel tableLayoutPanel2;

		private LabelControl labelControl2;

		private HyperlinkLabelControl hyperlinkLabelControl1;

		private LabelControl labelControl4;

		private LabelControl labelControl5;

		public Uri Url
		{
			get
			{
				string s = textEdit1.Text;
				// Reading Url has a side effect: it also sets OK's enabled state. On text such as
				// "example/list" TryCreate fails, so this returns null and disables OK.
				simpleButton1.Enabled = Uri.TryCreate(s, UriKind.Absolute, out var result);
				return result;
			}
		}

		public AddAwmProxyResource()
		{
			InitializeComponent();
		}

		private void SimpleButton1_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.OK;
			Close();
		}

		private void SimpleButton2_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			Close();
		}

		private void TextEdit1_EditValueChanged(object sender, EventArgs e)
		{
			string s = textEdit1.Text;
			simpleButton1.Enabled = Uri.TryCreate(s, UriKind.Absolute, out var _);
		}

		private void HyperlinkLabelControl1_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
		{
			// The link string from the label markup is passed straight to Process.Start.
			Process.Start(e.Link);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			simpleButton1 = new SimpleButton();
			simpleButton2 = new SimpleButton();
			tableLayoutPanel1 = new TableLayoutPanel();
			labelControl1 = new LabelControl();
			textEdit1 = new TextEdit();
			err = new ErrorProvider();
			hyperlinkLabelControl1 = new HyperlinkLabelControl();
			tableLayoutPanel2 = new TableLayoutPanel();
			labelControl3 = new LabelControl();
			labelControl2 = new LabelControl();
			labelControl4 = new LabelControl();
			labelControl5 = new LabelControl();
			tableLayoutPanel1.SuspendLayout();
			textEdit1.Properties.BeginInit();
			((System.ComponentModel.ISupportInitialize)err).BeginInit();
			tableLayoutPanel2.SuspendLayout();
			SuspendLayout();
			simpleButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			simpleButton1.Enabled = false;
			simpleButton1.Location = new System.Drawing.Point(225, 224);
			simpleButton1.Name = "simpleButton1";
			simpleButton1.Size = new System.Drawing.Size(75, 23);
			simpleButton1.TabIndex = 1;
			simpleButton1.Text = "OK";
			simpleButton1.Click += SimpleButton1_Click;
			simpleButton2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			simpleButton2.Location = new System.Drawing.Point(306, 224);
			simpleButton2.Name = "simpleButton2";
			simpleButton2.Size = new System.Drawing.Size(75, 23);
			simpleButton2.TabIndex = 2;
			simpleButton2.Text = ProxyChecker2StringResources.отмена;
			simpleButton2.Click += SimpleButton2_Click;
			tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
			tableLayoutPanel1.ColumnCount = 1;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
			tableLayoutPanel1.Controls.Add(labelControl1, 0, 0);
			tableLayoutPanel1.Controls.Add(textEdit1, 0, 1);
			tableLayoutPanel1.Location = new System.Drawing.Point(16, 150);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 2;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30f));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tableLayoutPanel1.Size = new System.Drawing.Size(368, 65);
			tableLayoutPanel1.TabIndex = 3;
			labelControl1.Anchor = AnchorStyles.Left;
			labelControl1.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Underline);
			labelControl1.Appearance.Options.UseFont = true;
			labelControl1.Location = new System.Drawing.Point(3, 8);
			labelControl1.Name = "labelControl1";
			labelControl1.Size = new System.Drawing.Size(233, 13);
			labelControl1.TabIndex = 0;
			labelControl1.Text = ProxyChecker2StringResources.вставьте_полученную_на_сайте_ссыл;
			textEdit1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			textEdit1.Location = new System.Drawing.Point(3, 37);
			textEdit1.Name = "textEdit1";
			textEdit1.Size = new System.Drawing.Size(362, 20);
			textEdit1.TabIndex = 1;
			textEdit1.EditValueChanged += TextEdit1_EditValueChanged;
			err.ContainerControl = this;
			hyperlinkLabelControl1.Anchor = AnchorStyles.Left;
			hyperlinkLabelControl1.Cursor = Cursors.Hand;
			hyperlinkLabelControl1.ImeMode = ImeMode.NoControl;
			hyperlinkLabelControl1.Location = new System.Drawing.Point(3, 32);
			hyperlinkLabelControl1.Name = "hyperlinkLabelControl1";
			hyperlinkLabelControl1.Size = new System.Drawing.Size(184, 13);
			hyperlinkLabelControl1.TabIndex = 4;
			hyperlinkLabelControl1.Text = "<href=https://awmproxy.com/freeproxy.php>https://awmproxy.com/freeproxy.php</href>";
			hyperlinkLabelControl1.HyperlinkClick += HyperlinkLabelControl1_HyperlinkClick;
			tableLayoutPanel2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel2.BackColor = System.Drawing.Color.Transparent;
			tableLayoutPanel2.ColumnCount = 1;
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tableLayoutPanel2.Controls.Add(labelControl3, 0, 2);
			tableLayoutPanel2.Controls.Add(labelControl2, 0, 0);
			tableLayoutPanel2.Controls.Add(hyperlinkLabelControl1, 0, 1);
			tableLayoutPanel2.Controls.Add(labelControl4, 0, 3);
			tableLayoutPanel2.Controls.Add(labelControl5, 0, 4);
			tableLayoutPanel2.Location = new System.Drawing.Point(16, 13);
			tableLayoutPanel2.Name = "tableLayoutPanel2";
			tableLayoutPanel2.RowCount = 5;
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 26f));
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 26f));
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 26f));
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 26f));
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 26f));
			tableLayoutPanel2.Size = new System.Drawing.Size(368, 130);
			tableLayoutPanel2.TabIndex = 5;
			labelControl3.Anchor = AnchorStyles.Left;
			labelControl3.Location = new System.Drawing.Point(3, 58);
			labelControl3.Name = "labelControl3";
			labelControl3.Size = new System.Drawing.Size(258, 13);
			labelControl3.TabIndex = 0;
			labelControl3.Text = ProxyChecker2StringResources.ссылка_на_прокси_действительна_в_;
			labelControl2.Anchor = AnchorStyles.Left;
			labelControl2.Location = new System.Drawing.Point(3, 6);
			labelControl2.Name = "labelControl2";
			labelControl2.Size = new System.Drawing.Size(284, 13);
			labelControl2.TabIndex = 0;
			labelControl2.Text = ProxyChecker2StringResources.для_того_чтобы_получить_прокси_пр;
			labelControl4.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			labelControl4.Location = new System.Drawing.Point(3, 88);
			labelControl4.Name = "labelControl4";
			labelControl4.Size = new System.Drawing.Size(352, 13);
			labelControl4.TabIndex = 0;
			labelControl4.Text = ProxyChecker2StringResources.данные_прокси_бесплатные_публичны;
			labelControl5.Location = new System.Drawing.Point(3, 107);
			labelControl5.Name = "labelControl5";
			labelControl5.Size = new System.Drawing.Size(224, 13);
			labelControl5.TabIndex = 0;
			labelControl5.Text = ProxyChecker2StringResources.чем_на_платных_тарифах_приватных_;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(394, 260);
			base.Controls.Add(tableLayoutPanel2);
			base.Controls.Add(tableLayoutPanel1);
			base.Controls.Add(simpleButton2);
			base.Controls.Add(simpleButton1);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.Name = "AddAwmProxyResource";
			base.Padding = new Padding(10);
			base.StartPosition = FormStartPosition.CenterParent;
			Text = ProxyChecker2StringResources.добавить_awm_прокси_в_программу;
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			textEdit1.Properties.EndInit();
			((System.ComponentModel.ISupportInitialize)err).EndInit();
			tableLayoutPanel2.ResumeLayout(false);
			tableLayoutPanel2.PerformLayout();
			ResumeLayout(false);
		}
	}
}
