using System;
using DevExpress.XtraEditors;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Filters;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Controls.FilterItemControls.Pre
{
    /// <summary>
    /// Panel of a filter against one of the program's address lists: the component has no
    /// options, the panel says what it does and whether the list could be read.
    /// </summary>
    public abstract class ListFilterSettings : FilterItemSettingsBase<FilterItem>
    {
        private readonly Func<bool> _isError;
        private readonly LabelControl _state = new LabelControl { AutoSize = true };

        protected ListFilterSettings(string description, Func<bool> isError) : base(description)
        {
            _isError = isError;
            DialogLayout.AddRow(Table, ProxyChecker2StringResources.статус_источника, _state);
        }

        public override void LoadSettingsFromItem()
        {
            _state.Text = _isError() ? ProxyChecker2StringResources.ошибка_чтения_файла : ProxyChecker2StringResources.ок;
        }

        public override bool SaveSettingsToItem()
        {
            return true;
        }
    }

    public class BlackListSettings : ListFilterSettings
    {
        public BlackListSettings() : base(ProxyChecker2StringResources.фильтровать_прокси_согласно_черно, () => GlobalManager.BlackIPList.IsError)
        {
        }
    }

    public class CloudflareListSettings : ListFilterSettings
    {
        public CloudflareListSettings() : base(ProxyChecker2StringResources.фильтровать_прокси_согласно_cloud, () => GlobalManager.CloudflareIPList.IsError)
        {
        }
    }

    public class CoDeenListSettings : ListFilterSettings
    {
        public CoDeenListSettings() : base(ProxyChecker2StringResources.фильтровать_прокси_согласно_codee, () => GlobalManager.CoDeenIPList.IsError)
        {
        }
    }
}
