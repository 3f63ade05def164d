using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using CommonTypes;
using ProxyChecker2.ProxyResources;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Filters.Post;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Controls.FilterItemControls.Post
{
    /// <summary>
    /// Settings panel for CountryFilterItem: the countries ("US United States" ...) whose proxies
    /// are allowed or denied.
    /// </summary>
    public class CountrySettings : FilterItemSettingsBase<CountryFilterItem>
    {
        private readonly RadioButton _allow = new RadioButton { Text = ProxyChecker2StringResources.разрешить };
        private readonly RadioButton _deny = new RadioButton { Text = ProxyChecker2StringResources.запретить };
        private readonly CheckedListBox _countries = new CheckedListBox { CheckOnClick = true, Height = 220 };

        public CountrySettings() : base(ProxyChecker2StringResources.задает_ограничения_на_местораспол)
        {
            DialogLayout.AddRow(Table, null, CreateChoice(_allow, _deny));
            DialogLayout.AddRow(Table, null, _countries, SizeType.Percent, 100);
            Size = new System.Drawing.Size(300, 330);
        }

        /// <summary>
        /// Every country the system knows, as "code name".
        /// </summary>
        private static IEnumerable<string> AllCountries()
        {
            return CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(culture =>
                {
                    try { return new RegionInfo(culture.Name); }
                    catch (ArgumentException) { return null; }
                })
                .Where(region => region != null && region.TwoLetterISORegionName.Length == 2)
                .Select(region => region.TwoLetterISORegionName + " " + region.EnglishName)
                .Distinct()
                .OrderBy(name => name, StringComparer.Ordinal);
        }

        public override void LoadSettingsFromItem()
        {
            _allow.Checked = Item.RuleForCountries;
            _deny.Checked = !Item.RuleForCountries;
            _countries.Items.Clear();
            foreach (string country in Item.Countries.Union(AllCountries()))
                _countries.Items.Add(country, Item.Countries.Contains(country));
        }

        public override bool SaveSettingsToItem()
        {
            Item.RuleForCountries = _allow.Checked;
            Item.Countries = _countries.CheckedItems.Cast<string>().ToList();
            return true;
        }
    }

    /// <summary>
    /// Settings panel for LabelFilterItem: the source labels whose proxies pass (none ticked:
    /// any labelled source).
    /// </summary>
    public class LabelSettings : FilterItemSettingsBase<LabelFilterItem>
    {
        private readonly CheckedListBox _labels = new CheckedListBox { CheckOnClick = true, Height = 180 };

        public LabelSettings() : base(ProxyChecker2StringResources.выбор_проксей_по_меткам)
        {
            DialogLayout.AddRow(Table, null, _labels, SizeType.Percent, 100);
            Size = new System.Drawing.Size(300, 260);
        }

        public override void LoadSettingsFromItem()
        {
            var known = new List<string>();
            List<Resource> resources;
            lock (GlobalManager.RQManager.Resources)
                resources = new List<Resource>(GlobalManager.RQManager.Resources);
            foreach (Resource resource in resources)
            {
                lock (resource)
                {
                    if (resource.Labels != null)
                        known.AddRange(resource.Labels);
                }
            }
            _labels.Items.Clear();
            foreach (string label in Item.Labels.Union(known.Distinct().OrderBy(l => l)))
                _labels.Items.Add(label, Item.Labels.Contains(label));
        }

        public override bool SaveSettingsToItem()
        {
            Item.Labels = _labels.CheckedItems.Cast<string>().ToList();
            return true;
        }
    }

    /// <summary>
    /// Settings panel for AnyUrlFilterItem: the user's URL check rules a proxy must have passed
    /// (allow) or must not have passed all of (deny).
    /// </summary>
    public class AnyUrlSettings : FilterItemSettingsBase<AnyUrlFilterItem>
    {
        private readonly RadioButton _allow = new RadioButton { Text = ProxyChecker2StringResources.разрешить };
        private readonly RadioButton _deny = new RadioButton { Text = ProxyChecker2StringResources.запретить };
        private readonly CheckedListBox _rules = new CheckedListBox { CheckOnClick = true, Height = 160 };

        public AnyUrlSettings() : base(ProxyChecker2StringResources.задает_ограничения_проверками_на_)
        {
            DialogLayout.AddRow(Table, null, CreateChoice(_allow, _deny));
            DialogLayout.AddRow(Table, null, _rules, SizeType.Percent, 100);
            Size = new System.Drawing.Size(300, 260);
        }

        public override void LoadSettingsFromItem()
        {
            _allow.Checked = Item.RuleForAdditionals;
            _deny.Checked = !Item.RuleForAdditionals;
            List<string> known;
            lock (GlobalManager.PCSettings.CheckRules)
                known = GlobalManager.PCSettings.CheckRules.Select(rule => rule.Label + "|" + rule.Id).ToList();
            _rules.Items.Clear();
            foreach (string rule in Item.Rules.Union(known))
                _rules.Items.Add(rule, Item.Rules.Contains(rule));
        }

        public override bool SaveSettingsToItem()
        {
            Item.Rules = _rules.CheckedItems.Cast<string>().ToList();
            return true;
        }
    }
}
