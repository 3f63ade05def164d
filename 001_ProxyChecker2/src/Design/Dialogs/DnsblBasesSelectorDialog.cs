using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Dialogs
{
    /// <summary>
    /// Picks DNSBL bases (black-list DNS zones) for the spam-base check: well-known public zones to
    /// tick, and any other zone typed one a line. SelectedBases is the choice after OK, null after
    /// Cancel.
    /// </summary>
    public class DnsblBasesSelectorDialog : XtraForm
    {
        private static readonly string[] KnownBases =
        {
            "zen.spamhaus.org", "sbl.spamhaus.org", "xbl.spamhaus.org", "bl.spamcop.net", "dnsbl.sorbs.net",
            "http.dnsbl.sorbs.net", "socks.dnsbl.sorbs.net", "b.barracudacentral.org", "cbl.abuseat.org", "dnsbl-1.uceprotect.net"
        };

        private readonly CheckedListBox _list = new CheckedListBox { CheckOnClick = true };
        private readonly MemoEdit _other = new MemoEdit();

        public DnsblBasesSelectorDialog(List<string> selectedBases)
        {
            Text = ProxyChecker2StringResources.адреса_dnsbl_серверов;
            ClientSize = new Size(420, 420);
            StartPosition = FormStartPosition.CenterParent;
            List<string> current = selectedBases ?? new List<string>();
            foreach (string name in KnownBases.Union(current))
                _list.Items.Add(name, current.Contains(name));

            TableLayoutPanel table = DialogLayout.CreateTable();
            DialogLayout.AddRow(table, null, _list, SizeType.Percent, 70);
            DialogLayout.AddRow(table, null, new LabelControl { Text = ProxyChecker2StringResources.добавить + ":", AutoSize = true });
            DialogLayout.AddRow(table, null, _other, SizeType.Percent, 30);
            Controls.Add(table);
            SimpleButton ok = DialogLayout.CreateButton(ProxyChecker2StringResources.ок, DialogResult.OK);
            ok.Click += delegate
            {
                SelectedBases = _list.CheckedItems.Cast<string>()
                    .Concat(_other.Lines.Select(line => line.Trim()).Where(line => line.Length > 0))
                    .Distinct().ToList();
            };
            DialogLayout.AddButtons(this, ok, DialogLayout.CreateButton(ProxyChecker2StringResources.отмена, DialogResult.Cancel));
        }

        public List<string> SelectedBases { get; private set; }
    }
}
