/*
 * Defines the in-memory record for a proxy source that is downloaded on a timeout (Resource) and a
 * store of proxy parsing patterns kept as an XML file (ProxyParsingStructs). Resource wraps a
 * ResourceSettings object and a ProxySettings object and forwards most properties to them. It also
 * adds polling state such as the last download time, the rating and the last result, plus
 * s-prefixed read-only values formatted for display. Assigning new proxy settings recomputes the
 * derived Mid and Mul values. The static helpers pass lists of resources to the global data
 * manager for database insert, update and delete. ProxyParsingStructs loads its list from
 * StorePath, upgrades entries saved under older version numbers step by step, falls back to a
 * default pattern when nothing loads, and saves the file together with the version it reached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using NLog;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;
using ResourceSettings = CommonTypes.ResourceSettings;
using CommonTypes;
using System.Reflection;

namespace ProxyChecker2.ProxyResources
{
    /// <summary>
    /// Класс представляет структуру данных ресурса,
    /// используется для манипулирования ресурсами в системе опроса ресурсов ProxyChecker2 ZP-плагина.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Resource : IComparable, ICloneable
    {
        #region Свойства

        /// <summary>
        /// Ид. ресурса
        /// </summary>
        [Browsable(false)]
        public Int32 RID
        {
            // Whenever settings with a URI exist, each read recomputes rid from the hash of the
            // URI string and stores it. A value given to the setter therefore survives only while
            // there is no URI, and changing the URI changes the identifier used for count lookups
            // and database deletes.
            get
            {
                if ((this.rset != null) && (this.rset.URI != null))
                    this.rid = this.rset.URI.ToString().GetHashCode();

                return this.rid;
            }
            set { this.rid = value; }
        }
        /// <summary>
        /// Stays -1 until RID is assigned, or until RID is read while a URI is present. Equals and
        /// GetHashCode read this field directly, so they see the last cached value rather than a
        /// fresh hash.
        /// </summary>
        private Int32 rid = -1;

        /// <summary>
        /// Данные ресурса
        /// </summary>
        [Browsable(false)]
        public ResourceSettings ResourceSettings
        {
            get { return this.rset; }
            set { this.rset = value; }
        }
        /// <summary>
        /// Starts as a fresh settings object, and most forwarding properties below read and write
        /// through it. Assigning ResourceSettings replaces it as a whole, so values written before
        /// that assignment are lost.
        /// </summary>
        private ResourceSettings rset = new ResourceSettings();

        /// <summary>
        /// Uri ресурса
        /// </summary>
        [Browsable(false)]
        public Uri URI
        {
            get { return this.rset.URI; }
            set { this.rset.URI = value; }
        }

        /// <summary>
        /// Имя ресурса
        /// </summary>
        [Browsable(false)]
        public string Domain
        {
            // Files have no host, so they yield an empty string; both branches go through IsFile,
            // which reads the URI.
            get { return this.IsFile ? "" : this.rset.URI.Host; }
        }

        /// <summary>
        /// Флаг указывает - является ли ресурс файлом
        /// </summary>
        [Browsable(false)]
        public Boolean IsFile
        {
            // Reads the URI directly, so a URI must be set before this, Domain, sURI or sIsFile is
            // read.
            get { return this.rset.URI.IsFile; }
        }

        /// <summary>
        /// Таймаут на опрос ресурса
        /// </summary>
        [Browsable(false)]
        public TimeSpan DownloadTimeout
        {
            // A missing timeout reads as TimeSpan.Zero here, while NextDownloadTime casts the
            // nullable value directly and so needs a timeout to be set.
            get { return this.rset.DownloadTimeOut.GetValueOrDefault(); }
            set { this.rset.DownloadTimeOut = value; }
        }

        /// <summary>
        /// Строка статистики парсинга ресурса
        /// </summary>
        [Browsable(false)]
        public string ParsingStatisticsString { set; get; }

        /// <summary>
        /// Рейтинг ресурса
        /// </summary>
        [Browsable(false)]
        public short Rating { set; get; }
        /// <summary>
        /// Текущий рейтинг ресурса в виде кода от "1" до "5"
        /// </summary>
        public string sRating
        {
            get
            {
                // Each range check is independent, and together they cover every short value, so
                // the result is never empty. Below -10 gives "1", -10 to -1 gives "2", 0 gives
                // "3", 1 to 10 gives "4", above 10 gives "5"; for example a rating of -10 yields
                // "2" and 11 yields "5".
                string _color = "";
                if (this.Rating < -10)
                {
                    _color = "1";
                }
                if (this.Rating >= -10 && this.Rating < 0)
                {
                    _color = "2";
                }
                if (this.Rating == 0)
                {
                    _color = "3";
                }
                if (this.Rating > 0 && this.Rating <= 10)
                {
                    _color = "4";
                }
                if (this.Rating > 10)
                {
                    _color = "5";
                }
                return _color;
            }
        }

        /// <summary>
        /// Время следующего опроса ресурса
        /// </summary>
        [Browsable(false)]
        public DateTime NextDownloadTime
        {
            get
            {
                // The schedule is stored as the last download time plus the timeout, so changing
                // DownloadTimeout also moves the next time. Example: a last download at 12:00 with
                // a 30-minute timeout gives 12:30.
                return this.lastDownloadTime + (TimeSpan)this.rset.DownloadTimeOut;
            }
            set
            {
                // Stores the inverse by subtracting the current timeout, so reading the property
                // back returns the value just set as long as the timeout has not changed.
                this.lastDownloadTime = value - (TimeSpan)this.rset.DownloadTimeOut;
            }
        }
        /// <summary>
        /// Флаг указывает был ли опрошен ресурс в данный момент
        /// </summary>
        [Browsable(false)]
        public Boolean UsingState { get; set; }

        /// <summary>
        /// Иконка состояния опроса ресурса
        /// </summary>
        public Image UsingStateImage
        {
            get
            {
                // An active poll takes precedence over the last result; LastState None, or any
                // value not listed, falls through to the neutral icon.
                if (this.UsingState)
                    return Resources.downloading_16;
                if (this.LastState == LastDownloadResultState.Success)
                    return Resources.Accept_16x16;
                if (this.LastState == LastDownloadResultState.NoProxies)
                    return Resources.Warning_16x16;
                if (this.LastState == LastDownloadResultState.ConnectionFail)
                    return Resources.Error_16x16;
                return Resources.None_16x16;
            }
        }

        /// <summary>  
        /// возможен ли JS
        /// </summary>
        [Browsable(false)]
        public Boolean IsJSTested { get; set; }

        /// <summary>  
        /// включен ли какой-либо JS
        /// </summary>
        [Browsable(false)]
        public Boolean UseJS { get; set; }

        /// <summary>  
        /// JS-правило ресурса
        /// </summary>
        [Browsable(false)]
        public CommonTypes.ExecJS ExecJSRule
        {
            get { return this.rset.ExecJSRule; }
            set { this.rset.ExecJSRule = value; }
        }

        /// <summary>
        /// Флаг указывает - является ли ресурс анонимным
        /// </summary>
        [Browsable(false)]
        public Boolean IsAnonymous
        {
            get { return this.rset.IsAnonymous; }
            set { this.rset.IsAnonymous = value; }
        }

        /// <summary>
        /// Отображаемое имя анонимного ресурса
        /// </summary>
        [Browsable(false)]
        public string AnonymousName
        {
            get { return this.rset.AnonymousName; }
            set { this.rset.AnonymousName = value; }
        }

        /// <summary>
        /// Данные прокси связанного ресурса
        /// </summary>
        [Browsable(false)]
        public ProxySettings ProxySettings
        {
            get { return this.pset; }
            set
            {
                this.pset = value;
                // Replacing the proxy settings immediately recomputes Mid and Mul from the new
                // object, so those values stay in step with whatever is assigned here.
                this.UpdateParams();
            }
        }
        private ProxySettings pset = new ProxySettings();

        /// <summary>
        /// Тип прокси связанного ресурса
        /// </summary>
        [Browsable(false)]
        public CommonTypes.ProxySettings.ProxyType TypeOfProxy
        {
            get { return this.pset.TypeOfProxy; }
            set { this.pset.TypeOfProxy = value; }
        }

        /// <summary>
        /// Прогноз типа прокси связанного ресурса
        /// </summary>
        [Browsable(false)]
        public CommonTypes.ProxySettings.ProxyForecast ForecastOfProxy
        {
            get { return this.pset.ForecastOfProxy; }
            set { this.pset.ForecastOfProxy = value; }
        }

        /// <summary>
        /// Таймаут проверки прокси связанного ресурса
        /// </summary>
        [Browsable(false)]
        public TimeSpan? ProxyCheckTimeout
        {
            get { return this.pset.ProxyCheckTimeout; }
            set { this.pset.ProxyCheckTimeout = value; }
        }

        /// <summary>
        /// Очищать ли список прокси при повторном опросе ресурса
        /// </summary>
        [Browsable(false)]
        public int IsDeleteOld
        {
            // The settings hold a WinForms CheckState, exposed here as its integer value: 0
            // unchecked, 1 checked, 2 indeterminate. The setter casts any int back unchanged, and
            // the other IsDelete and IsParse properties use the same mapping.
            get { return (int)this.rset.IsDeleteOld; }
            set { this.rset.IsDeleteOld = (CheckState)value; }
        }

        /// <summary>
        /// Очищать ли список прокси из Alive при повторном опросе ресурса
        /// </summary>
        [Browsable(false)]
        public int IsDeleteOldFromAlive
        {
            get { return (int)this.rset.IsDeleteOldFromAlive; }
            set { this.rset.IsDeleteOldFromAlive = (CheckState)value; }
        }

        /// <summary>
        /// Очищать ли список прокси из Dead при повторном опросе ресурса
        /// </summary>
        [Browsable(false)]
        public int IsDeleteOldFromDead
        {
            get { return (int)this.rset.IsDeleteOldFromDead; }
            set { this.rset.IsDeleteOldFromDead = (CheckState)value; }
        }

        /// <summary>
        /// Парсить ли текст полученные из RSS
        /// </summary>
        [Browsable(false)]
        public int IsParseRss
        {
            get { return (int)this.rset.IsParseRss; }
            set { this.rset.IsParseRss = (CheckState)value; }
        }

        /// <summary>
        /// Парсить ли ссылки полученные из RSS
        /// </summary>
        [Browsable(false)]
        public int IsParseRssLinks
        {
            get { return (int)this.rset.IsParseRssLinks; }
            set { this.rset.IsParseRssLinks = (CheckState)value; }
        }

        /// <summary>
        /// Использовать ли локальные адреса этого ресурса
        /// </summary>
        [Browsable(false)]
        public int IsUseLocalAddresses
        {
            get { return (int)this.rset.IsUseLocalAddresses; }
            set { this.rset.IsUseLocalAddresses = (CheckState)value; }
        }

        /// <summary>
        /// Флаги выполняемых проверок
        /// </summary>
        [Browsable(false)]
        public int CheckStates
        {
            get { return this.pset.CheckStates; }
            set { this.pset.CheckStates = value; }
        }

        /// <summary>
        /// Количество попыток для проверки
        /// </summary>
        [Browsable(false)]
        public int? CountOfTry
        {
            get { return this.pset.CountOfTry; }
            // A null assignment keeps the current count instead of clearing it, so only a non-null
            // value changes CountOfTry.
            set { this.pset.CountOfTry = value ?? this.pset.CountOfTry; }
        }

        /// <summary>
        /// Таймаут попыток
        /// </summary>
        [Browsable(false)]
        public TimeSpan? TimeOutOfTry
        {
            get { return this.pset.TimeOutOfTry; }
            set { this.pset.TimeOutOfTry = value; }
        }

        /// <summary>
        /// Метки ресурса
        /// </summary>
        [Browsable(false)]
        public List<string> Labels
        {
            // Labels feed sLabels, the copies made by Clone and Update, and the filter lookup in
            // GetAssociatedFilters.
            get { return this.rset.Labels; }
            set { this.rset.Labels = value; }
        }

        /// <summary>
        /// Ожидание источника, если нету прокси в Alive, но есть в Needy
        /// </summary>
        [Browsable(false)]
        public TimeSpan? ProxyWaitTimeout
        {
            get { return this.pset.WaitTimeout; }
            set { this.pset.WaitTimeout = value; }
        }

        /// <summary>
        /// Пропуск проверки если уже есть dead
        /// </summary>
        [Browsable(false)]
        public TimeSpan? ProxyRecheckTimeout
        {
            get { return this.pset.RecheckTimeout; }
            set { this.pset.RecheckTimeout = value; }
        }

        /// <summary>
        /// Проверка скорости в одну попытку
        /// </summary>
        [Browsable(false)]
        public Boolean ProxyOneCheck
        {
            // Only Checked reads as true, so an Indeterminate state reads as false; writing maps
            // true to Checked and false to Unchecked.
            get { return this.pset.OneCheck == CheckState.Checked; }
            set { this.pset.OneCheck = (CheckState)(value ? 1 : 0); }
        }

        /// <summary>
        /// Последний статус, возвращенный функцией опроса ресурса
        /// </summary>
        [Browsable(false)]
        public LastDownloadResultState LastState { get; set; }

        /// <summary>
        /// Количество прокси найденных при последнем опросе
        /// </summary>
        [Browsable(false)]
        public int ProxyCount { get; set; }

        /// <summary>
        /// Использование ресурса
        /// </summary>
        [Browsable(false)]
        public Boolean UseRes
        {
            get { return this.useRes; }
            set
            {
                this.useRes = value;
                // Disabling a resource resets its schedule when a timeout exists. NextDownloadTime
                // is set to a DateTime whose ticks equal the timeout, so the stored last download
                // time becomes DateTime.MinValue and the next time becomes year 1 plus the
                // timeout. Enabling leaves the schedule unchanged.
                if (!this.useRes)
                {
                    if (this.rset.DownloadTimeOut != null)
                        this.NextDownloadTime = new DateTime(this.rset.DownloadTimeOut.Value.Ticks);
                }
            }
        }
        /// <summary>
        /// New resources start enabled.
        /// </summary>
        private bool useRes = true;

        /// <summary>
        /// Флаг указывает был ли ресурс добавлен автоматически через автомат
        /// </summary>
        [Browsable(false)]
        public bool AutoAdded { get; set; }

        /// <summary>
        /// Флаг указывает был ли ресурс добавлен из rss:// из HTTP Proxies
        /// </summary>
        [Browsable(false)]
        public bool RssAdded { get; set; }

        /// <summary>
        /// Таймаут второго запроса при скачивании файла ресурса
        /// </summary>
        [Browsable(false)]
        public TimeSpan? SecondRequestTime
        {
            get { return this.pset.SecondRequestTime; }
            set { this.pset.SecondRequestTime = value; }
        }

        /// <summary>
        /// Строка отмены проверки
        /// </summary>
        [Browsable(false)]
        public string AddressBan
        {
            get { return this.pset.AddressBan; }
            set { this.pset.AddressBan = value; }
        }

        /// <summary>
        /// Строка индивидуальных правил проверки
        /// </summary>
        [Browsable(false)]
        public string CheckRulesString
        {
            get { return pset.CheckRulesString; }
            set { this.pset.CheckRulesString = value; }
        }

        /// <summary>
        /// Среднее арифметическое таймаутов прокси, используемых ресурсом для его проверки
        /// </summary>
        [Browsable(false)]
        public Double Mid
        {
            get { return this.mid; }
            set { this.mid = value; }
        }
        /// <summary>
        /// Set by UpdateParams to the proxy check timeout in milliseconds; a value written through
        /// Mid lasts only until the next recompute.
        /// </summary>
        private Double mid;

        /// <summary>
        /// Количество проводимых проверок прокси
        /// </summary>
        [Browsable(false)]
        public Double Mul
        {
            get { return this.mul; }
            set { this.mul = value; }
        }
        /// <summary>
        /// Set by UpdateParams to the number of checks per proxy; see there for how it is counted.
        /// </summary>
        private Double mul;

        /// <summary>
        /// Флаг указывает, была ли запущена проверка этого ресурса вручную
        /// </summary>
        [Browsable(false)]
        public Boolean IsManualChecking { get; set; }

        /// <summary>
        /// Флаг указывает, была ли запущена загрузка этого ресурса вручную
        /// </summary>
        [Browsable(false)]
        public Boolean IsManualLoading { get; set; }

        /// <summary>
        /// Defaults to DateTime.MinValue, so a new resource's NextDownloadTime is only the timeout
        /// past year 1, and GetTask treats it as due at once.
        /// </summary>
        private DateTime lastDownloadTime;

        #region Extended
        /// <summary>
        /// Количество найденных прокси для данного ресурса
        /// </summary>
        public Int32 sCountOfProxies
        {
            get
            {
                Int32 count;

                // Counts come from a dictionary on the global data manager keyed by RID; a
                // resource with no entry reports 0 instead of failing.
                if (GlobalManager.NewDataManager.ProxyCounts.TryGetValue(this.RID, out count))
                {
                    return count;
                }

                return 0;
            }
        }

        /// <summary>
        /// Количество найденных проверенных работающих прокси для данного ресурса
        /// </summary>
        public Int32 sCountOfAliveProxies
        {
            // Delegates to the global checker manager using the current RID, so the count follows
            // any URI change.
            get { return GlobalManager.PCManager.AliveListCountByRid(this.RID); }
        }

        /// <summary>
        /// Использование ресурса
        /// </summary>
        public Boolean sUseRes
        {
            get { return this.UseRes; }
            set { this.UseRes = value; }
        }

        /// <summary>
        /// Название ресурса
        /// </summary>
        public String sURI
        {
            get
            {
                // Order matters. An anonymous resource shows AnonymousName even when it is empty,
                // and a file shows its local path. Otherwise a non-empty AnonymousName overrides
                // the URI text, and only then is the full URI string shown.
                if (this.IsAnonymous)
                {
                    return this.AnonymousName;
                }

                if (this.IsFile)
                {
                    return this.URI.LocalPath;
                }

                if (!string.IsNullOrEmpty(this.AnonymousName))
                {
                    return this.AnonymousName;
                }

                return this.URI.ToString();
            }
        }

        /// <summary>
        /// Если прокси из файла
        /// </summary>
        public Int32 sIsFile
        {
            get { return Convert.ToInt32(this.IsFile); }
        }

        /// <summary>
        /// Таймаут опроса ресурса
        /// </summary>
        public String sDownloadTimeout
        {
            get { return ToStr(this.DownloadTimeout); }
        }

        /// <summary>
        /// Метки ресурса
        /// </summary>
        public String sLabels
        {
            get
            {
                // Null labels display as an empty string; otherwise they are joined with commas
                // and no spaces, so labels a and b give "a,b".
                return this.Labels == null ? "" : string.Join(",", this.Labels.ToArray());
            }
        }

        /// <summary>
        /// Флаг указывает, опрашивается ли ресурс в данный момент
        /// </summary>
        public Int32 sUsingState
        {
            get { return Convert.ToInt32(this.UsingState); }
        }

        /// <summary>
        /// Время следующего опроса ресурса
        /// </summary>
        public String sNextDownloadTime
        {
            get
            {
                // Time left until the next poll, clamped at zero so an overdue resource shows
                // 00:00:00 instead of a negative value.
                TimeSpan timeSpan = this.NextDownloadTime - DateTime.Now;
                TimeSpan minTimeSpan = new TimeSpan(0, 0, 0, 0);
                if (timeSpan > minTimeSpan)
                    return ToStr(timeSpan);
                return ToStr(minTimeSpan);
            }
        }

        /// <summary>  
        /// возможен ли JS
        /// </summary>
        public Int32 sIsJSTested
        {
            get { return Convert.ToInt32(this.IsJSTested); }
        }

        /// <summary>  
        /// включен ли какой-либо JS
        /// </summary>
        public Int32 sUseJS
        {
            get { return Convert.ToInt32(this.UseJS); }
        }

        /// <summary>
        /// Последний статус, возвращенный функцией опроса ресурса
        /// </summary>
        public Int32 sLastState
        {
            // Exposes the enum's underlying number in declaration order: None 0, ConnectionFail 1,
            // NoProxies 2, Success 3.
            get { return (Int32)this.LastState; }
        }
        #endregion
        #endregion

        #region Конструкторы

        /// <summary>  
        /// Конструктор
        /// </summary>
        public Resource()
        {
            // Starts at None so the status icon stays neutral until the first poll result is
            // recorded; statistics start as an empty string rather than null.
            this.LastState = LastDownloadResultState.None;
            this.ParsingStatisticsString = string.Empty;
        }

        #endregion

        #region Методы

        /// <summary>
        /// Преобразует время в строковый формат
        /// </summary>
        /// <param name="timeSpan"></param>
        /// <returns></returns>
        private static string ToStr(TimeSpan timeSpan)
        {
            // Formats only the Hours, Minutes and Seconds components, so whole days are dropped: 1
            // day, 2 hours and 5 seconds prints as "02:00:05".
            return string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }

        /// <summary>
        /// Обновление параметров ресурса
        /// </summary>
        internal void UpdateParams()
        {
            // Derives Mid and Mul from the current proxy settings. It runs whenever ProxySettings
            // is assigned, and again at the end of ApplySettings, CreatePredefined, Clone and
            // Update.
            try
            {
                // Mid is the proxy check timeout in milliseconds, or 0 when it is unset; a
                // 5-second timeout gives 5000.
                this.mid = this.ProxySettings.ProxyCheckTimeout == null ? 0.0 : this.ProxySettings.ProxyCheckTimeout.Value.TotalMilliseconds;
                // Mul counts checks per proxy. The base is 3 for Http or Auto and 2 for other
                // types, plus one for each of the HTTPS, speed, ban and spam checks that is
                // Checked; Indeterminate counts as off.
                this.mul = (this.ProxySettings.TypeOfProxy == ProxySettings.ProxyType.Http || this.ProxySettings.TypeOfProxy == ProxySettings.ProxyType.Auto ? 3 : 2) + (this.ProxySettings.CheckHTTPS == CheckState.Checked ? 1 : 0) + (this.ProxySettings.CheckSpeed == CheckState.Checked ? 1 : 0) + (this.ProxySettings.CheckBan == CheckState.Checked ? 1 : 0) + (this.ProxySettings.CheckSpam == CheckState.Checked ? 1 : 0);
                // Each non-empty segment of the semicolon-separated rule string adds one more
                // check. Example: Http with HTTPS and speed checked and rules "a;b;" gives 3 + 1 +
                // 1 + 2 = 7.
                this.mul += this.ProxySettings.CheckRulesString.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Length;
            }
            catch (Exception ex)
            {
                // A failure is only logged at debug level. If CheckRulesString is null, the split
                // throws after mid and the base mul were stored, so Mul keeps the count without
                // rules.
                _log.Debug(ex, ProxyChecker2StringResources.ошибка_в_resourceupdateparams);
            }
        }

        /// <summary>
        /// Применить настройки
        /// </summary>
        /// <param name="resourceSettings"></param>
        /// <param name="proxySettings"></param>
        public void ApplySettings(ResourceSettings resourceSettings, ProxySettings proxySettings)
        {
            // Both arguments are required. Each side is merged by the static Apply of its settings
            // type, and the result replaces the current object.
            if (resourceSettings == null) throw new ArgumentNullException("resourceSettings");
            if (proxySettings == null) throw new ArgumentNullException("proxySettings");
            this.ResourceSettings = ResourceSettings.Apply(this.ResourceSettings, resourceSettings);
            this.ProxySettings = ProxySettings.Apply(this.ProxySettings, proxySettings);
            // Assigning ProxySettings above already recomputed Mid and Mul; this call repeats it
            // once both settings are in place.
            this.UpdateParams();
        }

        #region Manager Function (Call Over Reflection)

        /// <summary>
        /// Получить текущую задачу.
        /// </summary>
        /// <returns></returns>
        public object GetTask()
        {
            // The resource is due only when the local time is strictly later than
            // NextDownloadTime, and then the resource itself is returned as the task. At equality
            // or earlier, null means there is nothing to do.
            if (DateTime.Now > this.NextDownloadTime) return this;
            else return null;
        }

        #endregion
        #endregion
        #region Статические Методы

        /// <summary>
        /// Создает новый объект предопределенного типа
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Resource CreatePredefined(Uri uri, ProvidedProxyTypeEnum type)
        {
            // The object initializer assigns ProxySettings through its setter, which already runs
            // UpdateParams; the explicit call below repeats it. JS support starts untested.
            Resource resource = new Resource { IsJSTested = false, ResourceSettings = ResourceSettings.CreatePredefined(uri, type), ProxySettings = ProxySettings.CreatePredefined(type) };
            resource.UpdateParams();
            return resource;
        }

        /// <summary>
        /// Создает новый объект предопределенного типа
        /// </summary>
        /// <param name="name"></param>
        /// <param name="text"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Resource CreatePredefined(string name, string text, ProvidedProxyTypeEnum type)
        {
            // A null or empty name is replaced by one generated by the data manager before the
            // settings are built from the text.
            if (string.IsNullOrEmpty(name)) name = GlobalManager.NewDataManager.GenerateResourceName();
            Resource resource = new Resource { IsJSTested = false, ResourceSettings = ResourceSettings.CreatePredefined(name, text, type), ProxySettings = ProxySettings.CreatePredefined(type) };
            resource.UpdateParams();
            return resource;
        }

        /// <summary>
        /// Сохраняет новые и существующие ресурсы в базу данных ProxyChecker'a.
        /// </summary>
        /// <param name="resources"></param>
        public static void SaveResourcesToDb(List<Resource> resources)
        {
            if (resources == null) throw new ArgumentNullException("resources");
            // An empty list makes no database calls. Otherwise the same full list is passed first
            // to insert and then to update, in that order.
            if (resources.Count == 0) return;
            GlobalManager.NewDataManager.InsertResources(resources);
            GlobalManager.NewDataManager.UpdateResources(resources);
        }

        /// <summary>
        /// Заменяет старые ресурсы в базе данных ProxyChecker'a.
        /// </summary>
        /// <param name="oldRes"></param>
        /// <param name="newRes"></param>
        [Obsolete("Не используемый метод ChangeResourcesInDb", true)]
        public static void ChangeResourcesInDb(List<Resource> oldRes, List<Resource> newRes)
        {
            // The Obsolete attribute is set as an error, so any call site fails to compile. Lists
            // of different lengths, or an empty list, return without touching the database;
            // otherwise rows are deleted by the old RIDs and the new resources are inserted.
            if (oldRes == null || newRes == null) throw new ArgumentNullException("resources");            
            if (oldRes.Count == 0 || newRes.Count == 0 || oldRes.Count != newRes.Count) return;
            List<int> deleteIndexes = new List<int>();
            oldRes.ForEach(p => deleteIndexes.Add(p.RID));
            GlobalManager.NewDataManager.DeleteResources(deleteIndexes);
            GlobalManager.NewDataManager.InsertResources(newRes);
        }

        /// <summary>
        /// Удаляет ресурсы из базы данных ProxyChecker'a.
        /// </summary>
        /// <param name="resources"></param>
        public static void DeleteResourcesFromDb(List<Resource> resources)
        {
            if (resources == null) throw new ArgumentNullException("resources");
            if (resources.Count == 0) return;
            // Rows are deleted by RID, which is recomputed from each URI at this point; afterwards
            // IsNeedReinitProxyIds is set on the global proxy manager.
            List<Int32> rids = resources.ConvertAll(r => r.RID);
            GlobalManager.NewDataManager.DeleteResources(rids);
            GlobalManager.PPManager.IsNeedReinitProxyIds = true;
        }
        #endregion

        /// <summary>
        /// Возвращает все фильтры, связанные с данным ресурсом.
        /// </summary>
        /// <returns></returns>
        public List<Filters.Filter> GetAssociatedFilters()
        {
            // Filters are chosen by this resource's labels through the global pre-filter manager.
            return ProxyChecker2.Managers.GlobalManager.PreFilterManager.GetFiltersForLabels(this.Labels);
        }

        #region Статические Поля
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region Статические Перечисления

        /// <summary>
        /// Результаты последнего опроса ресурса
        /// </summary>
        public enum LastDownloadResultState : int
        {
            /// <summary>
            /// неопознанная ошибка, None недопустим в LastState
            /// </summary>
            None,

            /// <summary>
            /// сбой подключения
            /// </summary>
            ConnectionFail,

            /// <summary>
            /// прокси нет
            /// </summary>
            NoProxies,

            /// <summary>
            /// успех
            /// </summary>
            Success,
        }

        #endregion

        /// <summary>
        /// Функция возвращает нетипизированную копию объекта
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Initializer assignments run in the listed order, starting on the new object's
            // default settings objects. CheckStates, CountOfTry and ProxyCheckTimeout go into the
            // default proxy settings, which ProxySettings = Clone() then replaces; the later proxy
            // fields are written into that clone. Likewise DownloadTimeout through Labels land
            // before ResourceSettings is replaced, while URI and the later resource fields go into
            // the cloned settings. NextDownloadTime uses the timeout copied just before it.
            Resource p = new Resource
            {
                CheckStates = this.CheckStates,
                CountOfTry = this.CountOfTry,
                DownloadTimeout = this.DownloadTimeout,
                ExecJSRule = this.ExecJSRule,
                IsDeleteOld = this.IsDeleteOld,
                IsDeleteOldFromAlive = this.IsDeleteOldFromAlive,
                IsDeleteOldFromDead = this.IsDeleteOldFromDead,
                IsJSTested = this.IsJSTested,
                Labels = this.Labels.Clones(),
                NextDownloadTime = this.NextDownloadTime,
                ParsingStatisticsString = this.ParsingStatisticsString,
                ProxyCount = this.ProxyCount,
                ProxyCheckTimeout = this.ProxyCheckTimeout,
                ProxySettings = this.ProxySettings.Clone(),
                ProxyWaitTimeout = this.ProxyWaitTimeout,
                ProxyRecheckTimeout = this.ProxyRecheckTimeout,
                Rating = this.Rating,
                ResourceSettings = this.ResourceSettings.Clone(),
                RID = this.RID,
                TimeOutOfTry = this.TimeOutOfTry,
                TypeOfProxy = this.TypeOfProxy,
                ForecastOfProxy = this.ForecastOfProxy,
                URI = new Uri(this.URI.OriginalString),
                UseJS = this.UseJS,
                UsingState = this.UsingState,
                UseRes = this.UseRes,
                AutoAdded = this.AutoAdded,
                RssAdded = this.RssAdded,
                IsParseRss = this.IsParseRss,
                IsParseRssLinks = this.IsParseRssLinks,
                IsUseLocalAddresses = this.IsUseLocalAddresses,
                AnonymousName = this.AnonymousName
            };
            // Recomputes Mid and Mul once the cloned settings are final. If UseRes was false,
            // copying it near the end of the initializer has already reset the copy's schedule, as
            // the UseRes setter does.
            p.UpdateParams();

            return p;
        }

        /// <summary>
        /// Обновляет текущий ресурс на основе переданного.
        /// </summary>
        /// <param name="resource"></param>
        public void Update(Resource resource)
        {
            // A null source throws NullReferenceException on this first line. The order works as
            // in Clone: values assigned before ProxySettings and ResourceSettings go into the
            // objects that those two assignments then replace with the source's, and later
            // assignments write into the newly assigned ones.
            this.CheckStates = resource.CheckStates;
            this.CountOfTry = resource.CountOfTry;
            this.DownloadTimeout = resource.DownloadTimeout;
            this.ExecJSRule = resource.ExecJSRule;
            this.IsDeleteOld = resource.IsDeleteOld;
            this.IsDeleteOldFromAlive = resource.IsDeleteOldFromAlive;
            this.IsDeleteOldFromDead = resource.IsDeleteOldFromDead;
            this.IsJSTested = resource.IsJSTested;
            this.Labels = resource.Labels.Clones();
            this.NextDownloadTime = resource.NextDownloadTime;
            this.ParsingStatisticsString = resource.ParsingStatisticsString;
            this.ProxyCount = resource.ProxyCount;
            this.ProxyCheckTimeout = resource.ProxyCheckTimeout;
            this.ProxySettings = resource.ProxySettings;
            this.ProxyWaitTimeout = resource.ProxyWaitTimeout;
            this.ProxyRecheckTimeout = resource.ProxyRecheckTimeout;
            this.Rating = resource.Rating;
            this.ResourceSettings = resource.ResourceSettings;
            this.RID = resource.RID;
            this.TimeOutOfTry = resource.TimeOutOfTry;
            this.TypeOfProxy = resource.TypeOfProxy;
            this.ForecastOfProxy = resource.ForecastOfProxy;
            this.URI = resource.URI;
            this.UseJS = resource.UseJS;
            this.UsingState = resource.UsingState;
            // A false UseRes resets this resource's schedule, overriding the NextDownloadTime
            // copied above.
            this.UseRes = resource.UseRes;
            this.AutoAdded = resource.AutoAdded;
            this.RssAdded = resource.RssAdded;
            this.IsParseRss = resource.IsParseRss;
            this.IsParseRssLinks = resource.IsParseRssLinks;
            this.IsUseLocalAddresses = resource.IsUseLocalAddresses;
            this.AnonymousName = resource.AnonymousName;
            this.UpdateParams();
        }

        #region Object override, IComparable.

        #region Overrides

        /// <summary>
        /// Преобразует объект Resource в представление пригодное для отображения его в текстбоксе (напр. в логе).
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Quotes the URI for log output; without settings or a URI, an empty string is
            // returned.
            if ((this.rset != null) && (this.rset.URI != null))
                return "\"" + this.rset.URI.ToString() + "\"";

            return "";
        }

        /// <summary>
        /// Реализация IComparable (по возрастанию RID).
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public int CompareTo(object o)
        {
            // Ordering uses the RID property, so each comparison rehashes the URI of both sides.
            var __other = o as Resource;
            if (__other == null) return -1;
            // Any non-Resource argument, including null, sorts before this one.
            return this.RID.CompareTo(__other.RID);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The cast yields null for other types, which the typed overload turns into false.
            return this.Equals(obj as Resource);
        }

        public bool Equals(Resource other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Equality rests only on the cached rid field. Two different objects with the same URI
            // are equal once both have cached the same hash, and two instances that never cached
            // an identifier both hold -1.
            return other.rid == this.rid;
        }

        public override int GetHashCode()
        {
            // Matches Equals by returning the same field; rid must stay unchanged while the object
            // sits in a hashed collection, since both methods read it.
            return this.rid;
        }

		#endregion
		#endregion
	}

	/// <summary>
	/// Хранилище структур парсинга прокси
	/// </summary>
	public class ProxyParsingStructs
	{
		#region Свойства
	    /// <summary>
		/// Добавлены структуры парсинга
		/// </summary>
		public List<ProxyParsingStructData> ParsingStructs
		{
			get
			{
				// The lock covers only reading the reference; Load and Save work on the returned
				// list outside it.
				lock (_parsingStructs)
					return _parsingStructs;
			}
		}
		
		/// <summary>
		/// Полный путь сохранения файла со структурами парсинга
		/// </summary>
		public string StorePath { get; set; }
		#endregion 
		#region Методы

		/// <summary>
		/// Загрузка структур
		/// </summary>
		public void Load()
		{
			// Starts empty, so a missing file and a failed read both lead to the default branch
			// below.
			var parsingStructs = new List<ProxyParsingStructData>();
			try
			{
				// The stored version defaults to 1 when no setting exists, and it decides which
				// upgrade steps run.
				_version = Global.GlobalSettings.Settings.ReadSetting<int>("ZenviRex", "ProxyChecker", "ProxyParsingStructsVersion", 1, false);
				//Load
				var serializer = new XmlSerializer(typeof(List<ProxyParsingStructData>));

				if (File.Exists(StorePath))
				{
					using (var stream = new StreamReader(StorePath, System.Text.Encoding.UTF8))
					using (var reader = new XmlTextReader(stream))
					{
						// Turns off resolution of external resources, such as DTDs, while the file
						// is read.
						reader.XmlResolver = null;
						parsingStructs = ((List<ProxyParsingStructData>)serializer.Deserialize(reader));
					}
				}
			}
			catch (Exception exp)
			{
				// Any read or parse error is only logged at debug level. The list stays empty, so
				// the defaults are then written over StorePath by Save.
				_log.Debug(ProxyChecker2StringResources.ошибка_в_proxyparsingstructsload_, exp.Message, exp.StackTrace);
			}
			// The version read at load is kept in a local copy before the steps run. Each step
			// raises _version, and a save happens only when the two differ, so a file already at
			// version 5 or higher is added unchanged and not rewritten.
			if (parsingStructs.Count > 0)
			{
				//переход на 5 версию		
				int version = _version;
				// Each step runs only when the stored version is below its number, and the steps
				// run in ascending order, so a version-1 file passes through all four. Find
				// returns null when no entry has the exact pattern, and CorrectVersion2Structs
				// accepts that.
				if (_version < 2)
				{
					CorrectVersion2Structs(parsingStructs.Find(s => s.ProxyParseRE == @"[\w]*:[\w]*@(\d{1,3}\.){3}\d{1,3}:\d{2,5}"));
					CorrectVersion2Structs(parsingStructs.Find(s => s.ProxyParseRE == @"(?<=\s|;|,|>)[\w]*:[\w]*@(\d{1,3}\.){3}\d{1,3}:\d{2,5}"));
					CorrectVersion2Structs(parsingStructs.Find(s => s.ProxyParseRE == @"(?<=|\s|;|,>)[\w]*:[\w]*@(\d{1,3}\.){3}\d{1,3}:\d{2,5}"));
					CorrectVersion2Structs(parsingStructs.Find(s => s.ProxyParseRE == @"[^\s:@]*:[^\s:@]*@(\d{1,3}\.){3}\d{1,3}:\d{2,5}"));
				}
				if (_version < 3)
				{
					CorrectVersion3Structs(parsingStructs);
				}
				if (_version < 4)
				{
					CorrectVersion4Structs(parsingStructs);
				}
				if (_version < 5)
				{
					CorrectVersion5Structs(parsingStructs);
				}
				// Load appends to the existing list rather than replacing it, so calling Load
				// twice on one instance adds the entries again.
				ParsingStructs.AddRange(parsingStructs);
				if (version != _version)
				{
					Save();
				}
			}
			else
			{
				// Reached when nothing was read; the default list is written out immediately
				// together with the version.
				ParsingStructs.AddRange(GetDefault());
				// The defaults are the current version's structures.
				_version = 5;
				Save();
			}
		}

		public void Save()
		{
			try
			{
				// Copies the list first and serializes the copy.
				var parsingStructs = new List<ProxyParsingStructData>(ParsingStructs);
				var serializer = new XmlSerializer(typeof(List<ProxyParsingStructData>));
				//Store folder validation
				var directory = Path.GetDirectoryName(StorePath);
				// Creates the folder of StorePath when it is missing; the writer is opened with
				// append false, so the file is overwritten.
				if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
				using (var stream = new StreamWriter(StorePath, false, System.Text.Encoding.UTF8))
				using (var writer = new XmlTextWriter(stream))
				{
					serializer.Serialize(writer, parsingStructs);
				}
				// The version is written only after the file, so a failed file write leaves the
				// stored version unchanged; failures are logged at debug level and not rethrown.
				Global.GlobalSettings.Settings.WriteSetting("ZenviRex", "ProxyChecker", "ProxyParsingStructsVersion", _version, true);
			}
			catch (Exception exp)
			{				
				_log.Debug(ProxyChecker2StringResources.ошибка_в_proxyparsingstructssave_, exp.Message, exp.StackTrace);
			}
		}

		public List<ProxyParsingStructData> GetDefault()
		{
			// Builds a new list on every call. It holds one structure whose pattern accepts an
			// optional Login:Pass@ prefix before Host:Port, with a port of 2 to 5 digits, and this
			// is the same pattern that the version 5 step adds.
			return new List<ProxyParsingStructData>
						 {
							 new ProxyParsingStructData
							 {
								 Name = ProxyChecker2StringResources.прокси_с_авторизацией_пример_2,
								 ProxyParseRE = @"(?<=|\s|;|,|>)((?<Login>[^\s:@/]*):(?<Pass>[^\s:@]*)@)?(?<Host>[^\s:@/""<>#%\|]+):(?<Port>\d{2,5})"
							 }
						 };
		}
		#endregion

		private void CorrectVersion2Structs(ProxyParsingStructData @struct)
		{
			// Sets the version to 2 even when no matching entry was found, so a missing structure
			// does not stop the upgrade.
			_version = 2;
			if (@struct != null)
			{
				// Rewrites the pattern so the login and password parts exclude whitespace, colon
				// and @, and the login also excludes a slash. The separate login and password
				// patterns change only when they still hold one of the listed older values.
				@struct.ProxyParseRE = @"(?<=|\s|;|,|>)[^\s:@/]*:[^\s:@]*@(\d{1,3}\.){3}\d{1,3}:\d{2,5}";
				if (@struct.LoginParseRE == @"[\w]*(?=:[\w]*@)" || @struct.LoginParseRE == @"[^\s:@]*(?=:[^\s:@]*@)")
					@struct.LoginParseRE = @"[^\s:@/]*(?=:[^\s:@]*@)";
				if (@struct.PassParseRE == @"(?<=:)[\w]*(?=@)")
					@struct.PassParseRE = @"(?<=:)[^\s:@]*(?=@)";
			}
		}
		private void CorrectVersion3Structs(List<ProxyParsingStructData> structs)
		{
			// Adds the structure with Login, Pass, Host and Port groups; the version 5 step later
			// removes this exact pattern and adds a stricter one.
			_version = 3;
			structs.Add(
					new ProxyParsingStructData
					{
						Name = ProxyChecker2StringResources.прокси_с_авторизацией_пример_2,
						ProxyParseRE = @"(?<=|\s|;|,|>)((?<Login>[^\s:@/]*):(?<Pass>[^\s:@]*)@)?(?<Host>[^\s:@/]+):(?<Port>\d{2,5})"
					}
			);
		}
		private void CorrectVersion4Structs(List<ProxyParsingStructData> structs)
		{
			// Removes the pattern that the version 2 step writes and a plain IPv4:port pattern, so
			// entries rewritten by CorrectVersion2Structs do not survive this step.
			_version = 4;
			structs.RemoveAll(s =>
				s.ProxyParseRE == @"(?<=|\s|;|,|>)[^\s:@/]*:[^\s:@]*@(\d{1,3}\.){3}\d{1,3}:\d{2,5}" ||
				s.ProxyParseRE == @"(\d{1,3}\.){3}\d{1,3}:\d{2,5}"
			);
		}
		private void CorrectVersion5Structs(List<ProxyParsingStructData> structs)
		{
			// Swaps the version 3 structure for one whose Host group also excludes the double
			// quote, angle brackets, #, % and |. A list without the old entry still gains the new
			// one.
			_version = 5;
			structs.RemoveAll(s =>
				s.ProxyParseRE == @"(?<=|\s|;|,|>)((?<Login>[^\s:@/]*):(?<Pass>[^\s:@]*)@)?(?<Host>[^\s:@/]+):(?<Port>\d{2,5})"
			);
			structs.Add(
					new ProxyParsingStructData
					{
						Name = ProxyChecker2StringResources.прокси_с_авторизацией_пример_2,
						ProxyParseRE = @"(?<=|\s|;|,|>)((?<Login>[^\s:@/]*):(?<Pass>[^\s:@]*)@)?(?<Host>[^\s:@/""<>#%\|]+):(?<Port>\d{2,5})"
					}
			);
		}
		#region Поля
		/// <summary>
		/// Holds all loaded structures and also serves as the lock object for ParsingStructs.
		/// </summary>
		private readonly List<ProxyParsingStructData> _parsingStructs = new List<ProxyParsingStructData>();
		/// <summary>
		/// Starts at 1; Load overwrites it from settings, the upgrade steps raise it, and Save
		/// persists it.
		/// </summary>
		private int _version = 1;
		#endregion
		#region Статические поля
		private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();
		#endregion
	}
}
