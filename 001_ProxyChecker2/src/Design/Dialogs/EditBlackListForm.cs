using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Dialogs
{
    /// <summary>
    /// Edits the black list of source addresses, one entry a line. Values gives the list to edit
    /// and, after OK, the edited list (blank lines dropped).
    /// </summary>
    public class EditBlackListForm : XtraForm
    {
        private readonly MemoEdit _memo;

        public EditBlackListForm()
        {
            Text = ProxyChecker2StringResources.черный_список;
            ClientSize = new Size(480, 400);
            StartPosition = FormStartPosition.CenterParent;
            _memo = new MemoEdit { Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both, WordWrap = false };
            Controls.Add(_memo);
            DialogLayout.AddButtons(this,
                DialogLayout.CreateButton(ProxyChecker2StringResources.ок, DialogResult.OK),
                DialogLayout.CreateButton(ProxyChecker2StringResources.отмена, DialogResult.Cancel));
        }

        public List<string> Values
        {
            get
            {
                return _memo.Lines.Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
            }
            set
            {
                _memo.Lines = (value ?? new List<string>()).ToArray();
            }
        }
    }
}
