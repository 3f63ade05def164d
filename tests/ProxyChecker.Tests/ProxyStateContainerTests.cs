using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Windows.Forms;
using CommonTypes;
using DllCheckingProcessor.Checking;
using Xunit;

namespace ProxyChecker.Tests
{
    [CollectionDefinition("ProxyStateContainer", DisableParallelization = true)]
    public class ProxyStateContainerCollection
    {
    }

    /// <summary>
    /// The rules by which a worker turns the answers to its requests into a proxy's verdicts.
    /// A container prepares one request per Next; the test fills in the answer and analyses it.
    /// </summary>
    [Collection("ProxyStateContainer")]
    public class ProxyStateContainerTests
    {
        private const string ProxyIp = "192.0.2.10";
        private const string HostIp = "198.51.100.1";
        private const string EchoPage = "REMOTE_ADDR=" + ProxyIp + "\nHTTP_REFERER=google\nSet-Cookie: check_cookie";

        private static ProxyStateContainer Start(Action<ProxySettings> configure, List<CheckRuleData> rules = null)
        {
            ProxyStateContainer.CpSettings = new CheckingProcessorSettings();
            ProxyStateContainer.CpState = new CheckingProcessorState {HostIPs = new List<IPAddress> {IPAddress.Parse(HostIp)}};
            ProxyStateContainer.CheckRules = rules ?? new List<CheckRuleData>();
            var settings = new ProxySettings
            {
                CheckLive = CheckState.Checked,
                CheckAnonimouse = CheckState.Checked,
                CheckElite = CheckState.Checked,
                CheckReferer = CheckState.Checked,
                CheckCookie = CheckState.Checked,
                TypeOfProxy = ProxySettings.ProxyType.Http,
                AddressBan = "http://search.test/?q=proxy"
            };
            configure?.Invoke(settings);
            var container = new ProxyStateContainer
            {
                Data = new ProxyData {Ip = IPAddress.Parse(ProxyIp), Port = 3128, Settings = settings},
                AddressHttp = "http://judge.test/proxy.php",
                AddressHttps = "https://judge.test/proxy.php"
            };
            container.AddressBan = container.Data.Settings.AddressBan;
            container.Next();
            return container;
        }

        private static void Answer(ProxyStateContainer container, string page, long code = 200, string header = null)
        {
            container.Curl.Connected = true;
            container.Curl.ReturnCode = code;
            container.Curl.Header = header;
            container.Curl.ResultBytes.AddRange(Encoding.UTF8.GetBytes(page));
            container.Analize();
            container.Next();
        }

        [Collection("ProxyStateContainer")]
        public class BadAnswer
        {
            [Fact]
            public void PageWithBadAnswerMarkerIsNoAnswerEvenWithAnAddress()
            {
                var container = Start(null);
                Answer(container, EchoPage + "\nbad_answer");

                Assert.True(container.IsDone());
                Assert.False(container.Data.Alive);
            }

            [Fact]
            public void PageLongerThan1024CharactersIsNoAnswer()
            {
                var container = Start(null);
                Answer(container, EchoPage + new string(' ', 1024));

                Assert.False(container.Data.Alive);
            }
        }

        [Collection("ProxyStateContainer")]
        public class IpParse
        {
            [Fact]
            public void PageWithoutAnAddressIsNoAnswer()
            {
                var container = Start(null);
                Answer(container, "REMOTE_ADDR=unknown, HTTP_REFERER=google");

                Assert.False(container.Data.Alive);
            }

            [Fact]
            public void ProxyGivenByHostNameThatAnswersIsAlive()
            {
                var container = Start(null);
                container.Data.Ip = null;
                container.Data.Url = "proxy.test";
                Answer(container, EchoPage);

                Assert.True(container.Data.Alive);
            }

            [Fact]
            public void OwnAddressInPageMakesProxyTransparentAndNotElite()
            {
                var container = Start(null);
                Answer(container, EchoPage + "\nHTTP_X_FORWARDED_FOR=" + HostIp);

                Assert.True(container.Data.Alive);
                Assert.Equal(FeatureStatusEnum.No, container.Data.Anonymous);
                Assert.Equal(FeatureStatusEnum.No, container.Data.Elite);
                Assert.Equal(IPAddress.Parse(HostIp), container.Data.RealIp);
            }

            [Fact]
            public void OtherAddressThanTheProxysMakesItSuspect()
            {
                var container = Start(null);
                Answer(container, "REMOTE_ADDR=203.0.113.7");

                Assert.True(container.Data.Alive);
                Assert.Equal(FeatureStatusEnum.Yes, container.Data.IsSuspect);
                Assert.Equal(FeatureStatusEnum.Yes, container.Data.Anonymous);
            }

            [Fact]
            public void ProxyHeaderInPageKeepsAnAnonymousProxyFromElite()
            {
                var container = Start(null);
                Answer(container, EchoPage + "\nproxy_header");

                Assert.Equal(FeatureStatusEnum.Yes, container.Data.Anonymous);
                Assert.Equal(FeatureStatusEnum.No, container.Data.Elite);
                Assert.Equal(FeatureStatusEnum.No, container.Data.IsSuspect);
            }
        }

        [Collection("ProxyStateContainer")]
        public class Ban
        {
            private static ProxyStateContainer AtBanRequest()
            {
                var container = Start(s => s.CheckBan = CheckState.Checked);
                Answer(container, EchoPage);
                Assert.Equal("http://search.test/?q=proxy", container.Curl.TargetAddress);
                return container;
            }

            [Fact]
            public void BanMarkersInA200AnswerMeanBanned()
            {
                var container = AtBanRequest();
                Answer(container, "<p>ban_body</p>", 200, "HTTP/1.1 200 OK\r\nX-Block: ban_header");

                Assert.Equal(FeatureStatusEnum.Yes, container.Data.Ban);
                Assert.False(container.Data.IsGoogleSentCaptcha);
                Assert.True(container.IsDone());
            }

            [Fact]
            public void ShortCaptchaPageWith503MeansBannedWithCaptcha()
            {
                var container = AtBanRequest();
                Answer(container, "<form>captcha_body</form>", 503, "HTTP/1.1 503 Service Unavailable");

                Assert.Equal(FeatureStatusEnum.Yes, container.Data.Ban);
                Assert.True(container.Data.IsGoogleSentCaptcha);
            }

            [Fact]
            public void AllowedAnswerMeansNotBanned()
            {
                var container = AtBanRequest();
                Answer(container, "<p>results</p>", 200, "HTTP/1.1 200 OK\r\nX-Pass: allowed_header");

                Assert.Equal(FeatureStatusEnum.No, container.Data.Ban);
                Assert.True(container.Data.Alive);
                Assert.True(container.IsDone());
            }
        }

        [Collection("ProxyStateContainer")]
        public class Support
        {
            [Fact]
            public void RefererAndCookieAreReadFromTheEchoedHeaders()
            {
                var container = Start(null);
                Answer(container, "REMOTE_ADDR=" + ProxyIp + "\nHTTP_REFERER=-");

                Assert.Equal(FeatureStatusEnum.No, container.Data.RefererSupport);
                Assert.Equal(FeatureStatusEnum.No, container.Data.CookieSupport);
                Assert.True(container.IsDone());
            }

            [Fact]
            public void PostIsSupportedWhenTheMarkerComesBack()
            {
                var container = Start(s => s.CheckPost = CheckState.Checked);
                Answer(container, EchoPage);
                Assert.Equal("check_post", container.Curl.POST);
                Answer(container, EchoPage + "\npost_marker");
                container.Next();

                Assert.Equal(FeatureStatusEnum.Yes, container.Data.PostSupport);
                Assert.True(container.IsDone());
            }

            [Fact]
            public void PostPageWithoutMarkerMeansNoPostAndALaterPageCanOnlyDowngrade()
            {
                var container = Start(s => s.CheckPost = CheckState.Checked);
                Answer(container, EchoPage);
                Answer(container, "REMOTE_ADDR=" + ProxyIp + "\nSet-Cookie: check_cookie");
                container.Next();

                Assert.Equal(FeatureStatusEnum.No, container.Data.PostSupport);
                Assert.Equal(FeatureStatusEnum.No, container.Data.RefererSupport);
                Assert.Equal(FeatureStatusEnum.Yes, container.Data.CookieSupport);
                Assert.True(container.IsDone());
            }
        }

        [Collection("ProxyStateContainer")]
        public class Rules
        {
            [Fact]
            public void OnlyRulesWithCode0AreCheckedAndTheirVerdictsUseTheSameFormat()
            {
                var found = new CheckRuleData
                    {Url = "http://rules.test/?ip={proxy}", Type = CheckRuleType.FirstRequestExists, Value = "clean {proxy}"};
                var missing = new CheckRuleData
                    {Url = "http://rules.test/other", Type = CheckRuleType.FirstRequestNotExists, Value = "listed"};
                var off = new CheckRuleData {Url = "http://rules.test/off", Type = CheckRuleType.AnyFirstRequest, Value = "."};
                var container = Start(s => s.CheckRulesString = $"{found.Id}:0;{off.Id}:2;{missing.Id}:0;",
                    new List<CheckRuleData> {found, missing, off});
                Answer(container, EchoPage);

                Assert.Equal("http://rules.test/?ip=" + ProxyIp, container.Curl.TargetAddress);
                Answer(container, "clean " + ProxyIp);
                Assert.Equal("http://rules.test/other", container.Curl.TargetAddress);
                Answer(container, "listed");

                Assert.True(container.IsDone());
                Assert.Equal($"{found.Id}:0;{missing.Id}:2;", container.Data.CheckedRules);
            }
        }
    }
}
