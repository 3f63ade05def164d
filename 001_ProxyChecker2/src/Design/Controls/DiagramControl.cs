using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonTypes;
using DevExpress.XtraEditors;
using ProxyChecker2.Managers;
using ProxyChecker2.Utils;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Controls
{
    /// <summary>
    /// The network monitor: how the machine's outgoing connections split over groups of
    /// processes (a bar each, the free connections left to the checker last), the channel test's
    /// figures, and a graph of all connections over time.
    /// </summary>
    public class DiagramControl : XtraUserControl
    {
        private static readonly Color[] BarColors = { Color.SeaGreen, Color.SteelBlue, Color.DarkOrange, Color.MediumPurple, Color.IndianRed, Color.Goldenrod };
        private readonly LabelControl _lChannel = new LabelControl { Dock = DockStyle.Top, AutoSize = false, Height = 22 };
        private readonly Panel _bars = new Panel { Dock = DockStyle.Fill };
        private readonly MonitorControl _monitor = new MonitorControl { Dock = DockStyle.Bottom, Height = 94 };
        private List<ProcessConnections> _values = new List<ProcessConnections>();

        public DiagramControl()
        {
            _bars.Paint += Bars_Paint;
            _bars.Resize += delegate { _bars.Invalidate(); };
            Controls.Add(_bars);
            Controls.Add(_monitor);
            Controls.Add(_lChannel);
            Name = "DiagramControl";
            Size = new Size(491, 294);
        }

        /// <summary>
        /// Counts the connections again and redraws.
        /// </summary>
        public void RefreshDiagrams()
        {
            ConnectionChecker checker = GlobalManager.ConnChecker;
            checker.Update();
            ChannelState state = checker.State;
            lock (state)
            {
                _values = state.Values.Select(v => new ProcessConnections { Name = v.Name, CountConnections = v.CountConnections }).ToList();
            }
            int used = _values.Where(v => v.Name != "Free").Sum(v => v.CountConnections);
            _lChannel.Text = string.Format("{0}: {1}    {2}: {3}    {4}: {5}", ProxyChecker2StringResources.адрес, state.Address,
                ProxyChecker2StringResources.всего, state.AllChannels, ProxyChecker2StringResources.запущенные, used);
            _monitor.MaxDiagramValue = Math.Max(1, GlobalManager.PCSettings.MaxProxyCheckValue);
            _monitor.PutValue(used);
            _bars.Invalidate();
        }

        private void Bars_Paint(object sender, PaintEventArgs e)
        {
            List<ProcessConnections> values = _values;
            if (values.Count == 0)
                return;
            int max = Math.Max(1, values.Max(v => v.CountConnections));
            int rowHeight = Math.Min(28, Math.Max(14, (_bars.Height - 8) / values.Count));
            const int nameWidth = 140;
            int barWidth = Math.Max(10, _bars.Width - nameWidth - 70);
            for (int i = 0; i < values.Count; i++)
            {
                int top = 4 + i * rowHeight;
                TextRenderer.DrawText(e.Graphics, values[i].Name, Font, new Rectangle(4, top, nameWidth - 8, rowHeight), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                int width = barWidth * values[i].CountConnections / max;
                using (var brush = new SolidBrush(BarColors[i % BarColors.Length]))
                    e.Graphics.FillRectangle(brush, nameWidth, top + 3, width, rowHeight - 6);
                TextRenderer.DrawText(e.Graphics, values[i].CountConnections.ToString(), Font, new Point(nameWidth + width + 4, top + (rowHeight - Font.Height) / 2), ForeColor);
            }
        }
    }
}
