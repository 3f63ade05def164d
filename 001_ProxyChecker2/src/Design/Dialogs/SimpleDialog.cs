/*
 * A one-line text prompt: the caller sets the title and optional starting text, shows the form,
 * and reads EditText after an OK result. Enter or the OK button closes with OK, and when
 * ValidationRegexp is set the Closing handler keeps the form open and marks the box with ErrorText
 * until the text matches.
 */
using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ProxyChecker2.Design.Dialogs
{
    public class SimpleDialog : XtraForm
    {
        public string Title
        {
            get => Text;
            set => Text = value;
        }

        public string EditText
        {
            get => textEdit1.Text;
            set => textEdit1.Text = value;
        }

        public Regex ValidationRegexp { get; set; }
        public string ErrorText { get; set; }

        public SimpleDialog(string title)
        {
            InitializeComponent();
            Title = title;
        }

        public SimpleDialog(string title, string editText)
        {
            InitializeComponent();
            Title = title;
            EditText = editText;
        }
        
        private void SimpleDialogClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only OK closes are validated, so closing with the window button skips the check.
            if (DialogResult != DialogResult.OK || ValidationRegexp == null)
                return;
            // Match succeeds on any substring, so an unanchored pattern such as \d accepts "a1".
            if (!ValidationRegexp.Match(textEdit1.Text).Success)
            {
                // A null ErrorText shows an empty message next to the critical icon.
                dxErrorProvider1.SetError(textEdit1,ErrorText??"",DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                e.Cancel = true;
            }
        }

        private void TextEdit1_KeyDown_1(object sender, KeyEventArgs e)
        {
            // Enter closes through the same Closing handler, so the text is validated exactly as
            // with the OK button.
            if (e.KeyCode == Keys.Return)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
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
            components = new System.ComponentModel.Container();
            textEdit1 = new DevExpress.XtraEditors.TextEdit();
            simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            dxErrorProvider1 = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider(components);
            ((System.ComponentModel.ISupportInitialize)(textEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(dxErrorProvider1)).BeginInit();
            SuspendLayout();
            // 
            // textEdit1
            // 
            textEdit1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            dxErrorProvider1.SetIconAlignment(textEdit1, ErrorIconAlignment.MiddleRight);
            textEdit1.Location = new System.Drawing.Point(8, 9);
            textEdit1.Name = "textEdit1";
            textEdit1.Size = new System.Drawing.Size(290, 20);
            textEdit1.TabIndex = 0;
            textEdit1.KeyDown += new KeyEventHandler(TextEdit1_KeyDown_1);
            // 
            // simpleButton1
            // 
            simpleButton1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            simpleButton1.DialogResult = DialogResult.OK;
            simpleButton1.Location = new System.Drawing.Point(304, 8);
            simpleButton1.Name = "simpleButton1";
            simpleButton1.Size = new System.Drawing.Size(75, 23);
            simpleButton1.TabIndex = 1;
            simpleButton1.Text = "OK";
            // 
            // dxErrorProvider1
            // 
            dxErrorProvider1.ContainerControl = this;
            // 
            // SimpleDialog
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(387, 38);
            Controls.Add(simpleButton1);
            Controls.Add(textEdit1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "SimpleDialog";
            StartPosition = FormStartPosition.CenterParent;
            Text = "FilterSaveNameDialog";
            Closing += new CancelEventHandler(SimpleDialogClosing);
            ((System.ComponentModel.ISupportInitialize)(textEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(dxErrorProvider1)).EndInit();
            ResumeLayout(false);

        }

        private IContainer components = null;
        private TextEdit textEdit1;
        private SimpleButton simpleButton1;
        private DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider dxErrorProvider1;
    }
}
