using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Filters.Post;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Controls.FilterItemControls.Post
{
    /// <summary>
    /// Settings panel for LatencyFilterItem: the largest answer delay, in seconds.
    /// </summary>
    public class LatencySettings : FilterItemSettingsBase<LatencyFilterItem>
    {
        private readonly SpinEdit _maxLatency = new SpinEdit();

        public LatencySettings() : base(ProxyChecker2StringResources.фильтр_по_максимальной_задержке_п)
        {
            _maxLatency.Properties.IsFloatValue = false;
            _maxLatency.Properties.MinValue = 1;
            _maxLatency.Properties.MaxValue = 3600;
            DialogLayout.AddRow(Table, ProxyChecker2StringResources.макс_задержка + ", " + ProxyChecker2StringResources.сек, _maxLatency);
        }

        public override void LoadSettingsFromItem()
        {
            _maxLatency.EditValue = Item.MaxLatency;
        }

        public override bool SaveSettingsToItem()
        {
            Item.MaxLatency = (int)_maxLatency.Value;
            return true;
        }
    }

    /// <summary>
    /// Settings panel for ProxySpeedFilterItem: the least download speed, in KB/s.
    /// </summary>
    public class ProxySpeedSettings : FilterItemSettingsBase<ProxySpeedFilterItem>
    {
        private readonly SpinEdit _minSpeed = new SpinEdit();

        public ProxySpeedSettings() : base(ProxyChecker2StringResources.фильтр_по_минимальной_скорости_пр)
        {
            _minSpeed.Properties.IsFloatValue = false;
            _minSpeed.Properties.MinValue = 0;
            _minSpeed.Properties.MaxValue = 1000000;
            DialogLayout.AddRow(Table, ProxyChecker2StringResources.мин_скорость + ", " + ProxyChecker2StringResources._кбс.Trim(), _minSpeed);
        }

        public override void LoadSettingsFromItem()
        {
            _minSpeed.EditValue = Item.MinProxySpeed;
        }

        public override bool SaveSettingsToItem()
        {
            Item.MinProxySpeed = (int)_minSpeed.Value;
            return true;
        }
    }

    /// <summary>
    /// Settings panel for DnsblFilterItem: whether proxies listed in the DNSBL bases pass, and
    /// whether a proxy not checked against them counts as listed.
    /// </summary>
    public class DnsblSettings : FilterItemSettingsBase<DnsblFilterItem>
    {
        private readonly RadioButton _allow = new RadioButton { Text = ProxyChecker2StringResources.разрешить };
        private readonly RadioButton _deny = new RadioButton { Text = ProxyChecker2StringResources.запретить };
        private readonly CheckEdit _uncheckedIsBlock = new CheckEdit();

        public DnsblSettings() : base(ProxyChecker2StringResources.проверять_на_наличие_в_чрных_спис)
        {
            _uncheckedIsBlock.Properties.Caption = "Непроверенный прокси считать внесённым в список";
            DialogLayout.AddRow(Table, null, CreateChoice(_allow, _deny));
            DialogLayout.AddRow(Table, null, _uncheckedIsBlock);
        }

        public override void LoadSettingsFromItem()
        {
            _allow.Checked = Item.RuleForDnsbl;
            _deny.Checked = !Item.RuleForDnsbl;
            _uncheckedIsBlock.Checked = Item.UncheckedIsBlock;
        }

        public override bool SaveSettingsToItem()
        {
            Item.RuleForDnsbl = _allow.Checked;
            Item.UncheckedIsBlock = _uncheckedIsBlock.Checked;
            return true;
        }
    }
}
