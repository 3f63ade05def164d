using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Controls
{
    /// <summary>
    /// The main settings of the checker, on the "settings" backstage. Init shows the stored
    /// settings; from then on every change is written to them at once.
    /// </summary>
    public class ProxyCheckerSettingsControl : XtraUserControl
    {
        private readonly MemoEdit _checkServers = new MemoEdit { Height = 90 };
        private readonly SpinEdit _countPerProcessor = new SpinEdit();
        private readonly SpinEdit _resourcesAutoStop = new SpinEdit();
        private readonly SpinEdit _proxiesAutoStop = new SpinEdit();
        private readonly SpinEdit _proxiesToCheckAutoStop = new SpinEdit();
        private readonly CheckEdit _deleteNonAnonimous = new CheckEdit();
        private readonly CheckEdit _deleteAfterExit = new CheckEdit();
        private readonly CheckEdit _logAutoSearch = new CheckEdit();
        private readonly CheckEdit _useDotNet = new CheckEdit();
        private bool _isInitialized;
        private bool _isSubscribed;

        public ProxyCheckerSettingsControl()
        {
            _countPerProcessor.Properties.IsFloatValue = false;
            _countPerProcessor.Properties.MinValue = 30;
            _countPerProcessor.Properties.MaxValue = 1000;
            foreach (SpinEdit spin in new[] { _resourcesAutoStop, _proxiesAutoStop, _proxiesToCheckAutoStop })
            {
                spin.Properties.IsFloatValue = false;
                spin.Properties.MinValue = 0;
                spin.Properties.MaxValue = int.MaxValue;
            }
            _deleteNonAnonimous.Properties.Caption = "Удалять неанонимные прокси";
            _deleteAfterExit.Properties.Caption = "Удалять прокси при выходе из программы";
            _logAutoSearch.Properties.Caption = "Записывать журнал автопоиска";
            _useDotNet.Properties.Caption = "Проверять процессом CheckingProcessorDotNet";

            TableLayoutPanel table = DialogLayout.CreateTable();
            DialogLayout.AddRow(table, ProxyChecker2StringResources.адрес_сервера, _checkServers);
            DialogLayout.AddRow(table, "Прокси на процесс проверки", _countPerProcessor);
            DialogLayout.AddRow(table, ProxyChecker2StringResources.автопоиск + ": источников не больше", _resourcesAutoStop);
            DialogLayout.AddRow(table, ProxyChecker2StringResources.автопоиск + ": прокси не больше", _proxiesAutoStop);
            DialogLayout.AddRow(table, ProxyChecker2StringResources.автопоиск + ": непроверенных прокси не больше", _proxiesToCheckAutoStop);
            DialogLayout.AddRow(table, null, _deleteNonAnonimous);
            DialogLayout.AddRow(table, null, _deleteAfterExit);
            DialogLayout.AddRow(table, null, _logAutoSearch);
            DialogLayout.AddRow(table, null, _useDotNet);
            Controls.Add(table);
            Name = "ProxyCheckerSettingsControl";
            Size = new Size(489, 520);
        }

        /// <summary>
        /// The check script addresses, one a line (lines joined by "\r\n" as the settings store
        /// them, whatever line breaks the platform's text box uses).
        /// </summary>
        public string CheckServerAddressList
        {
            get { return string.Join("\r\n", _checkServers.Lines); }
            set { _checkServers.Text = value; }
        }

        public int CountPerCheckingProcessor
        {
            get { return (int)_countPerProcessor.Value; }
            set { _countPerProcessor.EditValue = value; }
        }

        public int CountResourcesAutoStop
        {
            get { return (int)_resourcesAutoStop.Value; }
            set { _resourcesAutoStop.EditValue = value; }
        }

        public int CountProxiesAutoStop
        {
            get { return (int)_proxiesAutoStop.Value; }
            set { _proxiesAutoStop.EditValue = value; }
        }

        public int CountProxiesToCheckAutoStop
        {
            get { return (int)_proxiesToCheckAutoStop.Value; }
            set { _proxiesToCheckAutoStop.EditValue = value; }
        }

        public bool IsDeleteNonAnonimousProxy
        {
            get { return _deleteNonAnonimous.Checked; }
            set { _deleteNonAnonimous.Checked = value; }
        }

        public bool IsDeleteProxiesAfterExit
        {
            get { return _deleteAfterExit.Checked; }
            set { _deleteAfterExit.Checked = value; }
        }

        public bool IsLogAutoSearch
        {
            get { return _logAutoSearch.Checked; }
            set { _logAutoSearch.Checked = value; }
        }

        public bool UseCheckingProcessorDotNet
        {
            get { return _useDotNet.Checked; }
            set { _useDotNet.Checked = value; }
        }

        /// <summary>
        /// Shows the stored settings and, the first time, starts writing changes to them.
        /// </summary>
        public void Init()
        {
            ProxyChecker2.Configuration.ProxyCheckerSettings settings = GlobalManager.PCSettings;
            _isInitialized = false;
            CheckServerAddressList = settings.CheckServerAddressList;
            CountPerCheckingProcessor = settings.MaxCheckProcCount;
            CountResourcesAutoStop = settings.CountResourcesAutoStop;
            CountProxiesAutoStop = settings.CountProxiesAutoStop;
            CountProxiesToCheckAutoStop = settings.CountProxiesToCheckAutoStop;
            IsDeleteNonAnonimousProxy = settings.IsDeleteNonAnonimousProxy;
            IsDeleteProxiesAfterExit = settings.IsDeleteProxiesAfterExit;
            IsLogAutoSearch = settings.IsLogAutoSearch;
            UseCheckingProcessorDotNet = settings.UseDotNet;
            if (!_isSubscribed)
            {
                _isSubscribed = true;
                _checkServers.Leave += delegate { Write(() => settings.CheckServerAddressList = CheckServerAddressList); };
                _countPerProcessor.ValueChanged += delegate { Write(() => { settings.MaxCheckProcCount = CountPerCheckingProcessor; settings.FixMaxCheckProcValue(); }); };
                _resourcesAutoStop.ValueChanged += delegate { Write(() => settings.CountResourcesAutoStop = CountResourcesAutoStop); };
                _proxiesAutoStop.ValueChanged += delegate { Write(() => settings.CountProxiesAutoStop = CountProxiesAutoStop); };
                _proxiesToCheckAutoStop.ValueChanged += delegate { Write(() => settings.CountProxiesToCheckAutoStop = CountProxiesToCheckAutoStop); };
                _deleteNonAnonimous.CheckedChanged += delegate { Write(() => settings.IsDeleteNonAnonimousProxy = IsDeleteNonAnonimousProxy); };
                _deleteAfterExit.CheckedChanged += delegate { Write(() => settings.IsDeleteProxiesAfterExit = IsDeleteProxiesAfterExit); };
                _logAutoSearch.CheckedChanged += delegate { Write(() => settings.IsLogAutoSearch = IsLogAutoSearch); };
                _useDotNet.CheckedChanged += delegate { Write(() => { settings.UseDotNet = UseCheckingProcessorDotNet; settings.FixMaxCheckProcValue(); }); };
            }
            _isInitialized = true;
        }

        private void Write(Action write)
        {
            if (_isInitialized)
                write();
        }
    }
}
