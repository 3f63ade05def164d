using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonTypes;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Wizards
{
    /// <summary>
    /// The helper that adds proxy sources in three steps: the kind of proxies, then either the
    /// sources' addresses (one a line) or a pasted proxy list, then whether to edit the new
    /// sources' settings at once. The results are read after ShowWizard when IsOK.
    /// </summary>
    public class WzAddResources : XtraForm
    {
        private static readonly string[] AllowedSchemes = { Uri.UriSchemeHttp, Uri.UriSchemeHttps, Uri.UriSchemeFtp, Uri.UriSchemeFile };
        private readonly MyWizardControl _wizard = new MyWizardControl { Dock = DockStyle.Fill };
        private readonly RadioButton _rbPublic = new RadioButton { Text = "Публичные (бесплатные) прокси", AutoSize = true, Checked = true };
        private readonly RadioButton _rbPrivate = new RadioButton { Text = "Приватные (купленные) прокси", AutoSize = true };
        private readonly RadioButton _rbUris = new RadioButton { Text = ProxyChecker2StringResources.адрес_или_путь_к_источнику, AutoSize = true, Checked = true };
        private readonly RadioButton _rbText = new RadioButton { Text = ProxyChecker2StringResources.добавить_прокси_в_программу, AutoSize = true };
        private readonly MemoEdit _memo = new MemoEdit { Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both, WordWrap = false };
        private readonly CheckEdit _ceEditNow = new CheckEdit { AutoSize = true };

        public WzAddResources()
        {
            Text = ProxyChecker2StringResources.источник_прокси;
            ClientSize = new Size(600, 440);
            StartPosition = FormStartPosition.CenterParent;
            _ceEditNow.Properties.AutoWidth = true;
            _ceEditNow.Properties.Caption = ProxyChecker2StringResources.настройки_источника + ": " + ProxyChecker2StringResources.редактировать.ToLower();

            var typePage = new WelcomeWizardPage { Text = ProxyChecker2StringResources.тип_прокси, IntroductionText = ProxyChecker2StringResources.выберите_желаемые_типы_прокси };
            typePage.Controls.Add(CreateColumn(_rbPublic, _rbPrivate));
            var sourcesPage = new WizardPage { Text = ProxyChecker2StringResources.источники };
            sourcesPage.Controls.Add(_memo);
            sourcesPage.Controls.Add(CreateColumn(_rbUris, _rbText));
            var completionPage = new CompletionWizardPage { Text = ProxyChecker2StringResources.настройки_источника };
            completionPage.Controls.Add(CreateColumn(_ceEditNow));

            ((ISupportInitialize)_wizard).BeginInit();
            _wizard.Pages.AddRange(new BaseWizardPage[] { typePage, sourcesPage, completionPage });
            _wizard.SelectedPageChanging += Wizard_SelectedPageChanging;
            _wizard.FinishClick += delegate { IsOK = true; };
            ((ISupportInitialize)_wizard).EndInit();
            Controls.Add(_wizard);
        }

        public bool IsOK { get; private set; }

        /// <summary>
        /// The sources' addresses given, or none when a proxy list was pasted.
        /// </summary>
        public List<Uri> WizardResults { get; private set; } = new List<Uri>();

        /// <summary>
        /// The pasted proxy list, or null when addresses were given.
        /// </summary>
        public string TextResults { get; private set; }

        public ProvidedProxyTypeEnum ProvidedProxyType => _rbPrivate.Checked ? ProvidedProxyTypeEnum.PrivateProxy : ProvidedProxyTypeEnum.PublicProxy;

        public bool IsEditNow => _ceEditNow.Checked;

        public void ShowWizard()
        {
            IsOK = false;
            ShowDialog();
        }

        /// <summary>
        /// Leaving the sources page forward takes its input; an empty input or a line that is no
        /// address keeps the page open.
        /// </summary>
        private void Wizard_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            if (e.Direction != Direction.Forward || !(e.PrevPage is WizardPage))
                return;
            List<string> lines = _memo.Lines.Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
            if (lines.Count == 0)
            {
                XtraMessageBox.Show(this, ProxyChecker2StringResources.введите_адрес_источника, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
                return;
            }
            if (_rbText.Checked)
            {
                WizardResults = new List<Uri>();
                TextResults = string.Join(Environment.NewLine, lines);
                return;
            }
            var uris = new List<Uri>();
            foreach (string line in lines)
            {
                string address = line.Contains("://") || line.StartsWith("/") || line.Contains(":\\") ? line : "http://" + line;
                if (!Uri.TryCreate(address, UriKind.Absolute, out Uri uri) || !AllowedSchemes.Contains(uri.Scheme))
                {
                    XtraMessageBox.Show(this, ProxyChecker2StringResources.некорректный_адрес_источника + ": " + line, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                    return;
                }
                uris.Add(uri);
            }
            WizardResults = uris;
            TextResults = null;
        }

        private static FlowLayoutPanel CreateColumn(params Control[] controls)
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.TopDown, Padding = new Padding(12) };
            panel.Controls.AddRange(controls);
            return panel;
        }
    }
}
