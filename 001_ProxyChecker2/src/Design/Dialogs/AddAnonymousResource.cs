/*
 * Dialog that collects a proxy list and a unique resource name. Init fills the name from
 * NewDataManager and pastes the clipboard text into the memo, but only when it looks like proxies.
 * The OK button validates both fields before closing with DialogResult.OK. After the dialog
 * closes, the caller reads TextResult and NameResuorce. The constructor does not call Init, so the
 * caller must call it.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CommonTypes;
using DevExpress.XtraEditors;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Dialogs
{
	public class AddAnonymousResource : XtraForm
	{
		private IContainer components;

		private MemoEdit memoEdit1;

		private SimpleButton simpleButton1;

		private SimpleButton simpleButton2;

		private TableLayoutPanel tableLayoutPanel1;

		private LabelControl labelControl1;

		private TextEdit textEdit1;

		private LabelControl labelControl2;

		private ErrorProvider err;

		public string TextResult => memoEdit1.Text;

		public string NameResuorce => textEdit1.Text;

		public AddAnonymousResource()
		{
			InitializeComponent();
		}

		public void Init()
		{
			textEdit1.Text = GlobalManager.NewDataManager.GenerateResourceName();
			// The clipboard text is copied only if at least one ProxyParseRE matches it. Otherwise
			// the memo keeps its current text.
			if (Clipboard.ContainsText())
			{
				string text = Clipboard.GetText();
				bool flag = false;
				foreach (ProxyParsingStructData parsingStruct in GlobalManager.ParsingStructs.ParsingStructs)
				{
					// A new Regex is built for each parsing struct on every call. The loop stops
					// at the first pattern that matches.
					flag |= new Regex(parsingStruct.ProxyParseRE).IsMatch(text);
					if (flag)
					{
						break;
					}
				}
				if (flag)
				{
					memoEdit1.Text = text;
				}
			}
		}

		private void SimpleButton1_Click(object sender, EventArgs e)
		{
			// Clearing first removes earlier error markers, so only the check that fails now is
			// flagged.
			err.Clear();
			// The checks run in order: empty list, then empty name, then duplicate name. Only the
			// first failure gets an error marker.
			if (string.IsNullOrEmpty(memoEdit1.Text))
			{
				err.SetError(memoEdit1, ProxyChecker2StringResources.список_прокси_пуст);
			}
			else if (string.IsNullOrEmpty(textEdit1.Text))
			{
				err.SetError(textEdit1, ProxyChecker2StringResources.название_ресурса_пусто);
			}
			else if (GlobalManager.NewDataManager.ContainsResourceName(textEdit1.Text))
			{
				err.SetError(textEdit1, ProxyChecker2StringResources.такое_название_ресурса_уже_сущест);
			}
			else
			{
				// The dialog closes with OK only after all three checks pass.
				base.DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void SimpleButton2_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			Close();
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
			components = new Container();
			memoEdit1 = new MemoEdit();
			simpleButton1 = new SimpleButton();
			simpleButton2 = new SimpleButton();
			tableLayoutPanel1 = new TableLayoutPanel();
			labelControl1 = new LabelControl();
			textEdit1 = new TextEdit();
			labelControl2 = new LabelControl();
			err = new ErrorProvider(components);
			memoEdit1.Properties.BeginInit();
			tableLayoutPanel1.SuspendLayout();
			textEdit1.Properties.BeginInit();
			((ISupportInitialize)err).BeginInit();
			SuspendLayout();
			memoEdit1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			memoEdit1.Location = new System.Drawing.Point(13, 63);
			memoEdit1.Name = "memoEdit1";
			memoEdit1.Size = new System.Drawing.Size(458, 326);
			memoEdit1.TabIndex = 0;
			simpleButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			simpleButton1.Location = new System.Drawing.Point(315, 400);
			simpleButton1.Name = "simpleButton1";
			simpleButton1.Size = new System.Drawing.Size(75, 23);
			simpleButton1.TabIndex = 1;
			simpleButton1.Text = "OK";
			simpleButton1.Click += SimpleButton1_Click;
			simpleButton2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			simpleButton2.Location = new System.Drawing.Point(396, 400);
			simpleButton2.Name = "simpleButton2";
			simpleButton2.Size = new System.Drawing.Size(75, 23);
			simpleButton2.TabIndex = 2;
			simpleButton2.Text = ProxyChecker2StringResources.отмена;
			simpleButton2.Click += SimpleButton2_Click;
			tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
			tableLayoutPanel1.ColumnCount = 2;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tableLayoutPanel1.Controls.Add(labelControl1, 0, 0);
			tableLayoutPanel1.Controls.Add(textEdit1, 1, 0);
			tableLayoutPanel1.Location = new System.Drawing.Point(13, 10);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 1;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tableLayoutPanel1.Size = new System.Drawing.Size(458, 27);
			tableLayoutPanel1.TabIndex = 3;
			labelControl1.Anchor = AnchorStyles.Left;
			labelControl1.Location = new System.Drawing.Point(3, 7);
			labelControl1.Name = "labelControl1";
			labelControl1.Size = new System.Drawing.Size(75, 13);
			labelControl1.TabIndex = 0;
			labelControl1.Text = ProxyChecker2StringResources.имя_источника;
			textEdit1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			textEdit1.Location = new System.Drawing.Point(84, 3);
			textEdit1.Name = "textEdit1";
			textEdit1.Size = new System.Drawing.Size(371, 20);
			textEdit1.TabIndex = 1;
			labelControl2.Location = new System.Drawing.Point(16, 44);
			labelControl2.Name = "labelControl2";
			labelControl2.Size = new System.Drawing.Size(40, 13);
			labelControl2.TabIndex = 4;
			labelControl2.Text = ProxyChecker2StringResources.прокси9bce2428_b518_4ee1_aefd_8f2dec5831af;
			err.ContainerControl = this;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(484, 436);
			base.Controls.Add(labelControl2);
			base.Controls.Add(tableLayoutPanel1);
			base.Controls.Add(simpleButton2);
			base.Controls.Add(simpleButton1);
			base.Controls.Add(memoEdit1);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.Name = "AddAnonymousResource";
			base.Padding = new Padding(10);
			base.StartPosition = FormStartPosition.CenterParent;
			Text = ProxyChecker2StringResources.добавить_прокси_в_программу;
			memoEdit1.Properties.EndInit();
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			textEdit1.Properties.EndInit();
			((ISupportInitialize)err).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
