using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Filters;

namespace ProxyChecker2.Design.Controls.FilterItemControls
{
    /// <summary>
    /// Common part of the settings panels written in code: the component's description over its
    /// editors, error marks, and loading from the item when the panel is first shown.
    /// </summary>
    public abstract class FilterItemSettingsBase<TItem> : XtraUserControl, IFilterItemSettings where TItem : FilterItem
    {
        protected readonly TableLayoutPanel Table = DialogLayout.CreateTable();
        protected readonly ErrorProvider Errors = new ErrorProvider();

        protected FilterItemSettingsBase(string description)
        {
            var label = new LabelControl { Text = description, AutoSize = true, MaximumSize = new Size(280, 0), Padding = new Padding(3) };
            label.Appearance.ForeColor = Color.FromArgb(64, 64, 64);
            DialogLayout.AddRow(Table, null, label);
            Controls.Add(Table);
            Size = new Size(290, 220);
            Load += delegate { LoadSettingsFromItem(); };
        }

        protected TItem Item { get; private set; }

        public FilterItem ParentFilterItem
        {
            get { return Item; }
            set { Item = (TItem)value; }
        }

        public abstract void LoadSettingsFromItem();

        public abstract bool SaveSettingsToItem();

        public void ClearErrors()
        {
            Errors.Clear();
        }

        /// <summary>
        /// Two radio buttons "allow" / "deny" in one row.
        /// </summary>
        protected static FlowLayoutPanel CreateChoice(RadioButton allow, RadioButton deny)
        {
            allow.AutoSize = deny.AutoSize = true;
            var panel = new FlowLayoutPanel { AutoSize = true };
            panel.Controls.Add(allow);
            panel.Controls.Add(deny);
            return panel;
        }
    }
}
