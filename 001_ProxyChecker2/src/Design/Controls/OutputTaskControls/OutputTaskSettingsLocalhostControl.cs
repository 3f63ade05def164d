using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Managers;
using ProxyChecker2.OutputTasks;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Controls.OutputTaskControls
{
    /// <summary>
    /// Panel that edits an OutputTaskLocalhost: the rule whose proxies the local web server gives
    /// at the task's address, how many, in which format. Applying a new rule moves the task to
    /// that rule's address.
    /// </summary>
    public class OutputTaskSettingsLocalhostControl : XtraUserControl, IOutputTaskSettingsControl
    {
        private OutputTaskLocalhost _task;
        private readonly TextEdit _name = new TextEdit();
        private readonly ComboBoxEdit _rule = new ComboBoxEdit();
        private readonly SpinEdit _count = new SpinEdit();
        private readonly TextEdit _format = new TextEdit();
        private readonly CheckEdit _isRemove = new CheckEdit();
        private readonly CheckEdit _isRandom = new CheckEdit();
        private readonly TextEdit _address = new TextEdit();
        private readonly ErrorProvider _errors = new ErrorProvider();

        public OutputTaskSettingsLocalhostControl()
        {
            _count.Properties.IsFloatValue = false;
            _count.Properties.MinValue = 0;
            _count.Properties.MaxValue = 1000000;
            _address.Properties.ReadOnly = true;
            _rule.Properties.Items.AddRange(GlobalManager.PostFilterManager.Filters.ConvertAll(rule => rule.Name));
            _rule.TextChanged += delegate { _address.Text = _task == null ? string.Empty : $"http://127.0.0.1:{GlobalManager.PCSettings.OutputTaskLocalhostPort}/{_rule.Text.Replace(' ', '_')}"; };

            TableLayoutPanel table = DialogLayout.CreateTable();
            DialogLayout.AddRow(table, ProxyChecker2StringResources.название04fe9b30_5969_4ba4_8399_b66d00f6037e, _name);
            DialogLayout.AddRow(table, ProxyChecker2StringResources.правило, _rule);
            DialogLayout.AddRow(table, ProxyChecker2StringResources.количествоe5b8a4bc_f52b_42d2_ae9a_174c8518ad6e, _count);
            DialogLayout.AddRow(table, ProxyChecker2StringResources.формат_записи, _format);
            DialogLayout.AddRow(table, ProxyChecker2StringResources.с_удалением, _isRemove);
            DialogLayout.AddRow(table, ProxyChecker2StringResources.произвольные, _isRandom);
            DialogLayout.AddRow(table, ProxyChecker2StringResources.адрес, _address);
            Controls.Add(table);
        }

        public bool IsNew { get; set; }

        public OutputTask Task
        {
            get { return _task; }
            set
            {
                _task = (OutputTaskLocalhost)value;
                _name.Text = _task.Name;
                _rule.Text = _task.RuleName;
                _count.Value = _task.CountOfProxies;
                _format.Text = _task.ProxyFormat;
                _isRemove.Checked = _task.IsRemoveAfterGet;
                _isRandom.Checked = _task.IsRandom;
            }
        }

        /// <summary>
        /// Writes the input into the task when the rule and format are given and the rule's
        /// address can be served; otherwise marks the fields and leaves the task as it was.
        /// </summary>
        public bool ApplyChanges()
        {
            if (_task == null)
                return false;
            _errors.Clear();
            bool isError = false;
            if (string.IsNullOrWhiteSpace(_rule.Text))
            {
                _errors.SetError(_rule, ProxyChecker2StringResources.правило_для_выбора_проксей_если_п);
                isError = true;
            }
            if (_format.Text == "")
            {
                _errors.SetError(_format, ProxyChecker2StringResources.формат_не_должен_быть_пустым);
                isError = true;
            }
            if (isError)
                return false;
            if (!(IsNew ? _task.Bind(_rule.Text) : _task.Rebind(_rule.Text)))
            {
                _errors.SetError(_rule, ProxyChecker2StringResources.адрес_не_доступен);
                return false;
            }
            _task.Name = _name.Text;
            _task.CountOfProxies = (int)_count.Value;
            _task.ProxyFormat = _format.Text;
            _task.IsRemoveAfterGet = _isRemove.Checked;
            _task.IsRandom = _isRandom.Checked;
            return true;
        }
    }
}
