using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Dialogs
{
    /// <summary>
    /// Asks which kind of output task to create: a file on disk, the local web server or an FTP
    /// server. SelectedType stays None when the dialog is closed without a choice.
    /// </summary>
    public class OutputTaskSelectorDialog : XtraForm
    {
        public enum SelectedTypeEnum
        {
            None,
            HDD,
            Localhost,
            FTP
        }

        public OutputTaskSelectorDialog()
        {
            Text = "Новая задача выдачи";
            ClientSize = new Size(420, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(12) };
            panel.Controls.Add(CreateTypeButton("Файл на диске", Resources.OutputControl_HardDisc, SelectedTypeEnum.HDD));
            panel.Controls.Add(CreateTypeButton("Localhost", Resources.OutputControl_Localhost, SelectedTypeEnum.Localhost));
            panel.Controls.Add(CreateTypeButton("FTP", Resources.OutputControl_Ftp, SelectedTypeEnum.FTP));
            Controls.Add(panel);
            DialogLayout.AddButtons(this, DialogLayout.CreateButton(ProxyChecker2StringResources.отмена, DialogResult.Cancel));
        }

        public SelectedTypeEnum SelectedType { get; private set; } = SelectedTypeEnum.None;

        private SimpleButton CreateTypeButton(string text, Image image, SelectedTypeEnum type)
        {
            var button = new SimpleButton { Text = text, Size = new Size(120, 80), ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter };
            button.ImageOptions.Image = image;
            button.Click += delegate
            {
                SelectedType = type;
                DialogResult = DialogResult.OK;
            };
            return button;
        }
    }
}
