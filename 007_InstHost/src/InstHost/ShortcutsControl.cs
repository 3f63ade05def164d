using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using InstInterface;

namespace InstHost
{
    /// <summary>
    /// The wizard's shortcuts page: the installed product's shortcuts, each with a check box; on
    /// Next the checked ones are created and registered with the product's files, so that the
    /// uninstall removes them.
    /// </summary>
    public class ShortcutsControl : XtraUserControl
    {
        private LabelControl headerLabel;
        private CheckedListBoxControl shortcutsList;

        public ShortcutsControl()
        {
            InitializeComponent();
        }

        public string Header
        {
            get { return headerLabel.Text; }
            set { headerLabel.Text = value; }
        }

        /// <summary>The processor the shortcuts are created for; the product's own when none is set.</summary>
        public IProductInstallInstructionProcessor InstructionProcessor { get; set; }

        public IProductInstallInstruction InstalledProduct { get; set; }

        /// <summary>Lists the installed product's shortcuts, all checked.</summary>
        public void ShowShortcuts()
        {
            shortcutsList.Items.Clear();
            if (InstalledProduct == null)
                return;
            foreach (ProductShortcut shortcut in InstalledProduct.ProductShortcuts)
                shortcutsList.Items.Add(new CheckedListBoxItem(shortcut, string.Format("{0} ({1})", shortcut.Name, shortcut.Destination), CheckState.Checked, true));
        }

        public void CreateSelectedShortcuts()
        {
            if (InstalledProduct == null)
                return;
            var selected = new List<ProductShortcut>();
            foreach (CheckedListBoxItem item in shortcutsList.CheckedItems)
                selected.Add((ProductShortcut)item.Value);
            ProductShortcut.CreateShortcuts(InstalledProduct, InstructionProcessor ?? InstalledProduct.InstructionProcessor, selected);
        }

        private void InitializeComponent()
        {
            headerLabel = new LabelControl();
            shortcutsList = new CheckedListBoxControl();
            SuspendLayout();
            headerLabel.AutoSizeMode = LabelAutoSizeMode.Vertical;
            headerLabel.Dock = DockStyle.Top;
            headerLabel.Name = "headerLabel";
            headerLabel.Padding = new Padding(0, 10, 0, 10);
            headerLabel.Size = new System.Drawing.Size(514, 33);
            shortcutsList.Dock = DockStyle.Fill;
            shortcutsList.Name = "shortcutsList";
            Controls.Add(shortcutsList);
            Controls.Add(headerLabel);
            Name = "ShortcutsControl";
            Size = new System.Drawing.Size(514, 240);
            ResumeLayout(false);
        }
    }
}
