using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Controls
{
    /// <summary>
    /// The statistics page: the figures of the work so far, one a row.
    /// </summary>
    public class StatsControl : XtraUserControl
    {
        private const int RefreshIntervalMs = 1000;
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
        private int _lastRefreshTick = Environment.TickCount - RefreshIntervalMs;

        public StatsControl()
        {
            _list.Columns.Add(ProxyChecker2StringResources.название, 320);
            _list.Columns.Add(ProxyChecker2StringResources.значение, 160);
            Controls.Add(_list);
            Name = "StatsControl";
            Size = new Size(600, 400);
        }

        /// <summary>
        /// Reads the figures again (at most once a second; the main window calls it far more
        /// often).
        /// </summary>
        public void RefreshList()
        {
            if (!Visible || unchecked(Environment.TickCount - _lastRefreshTick) < RefreshIntervalMs)
                return;
            _lastRefreshTick = Environment.TickCount;
            var rows = new[]
            {
                new[] { ProxyChecker2StringResources.источники, GlobalManager.RQManager.CountOfAliveResources + " / " + GlobalManager.RQManager.CountOfResources },
                new[] { ProxyChecker2StringResources.всего, GlobalManager.PPManager.CountOfProxies.ToString() },
                new[] { ProxyChecker2StringResources.живых_прокси, GlobalManager.PCManager.AliveListCount.ToString() },
                new[] { ProxyChecker2StringResources.число_проверок, GlobalManager.PCManager.CountOfChecked.ToString() },
                new[] { ProxyChecker2StringResources.загрузка + ": " + ProxyChecker2StringResources.число_потоков, GlobalManager.RTManager.CountOfStreams.ToString() },
                new[] { ProxyChecker2StringResources.сетевой_монитор, GlobalManager.ConnChecker.State.FreeChannels + " / " + GlobalManager.ConnChecker.State.AllChannels },
            };
            _list.BeginUpdate();
            for (int i = 0; i < rows.Length; i++)
            {
                if (i < _list.Items.Count)
                {
                    _list.Items[i].Text = rows[i][0];
                    _list.Items[i].SubItems[1].Text = rows[i][1];
                }
                else
                {
                    _list.Items.Add(new ListViewItem(rows[i]));
                }
            }
            _list.EndUpdate();
        }
    }
}
