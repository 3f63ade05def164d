using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace InstGlobal.SpecialForms
{
    /// <summary>
    /// The installer helpers' message box, shown above the other windows of the program.
    /// </summary>
    public class BetterMessageBox
    {
        private static readonly BetterMessageBox instance = new BetterMessageBox();

        public static BetterMessageBox Instance
        {
            get { return instance; }
        }

        public DialogResult ShowMessage(string text, string caption)
        {
            return ShowMessage(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            using (var owner = new Form { TopMost = true, ShowInTaskbar = false })
                return XtraMessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
