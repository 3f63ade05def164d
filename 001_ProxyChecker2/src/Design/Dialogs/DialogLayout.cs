using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ProxyChecker2.Design.Dialogs
{
    /// <summary>
    /// The plain layout of the small dialogs: captions and editors in two columns, and the dialog
    /// buttons in a row at the bottom right.
    /// </summary>
    internal static class DialogLayout
    {
        public static TableLayoutPanel CreateTable()
        {
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1, AutoScroll = true, Padding = new Padding(8) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // An empty last row takes the height the rows leave, so they stay at the top.
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            return table;
        }

        /// <summary>
        /// Adds a row above the empty last one; a null caption lets the editor span both columns.
        /// </summary>
        public static void AddRow(TableLayoutPanel table, string caption, Control editor, SizeType sizeType = SizeType.AutoSize, float height = 0)
        {
            int row = table.RowCount - 1;
            table.RowStyles.Insert(row, new RowStyle(sizeType, height));
            table.RowCount++;
            if (sizeType == SizeType.Percent)
                table.RowStyles[table.RowStyles.Count - 1] = new RowStyle(SizeType.Absolute, 0);
            editor.Dock = DockStyle.Fill;
            if (caption == null)
            {
                table.Controls.Add(editor, 0, row);
                table.SetColumnSpan(editor, 2);
                return;
            }
            table.Controls.Add(new LabelControl { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left, Margin = new Padding(3, 6, 8, 3) }, 0, row);
            table.Controls.Add(editor, 1, row);
        }

        public static SimpleButton CreateButton(string text, DialogResult result)
        {
            return new SimpleButton { Text = text, DialogResult = result, Size = new Size(85, 25) };
        }

        /// <summary>
        /// Puts the buttons at the bottom of the form; the first is the Enter button, a Cancel one
        /// the Escape button.
        /// </summary>
        public static FlowLayoutPanel AddButtons(Form form, params Button[] buttons)
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36, Padding = new Padding(4) };
            for (int i = buttons.Length - 1; i >= 0; i--)
                panel.Controls.Add(buttons[i]);
            form.Controls.Add(panel);
            if (buttons.Length > 0)
                form.AcceptButton = buttons[0];
            foreach (Button button in buttons)
            {
                if (button.DialogResult == DialogResult.Cancel)
                    form.CancelButton = button;
            }
            return panel;
        }
    }
}
