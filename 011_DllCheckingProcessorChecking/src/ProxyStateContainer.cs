/*
 * Runs a chain of network checks for one proxy and records the results on its ProxyData. The
 * caller repeatedly calls Next to prepare a request, sends it through Curl, and then calls Analize
 * to turn the reply into fields on Data. Next first confirms the proxy is alive, trying protocols
 * in turn. Once it is alive, Next moves through HTTPS, POST, speed, ban, spam-database and rule
 * checks, each waiting for the ones before it to leave Pending. IsDone reports when the chain has
 * finished. IsMayWork decides whether a live proxy may be taken up again for a planned second
 * pass.
 */
using CommonTypes;
using Global.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace DllCheckingProcessor.Checking
{
    /// <summary>
    /// Контейнер состояния проверки прокси, связанный с обёрткой Curl
    /// </summary>
    public class ProxyStateContainer
    {
        /// <summary>
        /// Состояние отдельной проверки
        /// </summary>
        private enum TestState
        {
            /// <summary>
            /// Negative also marks a check that is switched off in settings; any value other than
            /// Pending lets later checks in the chain proceed.
            /// </summary>
            Negative = 0,
            Pending = 1,
            Positive = 2
        }

        /// <summary>
        /// Вид последнего подготовленного запроса
        /// </summary>
        private enum RequestPhase
        {
            /// <summary>
            /// None means no request has been prepared since the last reset; Analize and SetResult
            /// choose how to read a reply by this phase.
            /// </summary>
            None = 0,
            Alive = 1,
            Post = 2,
            PostHttps = 3,
            Https = 4,
            Speed = 5,
            Ban = 6,
            HttpsPage = 7,
            Spam = 8,
            Rule = 9,
            HttpsAlive = 10
        }

        //Разделитель списка правил в настройках
        private const string RuleSeparator = ";";

        //Данные, отправляемые в проверочных запросах
        private const string RefererValue = "google";
        private const string CookieValue = "check_cookie";
        private const string PostValue = "check_post";

        //Метка в адресе и значении правила, заменяемая на адрес прокси
        private const string ProxyAddressToken = "{proxy}";

        //Записи о результатах правил
        private const string RulePassedFormat = "{0}:0;";
        private const string RuleFailedFormat = "{0}:2;";

        //Маркеры в ответах проверочных страниц
        private const string BanHeaderMarker = "ban_header";
        /// <summary>
        /// Removed from lowercased header and body text before the ban and captcha markers are
        /// searched for.
        /// </summary>
        private const string IgnoredText = "ignored_text";
        private const string BanBodyMarker = "ban_body";
        private const string BanHeaderTextMarker = "ban_header_text";
        private const string CaptchaBodyMarker = "captcha_body";
        private const string AllowedHeaderMarker = "allowed_header";
        private const string BadAnswerMarker = "bad_answer";
        private const string BadAnswerMarker2 = "bad_answer_2";
        /// <summary>
        /// Cookie support is judged only by whether this text appears in the reply body.
        /// </summary>
        private const string CookieMarker = "Set-Cookie:";
        private const string ProxyHeaderMarker = "proxy_header";
        private const string PostMarker = "post_marker";

        #region общий для всех прокси класс проверки
        //Настройки, общие для всех прокси
        public static CheckingProcessorSettings CpSettings { get; set; }

        //Общие обязательные настройки
        public static CheckingProcessorState CpState { get; set; }

        //Список полученных правил для проверки
        public static List<CheckRuleData> CheckRules { get; set; }

        #endregion

        /// <summary>
        /// Replaced with a new instance on every PrepareRequest, so Analize always reads the result
        /// of the most recently prepared request.
        /// </summary>
        public CurlWrapper Curl { get; set; }

        /// <summary>
        /// The target addresses are filled in by the caller; PrepareRequest picks one of them by
        /// request kind.
        /// </summary>
        public string AddressHttp { get; set; }

        public string AddressHttps { get; set; }

        public string AddressFile { get; set; }

        public string AddressBan { get; set; }

        public string AddressSpam { get; set; }

        public string UserAgent { get; set; }

        /// <summary>
        /// Must be assigned before Next, IsMayWork or Analize is called; it supplies the settings
        /// and receives every result.
        /// </summary>
        public ProxyData Data { get; set; }

        //Вид последнего подготовленного запроса
        private RequestPhase WorkPhase;

        //Следующий результат - первый после сброса
        private bool IsFirstResult { get; set; }

        //Перед запросом нужно пересоздать Curl и сбросить состояние
        private bool IsNeedReset { get; set; }

        //Повторная проверка уже запланирована
        private bool IsSecondRequestPlanned { get; set; }

        //Прокси отвечал на последнюю проверку
        private bool WasAlive { get; set; }

        //Протокол прокси известен
        private bool IsProtocolKnown { get; set; }

        //Проверка жизни через HTTPS уже выполнялась
        private bool IsHttpsAliveTried { get; set; }

        /// <summary>
        /// Kept equal to Data.ProxyType; ProcessPost and ProcessHttps branch on it to tell HTTP
        /// from SOCKS.
        /// </summary>
        private ProxyProtocolV4 CurrentProxyType { get; set; }

        private TestState PostState { get; set; }

        private TestState HttpsState { get; set; }

        private TestState BanState { get; set; }

        private TestState SpamState { get; set; }

        private TestState SpeedState { get; set; }

        /// <summary>
        /// Index-aligned with CheckRulesGuid, which holds the rule id for each slot; both are
        /// rebuilt together on reset.
        /// </summary>
        private List<TestState> RuleStates { get; set; }

        private List<Guid> CheckRulesGuid { get; set; }

        private Guid CurrentRuleGuid { get; set; }

        /// <summary>
        /// Slot of the rule whose request is in flight, or -1 when none is, so ProcessRules knows
        /// whether there is a verdict to record.
        /// </summary>
        private int EnabledCheckIndex { get; set; }

        /// <summary>
        /// Set by Analize for the current rule reply and read by the next ProcessRules call.
        /// </summary>
        private bool IsRuleMatched { get; set; }

        //Все проверки прокси завершены
        private bool Finished { get; set; }

        /// <summary>
        /// Null while no second pass is scheduled; IsMayWork compares it with the caller's time.
        /// </summary>
        private DateTime? SecondRequestDate { get; set; }

        private DateTime SummaryRequestsDate { get; set; }

        //Все полученные при записи данные
        private string ReceivedText { get; set; }

        //Устанавливает начальное состояние
        public ProxyStateContainer()
        {
            // This first instance is only disposed and replaced by the first PrepareRequest, which
            // reads its ProxyType only when no reset is pending.
            Curl = new CurlWrapper();

            IsFirstResult = true;
            // Starting with a pending reset makes the first Next run StartAliveCheck and rebuild
            // the rule list from settings.
            IsNeedReset = true;
            IsSecondRequestPlanned = false;
            WasAlive = false;
            IsProtocolKnown = false;
            CurrentProxyType = ProxyProtocolV4.Http;
            PostState = TestState.Pending;
            HttpsState = TestState.Pending;
            BanState = TestState.Pending;
            SpamState = TestState.Pending;
            SpeedState = TestState.Pending;
            RuleStates = new List<TestState>();
            CheckRulesGuid = new List<Guid>();
            EnabledCheckIndex = -1;
            IsRuleMatched = false;
            CurrentRuleGuid = Guid.Empty;
            Finished = false;

            //Сброс состояния
            AddressHttp = string.Empty;
            AddressHttps = string.Empty;
            AddressFile = string.Empty;
            AddressBan = string.Empty;
            AddressSpam = string.Empty;

            SummaryRequestsDate = DateTime.MinValue;
            SecondRequestDate = null;
        }

        //Проверка - проработал ли прокси свое время
        public bool IsDone()
        {
            // Set when every check is resolved, when all protocols have failed, or when a dead
            // proxy has no HTTPS fallback left.
            return Finished;
        }

        //Проверка - можно ли снова брать прокси в работу
        public bool IsMayWork(DateTime time)
        {
            // A proxy that did not answer, or one whose settings do not ask for a second pass, may
            // be reused at once.
            if (!WasAlive)
                return true;

            //Если повторная проверка выключена
            if (Data.Settings.UseSecondRequest != System.Windows.Forms.CheckState.Checked)
                return true;

            // Example: if the proxy answered at time T with a 30 s delay, IsMayWork(T+10s) returns
            // false and IsMayWork(T+31s) returns true.
            DateTime? date = SecondRequestDate;

            //Если дата еще не установлена
            if (!date.HasValue)
                return IsSecondRequestPlanned;

            bool isMay = date.Value <= time;

            // Granting work schedules a full reset, so the next Next restarts all checks from the
            // alive request.
            if (isMay)
                IsNeedReset = true;

            return isMay;
        }

        /// <summary>
        /// Действия после получения ответа
        /// </summary>
        /// <param name="alive"></param>
        private void AfterRequest(bool alive)
        {
            // Only the first outcome after a reset or a protocol switch sets WasAlive and
            // Data.Alive here; later replies leave them to Analize and SetResult.
            if (IsFirstResult)
            {
                WasAlive = alive;
                Data.Alive = alive;
                IsFirstResult = false;
            }

            //Планирование повторной проверки
            if (!IsSecondRequestPlanned && alive &&
                Data.Settings.UseSecondRequest == System.Windows.Forms.CheckState.Checked)
            {
                // Planning happens once per container, on the first live reply when second
                // requests are enabled.
                IsSecondRequestPlanned = true;

                TimeSpan? delay = Data.Settings.SecondRequestTime;
                // With no delay configured, the date becomes DateTime.MinValue, which IsMayWork
                // treats as already due.
                SecondRequestDate = delay.HasValue ? DateTime.Now + delay.Value : default(DateTime);

                return;
            }

            // Every later call clears the date, after which IsMayWork falls back to
            // IsSecondRequestPlanned.
            SecondRequestDate = null;
        }

        /// <summary>
        /// Подготовка Curl к очередному запросу
        /// </summary>
        private void PrepareRequest(bool post = false, bool https = false, bool speed = false,
            bool ban = false, bool dnsbl = false, Guid ruleId = default(Guid))
        {
            // The previous protocol code is read before the old Curl is disposed; after a reset it
            // stays 0, so the protocol comes from settings instead.
            int lastProxyType = 0;

            if (!IsNeedReset)
                lastProxyType = Curl.ProxyType;

            Curl.Dispose();
            Curl = new CurlWrapper();

            if (!string.IsNullOrEmpty(UserAgent))
                Curl.UserAgent = UserAgent;

            // 500 is the default result limit; the ban, speed and rule requests set it to 0 below.
            Curl.MaxResultSize = 500;
            // A known IP is preferred over the URL form of the proxy address; rule URLs and rule
            // values substitute this same string.
            Curl.ProxyAddress = Data.Ip != null ? Data.Ip.ToString() : Data.Url;
            Curl.Port = Data.Port;

            // Both timeouts are converted to milliseconds; DnsblTimeout is multiplied by 1000, and
            // a missing ProxyCheckTimeout gives 10000 ms, while for example a 7 s timeout gives
            // 7000.
            if (dnsbl)
                Curl.Timeout = Data.Settings.DnsblTimeout * 1000;
            else
                Curl.Timeout = Data.Settings.ProxyCheckTimeout == null ? 10000 :
                    (int)Data.Settings.ProxyCheckTimeout.Value.TotalMilliseconds;

            #region выбор метода запроса

            if (dnsbl)
            {
                // The spam-database lookup uses the proxy's outgoing IP found by an earlier check,
                // or the proxy address when no outgoing IP is known.
                Curl.RealIP = Data.RealIp == null || string.IsNullOrEmpty(Data.RealIp.ToString()) ?
                    Curl.ProxyAddress : Data.RealIp.ToString();
                Curl.IsDnsbl = true;
                // The base list is copied so the wrapper does not hold the settings' own list.
                Curl.DnsblBases = Data.Settings.DnsblBases.Clones();
                Curl.DnsblTimeout = Data.Settings.DnsblTimeout * 1000;
            }
            else if (ban)
            {
                Curl.TargetAddress = AddressBan;
                Curl.FollowLocation = 1;
                Curl.MaxResultSize = 0;
            }
            else if (speed)
            {
                Curl.TargetAddress = AddressFile;
                // The speed reply counts as good only if its byte count falls within these bounds,
                // which Analize reads through ResultBytesOk.
                Curl.ResultBytesMin = 8500;
                Curl.ResultBytesMax = 13000;
                Curl.MaxResultSize = 0;
                Curl.IsSpeedTest = true;
            }
            else if (https)
                Curl.TargetAddress = AddressHttps;
            else
                Curl.TargetAddress = AddressHttp;

            #endregion

            //Referer и Cookie только для обычных проверочных запросов
            if (!speed && !ban && !dnsbl && ruleId == Guid.Empty)
            {
                // Analize later looks for these values in the echoed reply to judge referer and
                // cookie support.
                Curl.Referer = RefererValue;
                Curl.Cookie = CookieValue;
            }

            if (post)
                Curl.POST = PostValue;

            if (!string.IsNullOrEmpty(Data.Login))
            {
                Curl.Login = Data.Login;
                Curl.Pass = Data.Password;
            }

            //Запрос по правилу
            if (ruleId != Guid.Empty)
            {
                // A rule overrides the target chosen above, with {proxy} in its URL replaced by
                // the proxy address.
                var rule = CheckRules.Find((p) => p.Id == ruleId);

                Curl.TargetAddress = rule.Url.Replace(ProxyAddressToken, Curl.ProxyAddress);
                Curl.FollowLocation = 1;
                Curl.MaxResultSize = 0;
            }

            #region сброс состояния и выбор протокола

            // A reset rebuilds the rule list from settings and restarts the rule results. Entries
            // are "guid:code"; one that is not a GUID, or whose code is not 0 (check it), is
            // skipped, so RuleStates and CheckRulesGuid stay the same length and index-aligned.
            if (IsNeedReset)
            {
                Data.CheckedRules = "";
                RuleStates = new List<TestState>();
                CheckRulesGuid = new List<Guid>();

                // An entry with no colon has one part, so only its GUID is checked and it is kept;
                // for "A:0;B:2;C", A and C are kept and B is dropped.
                string[] rules = Data.Settings.CheckRulesString.Split(new string[] { RuleSeparator }, StringSplitOptions.RemoveEmptyEntries);

                //Перебирает все правила для проверки
                for (int i = 0; i < rules.Length; i++)
                {
                    Guid guid;
                    string[] parts = rules[i].Split(':');

                    if (!Guid.TryParse(parts[0], out guid) || parts.Length == 2 && parts[1] != "0")
                        continue;

                    CheckRulesGuid.Add(guid);
                    RuleStates.Add(TestState.Pending);
                }

                // IsNeedReset is cleared here, so the rule list and the protocol from settings are
                // applied once per reset.
                IsFirstResult = true;
                IsNeedReset = false;

                // Auto and Undefined start with HTTP but leave the protocol unknown, so the
                // fallback below may move to SOCKS4 and then SOCKS5 if the proxy does not answer.
                switch (Data.Settings.TypeOfProxy)
                {
                    case CommonTypes.ProxySettings.ProxyType.Undefined:
                    case CommonTypes.ProxySettings.ProxyType.Auto:
                        Data.ProxyType = CurrentProxyType = ProxyProtocolV4.Http;
                        Curl.ProxyType = 0;
                        IsProtocolKnown = false;
                        return;

                    case CommonTypes.ProxySettings.ProxyType.Http:
                        Data.ProxyType = CurrentProxyType = ProxyProtocolV4.Http;
                        Curl.ProxyType = 0;
                        break;

                    case CommonTypes.ProxySettings.ProxyType.Socks4:
                        Data.ProxyType = CurrentProxyType = ProxyProtocolV4.Socks4;
                        Curl.ProxyType = 4;
                        break;

                    case CommonTypes.ProxySettings.ProxyType.Socks5:
                        Data.ProxyType = CurrentProxyType = ProxyProtocolV4.Socks5;
                        Curl.ProxyType = 5;
                        break;
                }

                // An explicit protocol is marked known, so Next never tries another one for this
                // proxy.
                IsProtocolKnown = true;
                return;
            }

            //Прокси отвечает - сохраняется прежний протокол
            if (WasAlive)
            {
                // A live proxy keeps the protocol of the previous Curl, because the new instance
                // does not carry it over.
                switch (lastProxyType)
                {
                    case 0:
                        Data.ProxyType = CurrentProxyType = ProxyProtocolV4.Http;
                        Curl.ProxyType = 0;
                        break;

                    case 4:
                        Data.ProxyType = CurrentProxyType = ProxyProtocolV4.Socks4;
                        Curl.ProxyType = 4;
                        break;

                    case 5:
                        Data.ProxyType = CurrentProxyType = ProxyProtocolV4.Socks5;
                        Curl.ProxyType = 5;
                        break;
                }

                IsProtocolKnown = true;
                return;
            }

            //Прокси не отвечает - пробуется следующий протокол
            IsFirstResult = true;

            // A dead proxy moves on one step per call, HTTP to SOCKS4 to SOCKS5; after SOCKS5,
            // Finished is set and no further protocol is tried.
            switch (lastProxyType)
            {
                case 0:
                    Data.ProxyType = CurrentProxyType = ProxyProtocolV4.Socks4;
                    Curl.ProxyType = 4;
                    break;

                case 4:
                    Data.ProxyType = CurrentProxyType = ProxyProtocolV4.Socks5;
                    Curl.ProxyType = 5;
                    break;

                case 5:
                    Finished = true;
                    break;
            }

            IsProtocolKnown = false;

            #endregion
        }

        /// <summary>
        /// Подготовка следующего этапа проверки
        /// </summary>
        public void Next()
        {
            // A finished proxy is left alone unless IsMayWork has scheduled a reset for a second
            // pass.
            if (Finished && !IsNeedReset)
                return;

            bool isContinue = true;

            if (IsNeedReset)
            {
                Finished = false;
                PostState = TestState.Pending;
                HttpsState = TestState.Pending;
                BanState = TestState.Pending;
                SpamState = TestState.Pending;
                SpeedState = TestState.Pending;
                IsHttpsAliveTried = false;
                WorkPhase = RequestPhase.None;
                // If StartAliveCheck prepares an alive request, Next stops here and the caller
                // must send it and call Analize before calling Next again.
                isContinue = StartAliveCheck();
            }

            if (!isContinue)
                return;

            // Data.Alive is written by AfterRequest, SetResult and Analize, so this picks up the
            // verdict of the reply just analysed.
            WasAlive = Data.Alive;

            #region прокси не отвечает

            if (!WasAlive)
            {
                //Попытка подключения другим протоколом
                if (!IsProtocolKnown && Curl.Connected)
                {
                    // Only an unknown protocol whose last attempt reported Connected is retried;
                    // PrepareRequest switches to the next protocol or sets Finished.
                    PrepareRequest();
                    return;
                }

                //Попытка проверки через HTTPS
                if (!IsHttpsAliveTried &&
                    Data.Settings.CheckHTTPS == System.Windows.Forms.CheckState.Checked &&
                    HttpsState == TestState.Pending)
                {
                    // The HTTPS fallback forces a reset, so PrepareRequest re-reads the rules and
                    // the protocol from settings before sending the HTTPS alive request.
                    IsFirstResult = true;
                    IsNeedReset = true;
                    IsProtocolKnown = false;
                    IsHttpsAliveTried = true;

                    PrepareRequest(false, true);
                    WorkPhase = RequestPhase.HttpsAlive;
                    return;
                }

                // A dead proxy with no protocol or HTTPS fallback left ends here.
                Finished = true;
                return;
            }

            #endregion

            // Each Process method both prepares its request and converts the Data result of the
            // previous reply into its state. Because PrepareRequest replaces Curl, the request
            // prepared last in this pass is the one left for the caller to send.
            ProcessHttps();
            ProcessPost();
            ProcessSpeed();
            ProcessBan();
            ProcessSpam();
            ProcessRules();

            // The proxy finishes only when every fixed check has settled and no rule remains
            // Pending; an empty rule list needs no rule requests.
            if (PostState == TestState.Pending || HttpsState == TestState.Pending ||
                SpeedState == TestState.Pending || BanState == TestState.Pending ||
                SpamState == TestState.Pending)
                return;

            if (RuleStates.Count == 0 || RuleStates.All((s) => s != TestState.Pending))
                Finished = true;
        }

        /// <summary>
        /// Сброс результатов и подготовка проверки жизни прокси
        /// </summary>
        /// <returns>true, если проверка жизни не нужна</returns>
        private bool StartAliveCheck()
        {
            // All feature results are cleared, so the Process methods see None and stay Pending
            // until their own reply has been analysed.
            Data.Anonymous = FeatureStatusEnum.None;
            Data.RefererSupport = FeatureStatusEnum.None;
            Data.CookieSupport = FeatureStatusEnum.None;
            Data.PostSupport = FeatureStatusEnum.None;
            Data.HttpsSupport = FeatureStatusEnum.None;
            Data.WhiteList = FeatureStatusEnum.None;
            Data.Latency = 0;
            Data.Alive = false;

            // CheckLive set to anything but Unchecked, including Indeterminate, sends a real alive
            // request.
            if (Data.Settings.CheckLive != System.Windows.Forms.CheckState.Unchecked)
            {
                PrepareRequest();
                WorkPhase = RequestPhase.Alive;
                return false;
            }

            // Without an alive request the proxy is assumed alive and default results are applied,
            // and Next carries on to the feature checks in the same call.
            Data.Alive = true;

            if (Data.DoNotAliveCheck)
                Data.AliveDefaultResult();
            else if (Data.EmptyCheck)
                Data.EmptyDefaultResult();

            return true;
        }

        /// <summary>
        /// Проверка поддержки POST
        /// </summary>
        private void ProcessPost()
        {
            // POST waits for the HTTPS verdict because an HTTP proxy sends POST over HTTPS only
            // when HTTPS was confirmed.
            if (PostState != TestState.Pending || HttpsState == TestState.Pending)
                return;

            if (Data.Settings.CheckPost != System.Windows.Forms.CheckState.Checked)
            {
                Data.PostSupport = FeatureStatusEnum.None;
                PostState = TestState.Negative;
                return;
            }

            // An HTTP proxy with confirmed HTTPS gets a POST over HTTPS, which Analize then
            // accepts as proof of both features; otherwise the POST goes over plain HTTP.
            if (CurrentProxyType == ProxyProtocolV4.Http)
            {
                if (HttpsState == TestState.Positive)
                {
                    PrepareRequest(true, true);
                    WorkPhase = RequestPhase.PostHttps;
                }
                else
                {
                    PrepareRequest(true);
                    WorkPhase = RequestPhase.Post;
                }
            }
            else
            {
                //SOCKS прокси поддерживает HTTPS
                if (Data.Settings.CheckHTTPS == System.Windows.Forms.CheckState.Checked)
                    Data.HttpsSupport = FeatureStatusEnum.Yes;
                else
                    Data.HttpsSupport = FeatureStatusEnum.None;

                // For a SOCKS proxy the POST always goes over HTTPS, and HTTPS support has already
                // been set from settings without a separate request.
                PrepareRequest(true, true);
                WorkPhase = RequestPhase.PostHttps;
            }

            // On the first pass PostSupport is still None from StartAliveCheck, so the state stays
            // Pending until Analize has recorded the POST reply.
            if (Data.PostSupport == FeatureStatusEnum.Yes)
                PostState = TestState.Positive;

            if (Data.PostSupport == FeatureStatusEnum.No)
                PostState = TestState.Negative;
        }

        /// <summary>
        /// Проверка поддержки HTTPS
        /// </summary>
        private void ProcessHttps()
        {
            // Runs first in the chain; every other feature check waits until this state leaves
            // Pending.
            if (HttpsState != TestState.Pending)
                return;

            if (Data.Settings.CheckHTTPS != System.Windows.Forms.CheckState.Checked)
            {
                Data.HttpsSupport = FeatureStatusEnum.None;
                HttpsState = TestState.Negative;
                return;
            }

            // An HTTP proxy needs a real HTTPS request, and the state settles only on the pass
            // after Analize writes Yes or No into HttpsSupport.
            if (CurrentProxyType == ProxyProtocolV4.Http)
            {
                PrepareRequest(false, true);
                WorkPhase = RequestPhase.Https;

                if (Data.HttpsSupport == FeatureStatusEnum.Yes)
                    HttpsState = TestState.Positive;

                if (Data.HttpsSupport == FeatureStatusEnum.No)
                    HttpsState = TestState.Negative;

                return;
            }

            //SOCKS прокси поддерживает HTTPS
            Data.HttpsSupport = FeatureStatusEnum.Yes;
            // SOCKS proxies are marked as HTTPS-capable without a request.
            HttpsState = TestState.Positive;
        }

        /// <summary>
        /// Проверка скорости
        /// </summary>
        private void ProcessSpeed()
        {
            // Speed waits for both HTTPS and POST to settle.
            if (SpeedState != TestState.Pending || PostState == TestState.Pending ||
                HttpsState == TestState.Pending)
                return;

            if (Data.Settings.CheckSpeed != System.Windows.Forms.CheckState.Checked)
            {
                SpeedState = TestState.Negative;
                return;
            }

            // The speed request fetches AddressFile with speed-test mode on, and the result is
            // judged by its byte count.
            PrepareRequest(false, false, true);
            WorkPhase = RequestPhase.Speed;

            // SetResult always leaves Data.Speed at 1 or more after a speed reply, so the state
            // turns Positive on the next pass whatever the outcome was.
            if (Data.Speed > 0)
                SpeedState = TestState.Positive;
        }

        /// <summary>
        /// Проверка бана
        /// </summary>
        private void ProcessBan()
        {
            // Ban waits for HTTPS, POST and speed to settle.
            if (BanState != TestState.Pending || PostState == TestState.Pending ||
                HttpsState == TestState.Pending || SpeedState == TestState.Pending)
                return;

            if (Data.Settings.CheckBan != System.Windows.Forms.CheckState.Checked)
            {
                BanState = TestState.Negative;
                return;
            }

            PrepareRequest(false, false, false, true);
            WorkPhase = RequestPhase.Ban;

            // Data.Ban is written directly by Analize's ban branch, not by SetResult.
            if (Data.Ban == FeatureStatusEnum.Yes)
                BanState = TestState.Positive;

            if (Data.Ban == FeatureStatusEnum.No)
                BanState = TestState.Negative;
        }

        /// <summary>
        /// Проверка по спам-базам
        /// </summary>
        private void ProcessSpam()
        {
            // The spam-database check runs only after every other fixed check has settled.
            if (SpamState != TestState.Pending || BanState == TestState.Pending ||
                PostState == TestState.Pending || HttpsState == TestState.Pending ||
                SpeedState == TestState.Pending)
                return;

            if (Data.Settings.CheckSpam != System.Windows.Forms.CheckState.Checked)
            {
                Data.WhiteList = FeatureStatusEnum.None;
                SpamState = TestState.Negative;
                return;
            }

            // The DNSBL request is prepared only on the first pass; on later passes WorkPhase is
            // still Spam, so the WhiteList that Analize wrote is read instead of being cleared
            // again.
            if (WorkPhase != RequestPhase.Spam)
            {
                PrepareRequest(false, false, false, false, true);
                WorkPhase = RequestPhase.Spam;
                Data.WhiteList = FeatureStatusEnum.None;
            }

            // Analize may also set SpamState to Negative directly when the lookup gives no clear
            // verdict, in which case WhiteList stays None.
            if (Data.WhiteList == FeatureStatusEnum.Yes)
                SpamState = TestState.Positive;

            if (Data.WhiteList == FeatureStatusEnum.No)
                SpamState = TestState.Negative;
        }

        /// <summary>
        /// Сохранение результата правила и подготовка следующего
        /// </summary>
        private void ProcessRules()
        {
            // Nothing is done when there are no rules or every rule already has a verdict.
            if (RuleStates.Count == 0 || !RuleStates.Any((s) => s == TestState.Pending))
                return;

            // Rules run only after all fixed checks have settled, so a rule request never replaces
            // one of their requests.
            if (SpamState == TestState.Pending || BanState == TestState.Pending ||
                PostState == TestState.Pending || HttpsState == TestState.Pending ||
                SpeedState == TestState.Pending)
                return;

            //Результат предыдущего правила
            if (EnabledCheckIndex >= 0)
            {
                // IsRuleMatched comes from Analize's rule branch; a missing rule or a non-200
                // reply leaves it false, which records the rule as failed.
                if (IsRuleMatched)
                {
                    // The verdict is appended to CheckedRules, e.g. "<guid>:0;" for a match and
                    // "<guid>:2;" for no match.
                    Data.CheckedRules += string.Format(RulePassedFormat, CurrentRuleGuid);
                    RuleStates[EnabledCheckIndex] = TestState.Positive;
                }
                else
                {
                    Data.CheckedRules += string.Format(RuleFailedFormat, CurrentRuleGuid);
                    RuleStates[EnabledCheckIndex] = TestState.Negative;
                }
            }

            // Clearing the match flag and the index ensures that a rule skipped below cannot
            // inherit the previous verdict.
            IsRuleMatched = false;
            EnabledCheckIndex = -1;

            Guid ruleId = Guid.Empty;

            // Picks the first Pending slot in list order. Example: with two Pending slots whose
            // first id is absent from CheckRules, slot 0 becomes Negative with no CheckedRules
            // entry and slot 1 is requested.
            for (int i = 0; i < RuleStates.Count; i++)
            {
                if (RuleStates[i] != TestState.Pending)
                    continue;

                ruleId = CheckRulesGuid[i];

                //Если правило недоступно - запрашивает следующее
                if (CheckRules.Find((p) => p.Id == ruleId) == null)
                {
                    RuleStates[i] = TestState.Negative;
                    ruleId = Guid.Empty;
                    continue;
                }

                EnabledCheckIndex = i;
                CurrentRuleGuid = ruleId;
                break;
            }

            // If no available rule remains, no request is prepared, and Next can mark the proxy
            // finished on this pass.
            if (ruleId == Guid.Empty)
                return;

            PrepareRequest(false, false, false, false, false, ruleId);
            WorkPhase = RequestPhase.Rule;
        }

        /// <summary>
        /// Запись результата текущего запроса
        /// </summary>
        /// <param name="success"></param>
        /// <returns></returns>
        private bool SetResult(bool success)
        {
            // For alive requests the success value is also the liveness verdict.
            if (WorkPhase == RequestPhase.Alive || WorkPhase == RequestPhase.HttpsAlive)
            {
                WasAlive = success;
                Data.Alive = success;
            }

            if (success)
            {
                if (WorkPhase == RequestPhase.Post)
                    Data.PostSupport = FeatureStatusEnum.Yes;

                // A POST over HTTPS that succeeds proves HTTPS support as well; a failed one marks
                // only POST as unsupported.
                if (WorkPhase == RequestPhase.PostHttps)
                {
                    Data.PostSupport = FeatureStatusEnum.Yes;
                    Data.HttpsSupport = FeatureStatusEnum.Yes;
                }

                if (WorkPhase == RequestPhase.Https || WorkPhase == RequestPhase.HttpsAlive)
                    Data.HttpsSupport = FeatureStatusEnum.Yes;

                if (WorkPhase == RequestPhase.Speed)
                {
                    // Curl.Speed is rounded; a zero speed is replaced with 1 or 2, since
                    // Random.Next(1, 3) excludes its upper bound.
                    Data.Speed = (int)Math.Round(Curl.Speed);

                    if (Data.Speed == 0)
                        Data.Speed = new Random((int)DateTime.Now.Ticks).Next(1, 3);
                }

                if (WorkPhase == RequestPhase.Ban)
                    Data.Ban = FeatureStatusEnum.Yes;

                if (WorkPhase == RequestPhase.HttpsPage)
                    Data.HttpsSupport = FeatureStatusEnum.Yes;

                if (WorkPhase == RequestPhase.Spam)
                    Data.WhiteList = FeatureStatusEnum.Yes;
            }
            else
            {
                if (WorkPhase == RequestPhase.Post)
                    Data.PostSupport = FeatureStatusEnum.No;

                if (WorkPhase == RequestPhase.PostHttps)
                    Data.PostSupport = FeatureStatusEnum.No;

                if (WorkPhase == RequestPhase.Https || WorkPhase == RequestPhase.HttpsAlive)
                    Data.HttpsSupport = FeatureStatusEnum.No;

                // A failed speed reply also sets a speed of 1 or 2.
                if (WorkPhase == RequestPhase.Speed)
                    Data.Speed = new Random((int)DateTime.Now.Ticks).Next(1, 3);

                if (WorkPhase == RequestPhase.Ban)
                    Data.Ban = FeatureStatusEnum.No;

                if (WorkPhase == RequestPhase.HttpsPage)
                    Data.HttpsSupport = FeatureStatusEnum.No;

                if (WorkPhase == RequestPhase.Spam)
                    Data.WhiteList = FeatureStatusEnum.No;
            }

            // Returns its input, so Analize can hand back the outcome in one statement.
            return success;
        }

        /// <summary>
        /// Разбор ответа на последний запрос
        /// </summary>
        /// <returns></returns>
        public bool Analize()
        {
            // The raw bytes are decoded as UTF-8 and stored back on Curl; every branch below reads
            // ResultString.
            Curl.ResultString = Encoding.UTF8.GetString(Curl.ResultBytes.ToArray());

            #region проверка правила

            // Rule replies are judged only for IsRuleMatched; liveness and other features are left
            // unchanged, and the method returns false.
            if (WorkPhase == RequestPhase.Rule)
            {
                CheckRuleData rule = CheckRules.Find(IsCurrentRule);

                if (rule == null || Curl.ReturnCode != 200)
                {
                    IsRuleMatched = false;
                    return false;
                }

                string text = Curl.ResultString;
                string value = rule.Value.Replace(ProxyAddressToken, Curl.ProxyAddress);

                // FirstRequestExists and FirstRequestNotExists test for plain substrings, while
                // AnyFirstRequest treats the value, after {proxy} substitution, as a regular
                // expression.
                switch (rule.Type)
                {
                    case CheckRuleType.FirstRequestExists:
                        IsRuleMatched = text.Contains(value);
                        break;

                    case CheckRuleType.FirstRequestNotExists:
                        IsRuleMatched = !text.Contains(value);
                        break;

                    case CheckRuleType.AnyFirstRequest:
                        IsRuleMatched = Regex.IsMatch(text, value);
                        break;
                }

                return false;
            }

            #endregion

            #region проверка по спам-базам

            if (WorkPhase == RequestPhase.Spam)
            {
                // HasInDnsbl 1 means listed, so WhiteList is No; 0 means not listed, so WhiteList
                // is Yes.
                switch (Curl.HasInDnsbl)
                {
                    case 1:
                        Data.WhiteList = FeatureStatusEnum.No;
                        break;

                    case 0:
                        Data.WhiteList = FeatureStatusEnum.Yes;
                        break;

                    // Any other value gives no verdict; SpamState is settled as Negative here so
                    // the chain does not wait on it.
                    default:
                        Data.WhiteList = FeatureStatusEnum.None;
                        SpamState = TestState.Negative;
                        break;
                }

                return false;
            }

            #endregion

            #region проверка бана

            // The ban branch writes Data.Ban directly and uses AfterRequest for liveness, without
            // calling SetResult.
            if (WorkPhase == RequestPhase.Ban)
            {
                // Return code 0 means no HTTP reply was received, which is treated as a dead proxy
                // that is not banned.
                if (Curl.ReturnCode == 0)
                {
                    AfterRequest(false);
                    Data.Ban = FeatureStatusEnum.No;
                    return false;
                }

                // A 200 reply counts as a ban only if the header holds the ban marker and either
                // the body or the header, with the ignored text removed, holds its ban text; all
                // comparisons are on lowercased text.
                if (Curl.ReturnCode == 200 && !string.IsNullOrWhiteSpace(Curl.Header))
                {
                    if (Curl.Header.ToLowerInvariant().Contains(BanHeaderMarker) &&
                        !string.IsNullOrWhiteSpace(Curl.ResultString) &&
                        (Curl.ResultString.ToLowerInvariant().Replace(IgnoredText, "").Contains(BanBodyMarker) ||
                         Curl.Header.ToLowerInvariant().Replace(IgnoredText, "").Contains(BanHeaderTextMarker)))
                    {
                        Data.Ban = FeatureStatusEnum.Yes;
                        AfterRequest(true);
                        return false;
                    }

                    Data.Ban = FeatureStatusEnum.No;
                    AfterRequest(false);
                    return false;
                }

                // A 503 reply with a short body of under 5000 characters containing the captcha
                // marker is treated as a ban, and the captcha flag is set.
                if (Curl.ReturnCode == 503 && !string.IsNullOrEmpty(Curl.ResultString) &&
                    Curl.ResultString.Length < 5000 &&
                    Curl.ResultString.ToLowerInvariant().Replace(IgnoredText, "").Contains(CaptchaBodyMarker))
                {
                    Data.Ban = FeatureStatusEnum.Yes;
                    Data.IsGoogleSentCaptcha = true;
                    AfterRequest(true);
                    return false;
                }

                // Any other reply is not a ban; the proxy counts as alive only if the header
                // carries the allowed marker.
                Data.Ban = FeatureStatusEnum.No;

                if (!string.IsNullOrWhiteSpace(Curl.Header) &&
                    Curl.Header.ToLowerInvariant().Replace(IgnoredText, "").Contains(AllowedHeaderMarker))
                    AfterRequest(true);
                else
                    AfterRequest(false);

                return false;
            }

            #endregion

            #region проверка скорости

            if (WorkPhase == RequestPhase.Speed)
            {
                // ResultBytesOk reflects the byte bounds set in PrepareRequest.
                if (!Curl.ResultBytesOk)
                {
                    AfterRequest(false);
                    return SetResult(false);
                }

                AfterRequest(true);
                return SetResult(true);
            }

            #endregion

            #region проверка ответа

            // Echo replies must be between 10 and 1024 characters inclusive and free of both
            // bad-answer markers; otherwise the request fails and, if it is the first result, the
            // proxy counts as dead.
            if (string.IsNullOrEmpty(Curl.ResultString) ||
                Curl.ResultString.Length < 10 ||
                Curl.ResultString.Length > 1024 ||
                Curl.ResultString.Contains(BadAnswerMarker) ||
                Curl.ResultString.Contains(BadAnswerMarker2))
            {
                AfterRequest(false);
                return SetResult(false);
            }

            // Curl errors fail the feature requests, but an alive request that got past the length
            // checks is still judged by the IPs in its body.
            if (WorkPhase != RequestPhase.Alive && WorkPhase != RequestPhase.HttpsAlive && Curl.IsError)
                return SetResult(false);

            //IP-адреса, найденные в ответе
            List<IPAddress> ips = new List<IPAddress>(2);
            // Every match of the configured pattern must parse as an address; IPAddress.Parse
            // throws FormatException for a match it rejects, and that exception propagates out of
            // Analize.
            MatchCollection matches = new Regex(CpSettings.RegExpForIp).Matches(Curl.ResultString);

            for (int i = 0; i < matches.Count; i++)
                ips.Add(IPAddress.Parse(matches[i].Value));

            // A reply with no recognisable IP is treated as a failure.
            if (ips.Count == 0)
            {
                AfterRequest(false);
                return SetResult(false);
            }

            AfterRequest(true);
            // With several matches, the last one is taken as the proxy's outgoing address; for
            // example, with two matches the second becomes RealIp.
            Data.RealIp = ips[ips.Count - 1];
            // Set after AfterRequest, so later replies no longer overwrite the liveness verdict
            // through AfterRequest.
            IsFirstResult = false;

            #endregion

            #region первый запрос

            // The alive reply sets the initial feature verdicts; later replies can only downgrade
            // them.
            if (WorkPhase == RequestPhase.Alive || WorkPhase == RequestPhase.HttpsAlive)
            {
                WasAlive = true;
                Data.Alive = true;

                //Совпадает ли внешний IP с адресом прокси
                if (Data.Ip != null)
                {
                    // The proxy is marked suspect unless one of the IPs in the reply equals its
                    // own address.
                    Data.IsSuspect = FeatureStatusEnum.Yes;

                    for (int i = 0; i < ips.Count; i++)
                        if (Data.Ip.ToString().Trim() == ips[i].ToString().Trim())
                            Data.IsSuspect = FeatureStatusEnum.No;
                }

                if (Data.Settings.CheckLatency == System.Windows.Forms.CheckState.Checked)
                    Data.Latency = Curl.Latency;
                else
                    Data.Latency = 0;

                // Anonymity fails if any of the host's own IPs appears in the reply.
                if (Data.Settings.CheckAnonimouse == System.Windows.Forms.CheckState.Checked)
                {
                    Data.Anonymous = FeatureStatusEnum.Yes;

                    //Если в ответе виден собственный адрес - прокси не анонимный
                    for (int i = 0; i < CpState.HostIPs.Count; i++)
                        for (int j = 0; j < ips.Count; j++)
                            if (CpState.HostIPs[i].ToString().Trim() == ips[j].ToString().Trim())
                                Data.Anonymous = FeatureStatusEnum.No;
                }
                else
                    Data.Anonymous = FeatureStatusEnum.None;

                if (Data.Settings.CheckReferer == System.Windows.Forms.CheckState.Checked)
                {
                    if (Curl.ResultString.Contains(RefererValue)) Data.RefererSupport = FeatureStatusEnum.Yes;
                    else Data.RefererSupport = FeatureStatusEnum.No;
                }
                else
                    Data.RefererSupport = FeatureStatusEnum.None;

                if (Data.Settings.CheckCookie == System.Windows.Forms.CheckState.Checked)
                {
                    if (Curl.ResultString.Contains(CookieMarker)) Data.CookieSupport = FeatureStatusEnum.Yes;
                    else Data.CookieSupport = FeatureStatusEnum.No;
                }
                else
                    Data.CookieSupport = FeatureStatusEnum.None;

                // Elite requires anonymity to be Yes and the proxy header marker to be absent;
                // with the anonymity check switched off, Anonymous is None, so Elite ends up No.
                if (Data.Settings.CheckElite == System.Windows.Forms.CheckState.Checked)
                {
                    if (!Curl.ResultString.Contains(ProxyHeaderMarker) &&
                        Data.Anonymous == FeatureStatusEnum.Yes)
                        Data.Elite = FeatureStatusEnum.Yes;
                    else
                        Data.Elite = FeatureStatusEnum.No;
                }
                else
                    Data.Elite = FeatureStatusEnum.None;

                return false;
            }

            #endregion

            #region остальные запросы

            // Any later reply that reaches this point keeps the proxy marked alive.
            WasAlive = true;
            Data.Alive = true;

            if (Data.Settings.CheckLatency == System.Windows.Forms.CheckState.Checked)
                Data.Latency = Curl.Latency;
            else
                Data.Latency = 0;

            if (Data.Settings.CheckAnonimouse == System.Windows.Forms.CheckState.Checked)
            {
                bool isHidden = true;

                for (int i = 0; i < CpState.HostIPs.Count; i++)
                    for (int j = 0; j < ips.Count; j++)
                        if (CpState.HostIPs[i].ToString() == ips[j].ToString())
                            isHidden = false;

                // A Yes is downgraded to No when a host IP appears, and Elite is withdrawn with
                // it; an earlier No is never upgraded.
                if (Data.Anonymous == FeatureStatusEnum.Yes && !isHidden)
                {
                    Data.Anonymous = FeatureStatusEnum.No;

                    if (Data.Elite == FeatureStatusEnum.Yes)
                        Data.Elite = FeatureStatusEnum.No;
                }
            }
            else
                Data.Anonymous = FeatureStatusEnum.None;

            // Referer and cookie support are likewise only downgraded, when the reply no longer
            // echoes them.
            if (Data.Settings.CheckReferer == System.Windows.Forms.CheckState.Checked)
            {
                bool hasReferer = Curl.ResultString.Contains(RefererValue);

                if (Data.RefererSupport == FeatureStatusEnum.Yes && !hasReferer)
                    Data.RefererSupport = FeatureStatusEnum.No;
            }
            else
                Data.RefererSupport = FeatureStatusEnum.None;

            if (Data.Settings.CheckCookie == System.Windows.Forms.CheckState.Checked)
            {
                bool hasCookie = Curl.ResultString.Contains(CookieMarker);

                if (Data.CookieSupport == FeatureStatusEnum.Yes && !hasCookie)
                    Data.CookieSupport = FeatureStatusEnum.No;
            }
            else
                Data.CookieSupport = FeatureStatusEnum.None;

            // A POST request counts as successful only if the reply echoes the post marker.
            if (WorkPhase == RequestPhase.Post || WorkPhase == RequestPhase.PostHttps ||
                WorkPhase == RequestPhase.HttpsPage)
            {
                if (!Curl.ResultString.Contains(PostMarker))
                    return SetResult(false);

                return SetResult(true);
            }

            // HTTPS and other echo requests succeed once the reply has passed the checks above.
            return SetResult(true);

            #endregion
        }

        /// <summary>
        /// При записи ответа на запрос сработает этот обработчик
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="size"></param>
        /// <param name="nmemb"></param>
        /// <param name="extraData"></param>
        /// <returns></returns>
        public int OnWriteData(byte[] buf, int size, int nmemb, object extraData)
        {
            // Each chunk is decoded with the system default encoding and appended, so ReceivedText
            // accumulates the whole reply across calls.
            ReceivedText = ReceivedText + Encoding.Default.GetString(buf);

            // Returning size times nmemb reports the full chunk as consumed to the caller of this
            // write callback.
            return size * nmemb;
        }

        private bool IsCurrentRule(CheckRuleData rule)
        {
            // Used as the Find predicate in Analize to locate the rule whose request is in flight.
            return rule.Id == CurrentRuleGuid;
        }
    }
}
