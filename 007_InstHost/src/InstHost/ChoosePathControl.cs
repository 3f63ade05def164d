using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace InstHost
{
    /// <summary>
    /// The wizard's folder page: the folder the products are installed under, typed or picked.
    /// The wizard checks it on Next (a DOS path, free space, a writable folder).
    /// </summary>
    public class ChoosePathControl : XtraUserControl
    {
        private LabelControl headerLabel;
        private ButtonEdit pathEdit;

        public ChoosePathControl()
        {
            InitializeComponent();
            pathEdit.Text = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        }

        /// <summary>The folder as the user left it.</summary>
        public string UserSelectedInstallPath
        {
            get { return pathEdit.Text.Trim(); }
        }

        private void pathEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = UserSelectedInstallPath })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    pathEdit.Text = dialog.SelectedPath;
            }
        }

        private void InitializeComponent()
        {
            headerLabel = new LabelControl();
            pathEdit = new ButtonEdit();
            SuspendLayout();
            headerLabel.AutoSizeMode = LabelAutoSizeMode.Vertical;
            headerLabel.Location = new System.Drawing.Point(20, 20);
            headerLabel.Name = "headerLabel";
            headerLabel.Size = new System.Drawing.Size(480, 13);
            headerLabel.Text = "Install to the folder:";
            pathEdit.Location = new System.Drawing.Point(20, 45);
            pathEdit.Name = "pathEdit";
            pathEdit.Properties.Buttons.Add(new EditorButton(ButtonPredefines.Ellipsis));
            pathEdit.Size = new System.Drawing.Size(480, 20);
            pathEdit.ButtonClick += pathEdit_ButtonClick;
            Controls.Add(pathEdit);
            Controls.Add(headerLabel);
            Name = "ChoosePathControl";
            Size = new System.Drawing.Size(534, 240);
            ResumeLayout(false);
        }
    }
}
