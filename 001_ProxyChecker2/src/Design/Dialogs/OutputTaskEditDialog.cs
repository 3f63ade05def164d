using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Design.Controls.OutputTaskControls;
using ProxyChecker2.Managers;
using ProxyChecker2.OutputTasks;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Dialogs
{
    /// <summary>
    /// Edits an output task in the settings control of its kind. OK keeps the dialog open while
    /// the control rejects the input; a new task is added to the provider's tasks once accepted.
    /// </summary>
    public class OutputTaskEditDialog : XtraForm
    {
        private IOutputTaskSettingsControl _settingsControl;

        public OutputTaskEditDialog()
        {
            ClientSize = new Size(560, 460);
            StartPosition = FormStartPosition.CenterParent;
            SimpleButton ok = DialogLayout.CreateButton(ProxyChecker2StringResources.ок, DialogResult.None);
            ok.Click += delegate
            {
                if (_settingsControl != null && _settingsControl.ApplyChanges())
                    DialogResult = DialogResult.OK;
            };
            DialogLayout.AddButtons(this, ok, DialogLayout.CreateButton(ProxyChecker2StringResources.отмена, DialogResult.Cancel));
        }

        public DialogResult ShowForm(bool isNew, OutputTask task)
        {
            _settingsControl = task.GetSettingsControl();
            _settingsControl.IsNew = isNew;
            var control = (Control)_settingsControl;
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
            control.BringToFront();
            Text = string.IsNullOrEmpty(task.Name) ? ProxyChecker2StringResources.редактировать : task.Name;

            DialogResult result = ShowDialog();
            if (result == DialogResult.OK && isNew)
            {
                lock (GlobalManager.ProxiesProvider.Tasks)
                {
                    GlobalManager.ProxiesProvider.Tasks.Add(task);
                }
            }
            Controls.Remove(control);
            control.Dispose();
            return result;
        }
    }
}
