using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Dialogs
{
    /// <summary>
    /// Shows a long text (a test's debug output) read-only, to read and copy.
    /// </summary>
    public class MemoDialog : XtraForm
    {
        public MemoDialog(string title, string text)
        {
            Text = title;
            ClientSize = new Size(640, 480);
            StartPosition = FormStartPosition.CenterParent;
            var memo = new MemoEdit { Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both, WordWrap = false, Text = text ?? string.Empty };
            memo.Properties.ReadOnly = true;
            Controls.Add(memo);
            DialogLayout.AddButtons(this, DialogLayout.CreateButton(ProxyChecker2StringResources.закрыть, DialogResult.Cancel));
        }
    }
}
