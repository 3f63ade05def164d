using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Dialogs
{
    /// <summary>
    /// Help on the fields of a parsing structure (ConfigRegExpsDialog).
    /// </summary>
    public class ConfigRegExpsDialogHelp : XtraForm
    {
        public ConfigRegExpsDialogHelp()
        {
            Text = ProxyChecker2StringResources.справка_по_полям_структур;
            ClientSize = new Size(560, 340);
            StartPosition = FormStartPosition.CenterParent;
            string text =
                ProxyChecker2StringResources.название04fe9b30_5969_4ba4_8399_b66d00f6037e + " — имя структуры, по нему её выбирают в настройках источника.\r\n\r\n" +
                ProxyChecker2StringResources.строка_proxy + " — регулярное выражение, которое находит в тексте страницы каждый прокси. " +
                "Его именованные группы Host, Port, Login и Pass дают части прокси.\r\n\r\n" +
                ProxyChecker2StringResources.строка_ip + ", " + ProxyChecker2StringResources.строка_port + ", " +
                ProxyChecker2StringResources.строка_login + ", " + ProxyChecker2StringResources.строка_pass +
                " — выражения, которые берут адрес, порт, логин и пароль из найденной строки, если в первом выражении нет таких групп.\r\n\r\n" +
                "Второе выражение прокси пробуется на том же тексте после первого.";
            var memo = new MemoEdit { Dock = DockStyle.Fill, Text = text };
            memo.Properties.ReadOnly = true;
            Controls.Add(memo);
            DialogLayout.AddButtons(this, DialogLayout.CreateButton(ProxyChecker2StringResources.закрыть, DialogResult.Cancel));
        }
    }
}
