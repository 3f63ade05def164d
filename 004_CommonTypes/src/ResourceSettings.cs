using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Global.SettingsManager;
using Global.SettingsManager.Enums;

namespace CommonTypes
{
    /// <summary>
    /// The stored settings of a proxy source.
    /// </summary>
    [Serializable]
    public class ResourceSettingsData
    {
        [XmlIgnore]
        public Uri URI { get; set; }

        [XmlIgnore]
        public TimeSpan? DownloadTimeOut { get; set; }

        /// <summary>
        /// URI and DownloadTimeOut in the XML settings files (XmlSerializer can't write a Uri or
        /// a TimeSpan itself).
        /// </summary>
        [XmlElement("URI")]
        public string UriText
        {
            get { return URI?.OriginalString; }
            set { URI = string.IsNullOrEmpty(value) ? null : new Uri(value); }
        }

        [XmlElement("DownloadTimeOut")]
        public string DownloadTimeOutText
        {
            get { return DownloadTimeOut == null ? null : XmlConvert.ToString(DownloadTimeOut.Value); }
            set { DownloadTimeOut = string.IsNullOrEmpty(value) ? (TimeSpan?) null : XmlConvert.ToTimeSpan(value); }
        }

        public ExecJS ExecJSRule { get; set; }

        public CheckState IsDeleteOld { get; set; }

        public CheckState IsDeleteOldFromAlive { get; set; }

        public CheckState IsDeleteOldFromDead { get; set; }

        public CheckState IsParseRss { get; set; }

        public CheckState IsParseRssLinks { get; set; }

        public CheckState IsUseLocalAddresses { get; set; }

        public List<string> Labels { get; set; } = new List<string>();

        public int? RatingUser { get; set; }

        /// <summary>
        /// A source of pasted proxies: URI is the file that holds them, AnonymousName its name.
        /// </summary>
        public bool IsAnonymous { get; set; }

        public string AnonymousName { get; set; }

        internal ResourceSettingsData Copy()
        {
            var copy = (ResourceSettingsData) MemberwiseClone();
            copy.Labels = Labels == null ? null : new List<string>(Labels);
            return copy;
        }
    }

    /// <summary>
    /// Where a proxy source is and how it is fetched. When several sources are edited at once
    /// (Delta) a setting they don't share is undetermined: CheckState.Indeterminate,
    /// ExecJS.Indeterminate or null.
    /// </summary>
    [Serializable]
    public class ResourceSettings
    {
        /// <summary>
        /// Folder of the files of pasted-proxy sources, under the settings folder.
        /// </summary>
        public const string AnonymousFolder = "AnonymousResources";

        public ResourceSettingsData Data { get; set; } = new ResourceSettingsData();

        [XmlIgnore]
        public Uri URI
        {
            get { return Data.URI; }
            set { Data.URI = value; }
        }

        [XmlIgnore]
        public TimeSpan? DownloadTimeOut
        {
            get { return Data.DownloadTimeOut; }
            set { Data.DownloadTimeOut = value; }
        }

        [XmlIgnore]
        public ExecJS ExecJSRule
        {
            get { return Data.ExecJSRule; }
            set { Data.ExecJSRule = value; }
        }

        [XmlIgnore]
        public CheckState IsDeleteOld
        {
            get { return Data.IsDeleteOld; }
            set { Data.IsDeleteOld = value; }
        }

        [XmlIgnore]
        public CheckState IsDeleteOldFromAlive
        {
            get { return Data.IsDeleteOldFromAlive; }
            set { Data.IsDeleteOldFromAlive = value; }
        }

        [XmlIgnore]
        public CheckState IsDeleteOldFromDead
        {
            get { return Data.IsDeleteOldFromDead; }
            set { Data.IsDeleteOldFromDead = value; }
        }

        [XmlIgnore]
        public CheckState IsParseRss
        {
            get { return Data.IsParseRss; }
            set { Data.IsParseRss = value; }
        }

        [XmlIgnore]
        public CheckState IsParseRssLinks
        {
            get { return Data.IsParseRssLinks; }
            set { Data.IsParseRssLinks = value; }
        }

        [XmlIgnore]
        public CheckState IsUseLocalAddresses
        {
            get { return Data.IsUseLocalAddresses; }
            set { Data.IsUseLocalAddresses = value; }
        }

        [XmlIgnore]
        public List<string> Labels
        {
            get { return Data.Labels; }
            set { Data.Labels = value; }
        }

        [XmlIgnore]
        public bool IsAnonymous
        {
            get { return Data.IsAnonymous; }
            set { Data.IsAnonymous = value; }
        }

        [XmlIgnore]
        public string AnonymousName
        {
            get { return Data.AnonymousName; }
            set { Data.AnonymousName = value; }
        }

        public ResourceSettings Clone()
        {
            return new ResourceSettings {Data = Data.Copy()};
        }

        public static ResourceSettings CreatePredefined(ProvidedProxyTypeEnum type)
        {
            return new ResourceSettings
            {
                Data = new ResourceSettingsData
                {
                    DownloadTimeOut = TimeSpan.FromMinutes(30),
                    ExecJSRule = ExecJS.None,
                    IsDeleteOld = CheckState.Unchecked,
                    IsDeleteOldFromAlive = CheckState.Unchecked,
                    IsDeleteOldFromDead = CheckState.Unchecked,
                    // Public lists are often feeds whose entries link to the pages with the proxies.
                    IsParseRss = type == ProvidedProxyTypeEnum.PublicProxy ? CheckState.Checked : CheckState.Unchecked,
                    IsParseRssLinks = CheckState.Unchecked,
                    IsUseLocalAddresses = CheckState.Unchecked,
                    RatingUser = 3
                }
            };
        }

        public static ResourceSettings CreatePredefined(Uri uri, ProvidedProxyTypeEnum type)
        {
            var settings = CreatePredefined(type);
            settings.URI = uri;
            return settings;
        }

        /// <summary>
        /// A source of pasted proxies: the text is written to a new file in the
        /// AnonymousResources folder, and the source reads that file.
        /// </summary>
        public static ResourceSettings CreatePredefined(string name, string text, ProvidedProxyTypeEnum type)
        {
            var folder = Path.Combine(SettingsLocationManager.Instance.GetLocation(SettingsType.None), AnonymousFolder);
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(path, text ?? string.Empty);

            var settings = CreatePredefined(new Uri(path), type);
            settings.IsAnonymous = true;
            settings.AnonymousName = name;
            return settings;
        }

        /// <summary>
        /// The settings of several sources as one: each setting they share, the others
        /// undetermined. Labels are those of the first source.
        /// </summary>
        public static ResourceSettings Delta(List<ResourceSettings> list)
        {
            var result = list[0].Clone();
            var data = result.Data;
            var all = list.Select(s => s.Data).ToList();
            if (all.Any(d => d.URI != data.URI))
                data.URI = null;
            if (all.Any(d => d.DownloadTimeOut != data.DownloadTimeOut))
                data.DownloadTimeOut = null;
            if (all.Any(d => d.ExecJSRule != data.ExecJSRule))
                data.ExecJSRule = ExecJS.Indeterminate;
            if (all.Any(d => d.IsDeleteOld != data.IsDeleteOld))
                data.IsDeleteOld = CheckState.Indeterminate;
            if (all.Any(d => d.IsDeleteOldFromAlive != data.IsDeleteOldFromAlive))
                data.IsDeleteOldFromAlive = CheckState.Indeterminate;
            if (all.Any(d => d.IsDeleteOldFromDead != data.IsDeleteOldFromDead))
                data.IsDeleteOldFromDead = CheckState.Indeterminate;
            if (all.Any(d => d.IsParseRss != data.IsParseRss))
                data.IsParseRss = CheckState.Indeterminate;
            if (all.Any(d => d.IsParseRssLinks != data.IsParseRssLinks))
                data.IsParseRssLinks = CheckState.Indeterminate;
            if (all.Any(d => d.IsUseLocalAddresses != data.IsUseLocalAddresses))
                data.IsUseLocalAddresses = CheckState.Indeterminate;
            if (all.Any(d => d.RatingUser != data.RatingUser))
                data.RatingUser = null;
            if (all.Any(d => d.AnonymousName != data.AnonymousName))
                data.AnonymousName = null;
            return result;
        }

        /// <summary>
        /// A copy of <paramref name="target"/> with every determined setting of
        /// <paramref name="source"/> put over it. What makes a source anonymous stays the
        /// target's unless the source is anonymous itself.
        /// </summary>
        public static ResourceSettings Apply(ResourceSettings target, ResourceSettings source)
        {
            var result = target.Clone();
            var data = result.Data;
            var from = source.Data;
            if (from.URI != null)
                data.URI = from.URI;
            if (from.DownloadTimeOut != null)
                data.DownloadTimeOut = from.DownloadTimeOut;
            if (from.ExecJSRule != ExecJS.Indeterminate)
                data.ExecJSRule = from.ExecJSRule;
            if (from.IsDeleteOld != CheckState.Indeterminate)
                data.IsDeleteOld = from.IsDeleteOld;
            if (from.IsDeleteOldFromAlive != CheckState.Indeterminate)
                data.IsDeleteOldFromAlive = from.IsDeleteOldFromAlive;
            if (from.IsDeleteOldFromDead != CheckState.Indeterminate)
                data.IsDeleteOldFromDead = from.IsDeleteOldFromDead;
            if (from.IsParseRss != CheckState.Indeterminate)
                data.IsParseRss = from.IsParseRss;
            if (from.IsParseRssLinks != CheckState.Indeterminate)
                data.IsParseRssLinks = from.IsParseRssLinks;
            if (from.IsUseLocalAddresses != CheckState.Indeterminate)
                data.IsUseLocalAddresses = from.IsUseLocalAddresses;
            if (from.Labels != null)
                data.Labels = new List<string>(from.Labels);
            if (from.RatingUser != null)
                data.RatingUser = from.RatingUser;
            if (from.IsAnonymous)
                data.IsAnonymous = true;
            if (from.AnonymousName != null)
                data.AnonymousName = from.AnonymousName;
            return result;
        }
    }
}
