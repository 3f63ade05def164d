using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CommonTypes;
using DevExpress.XtraEditors;
using Global.ZenvalorExtensions;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Dialogs
{
    /// <summary>
    /// Edits a "check on any URL" rule: its label, the page requested through the proxy ("{proxy}"
    /// stands for the proxy's address), and what the page must (or must not) hold. Test requests
    /// the page as a worker would, within Timeout, optionally through a given proxy.
    /// </summary>
    public class EditCheckAnyUrlRuleForm : XtraForm
    {
        private const string ProxyAddressToken = "{proxy}";
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(15);
        private static readonly CheckRuleType[] Types = { CheckRuleType.FirstRequestExists, CheckRuleType.FirstRequestNotExists, CheckRuleType.AnyFirstRequest };
        private static readonly string[] TypeNames = { "Страница содержит значение", "Страница не содержит значение", "Страница совпадает с регулярным выражением" };

        private readonly TextEdit _label = new TextEdit();
        private readonly TextEdit _url = new TextEdit();
        private readonly ComboBox _type = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextEdit _value = new TextEdit();
        private readonly TextEdit _testProxy = new TextEdit();
        private readonly LabelControl _testResult = new LabelControl { AutoSize = true };
        private readonly ErrorProvider _errors = new ErrorProvider();

        public EditCheckAnyUrlRuleForm() : this(new CheckRuleData { Type = CheckRuleType.FirstRequestExists })
        {
        }

        public EditCheckAnyUrlRuleForm(CheckRuleData data)
        {
            Data = (CheckRuleData)data.Clone();
            Text = ProxyChecker2StringResources.проверка_на_любой_url;
            ClientSize = new Size(560, 250);
            StartPosition = FormStartPosition.CenterParent;
            _type.Items.AddRange(TypeNames);

            TableLayoutPanel table = DialogLayout.CreateTable();
            DialogLayout.AddRow(table, ProxyChecker2StringResources.название, _label);
            DialogLayout.AddRow(table, ProxyChecker2StringResources.адрес, _url);
            DialogLayout.AddRow(table, ProxyChecker2StringResources.тип, _type);
            DialogLayout.AddRow(table, ProxyChecker2StringResources.значение, _value);
            var testButton = new SimpleButton { Text = ProxyChecker2StringResources.проверка_правила, AutoSize = true };
            testButton.Click += TestButton_Click;
            DialogLayout.AddRow(table, "Прокси для теста (ip:port)", _testProxy);
            DialogLayout.AddRow(table, null, testButton);
            DialogLayout.AddRow(table, null, _testResult);
            Controls.Add(table);

            _label.Text = Data.Label;
            _url.Text = Data.Url;
            _type.SelectedIndex = Math.Max(0, Array.IndexOf(Types, Data.Type));
            _value.Text = Data.Value;

            SimpleButton ok = DialogLayout.CreateButton(ProxyChecker2StringResources.ок, DialogResult.None);
            ok.Click += delegate
            {
                if (ValidateInput())
                {
                    Data.Label = _label.Text.Trim();
                    Data.Url = _url.Text.Trim();
                    Data.Type = Types[_type.SelectedIndex];
                    Data.Value = _value.Text;
                    DialogResult = DialogResult.OK;
                }
            };
            DialogLayout.AddButtons(this, ok, DialogLayout.CreateButton(ProxyChecker2StringResources.отмена, DialogResult.Cancel));
        }

        /// <summary>
        /// The rule edited; after OK it holds the input (the Id is kept).
        /// </summary>
        public CheckRuleData Data { get; }

        /// <summary>
        /// The check timeout of the resource; null (undetermined) tests with 15 s.
        /// </summary>
        public TimeSpan? Timeout { get; set; }

        private bool ValidateInput()
        {
            _errors.Clear();
            bool isValid = true;
            if (string.IsNullOrWhiteSpace(_label.Text))
            {
                _errors.SetError(_label, ProxyChecker2StringResources.название_не_должно_быть_пустым);
                isValid = false;
            }
            string url = _url.Text.Trim().Replace(ProxyAddressToken, "127.0.0.1");
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
            {
                _errors.SetError(_url, ProxyChecker2StringResources.введите_корректный_адрес);
                isValid = false;
            }
            if (_value.Text.Length == 0)
            {
                _errors.SetError(_value, ProxyChecker2StringResources.некорректное_значение);
                isValid = false;
            }
            else if (Types[_type.SelectedIndex] == CheckRuleType.AnyFirstRequest)
            {
                try
                {
                    new Regex(_value.Text);
                }
                catch (ArgumentException)
                {
                    _errors.SetError(_value, ProxyChecker2StringResources.некорректное_значение);
                    isValid = false;
                }
            }
            return isValid;
        }

        /// <summary>
        /// Runs on a thread of its own (the pool may be busy with the checker's work) and shows the
        /// verdict when it comes.
        /// </summary>
        private void TestButton_Click(object sender, EventArgs e)
        {
            if (!ValidateInput())
                return;
            string proxy = _testProxy.Text.Trim();
            string url = _url.Text.Trim().Replace(ProxyAddressToken, proxy);
            string value = _value.Text.Replace(ProxyAddressToken, proxy);
            CheckRuleType type = Types[_type.SelectedIndex];
            TimeSpan timeout = Timeout ?? DefaultTimeout;
            _testResult.Text = ProxyChecker2StringResources.подождите;
            new Thread(() =>
            {
                string result;
                try
                {
                    result = ProxyChecker2StringResources.результат_теста + ": " +
                             (IsMatched(url, proxy, type, value, timeout) ? ProxyChecker2StringResources.да : ProxyChecker2StringResources.нет);
                }
                catch (Exception ex)
                {
                    result = ProxyChecker2StringResources.ошибка + ": " + ex.Message;
                }
                this.InvokeSelf(() => _testResult.Text = result);
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The worker's verdict: the page must answer 200 and its text hold (or not hold, or match)
        /// the value.
        /// </summary>
        private static bool IsMatched(string url, string proxy, CheckRuleType type, string value, TimeSpan timeout)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = request.ReadWriteTimeout = (int)timeout.TotalMilliseconds;
            request.Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy("http://" + proxy);
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                        return false;
                    string text = reader.ReadToEnd();
                    switch (type)
                    {
                        case CheckRuleType.FirstRequestExists:
                            return text.Contains(value);
                        case CheckRuleType.FirstRequestNotExists:
                            return !text.Contains(value);
                        default:
                            return Regex.IsMatch(text, value);
                    }
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                return false;
            }
        }
    }
}
