/*
 * Downloads one proxy-list resource on each pass of a worker stream and turns its text into Proxy
 * objects. Main takes a resource from the queue manager and reads it from a local file, from the
 * browser helper or by a direct request (the Curl route). If no route has been chosen yet, it
 * tries both and keeps whichever yields more proxies. GrabProxies runs every configured parsing
 * structure through GetProxies and then GrabRss, which fetches linked pages and queues newly found
 * pages as auto-added resources. SetProxies tags and filters the result, and Main's finally block
 * hands it to the proxy manager and returns the resource to the queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using CommonTypes;
using Global;
using Global.Browser;
using Global.SettingsManager;
using Global.WcfHelpers;
using NLog;
using ProxyChecker2.Configuration;
using ProxyChecker2.Filters;
using ProxyChecker2.Managers;
using ProxyChecker2.Proxies;
using ProxyChecker2.Statistics;
using ProxyChecker2.Utils;
using CyneRex.InterfacesLibrary.ProxyService;
using CyneRex.StreamManager;

namespace ProxyChecker2.ProxyResources
{
	public partial class ResourceDownloadInstance : BaseStream
	{
		/// <summary>
		/// One download pass. LastState is set to ConnectionFail before a step can fail, then
		/// raised to NoProxies once text exists and to Success once proxies exist. A pass that
		/// stops or fails early therefore leaves the weakest state that is still true.
		/// </summary>
		protected override void Main()
		{
			if (Global.Variables.IsClosePending)
			{
				return;
			}

			Thread.CurrentThread.Priority = ThreadPriority.Lowest;

			// A random 0–999 ms delay, so that workers started together do not all hit their
			// sources at the same moment.
			Thread.Sleep(Rnd.Next(0, 1000));

			#region Проверка на наличие интернет-подключения

			if (GlobalManager.ConnChecker.IsWorking)
			{
				return;
			}

			#endregion

			List<Proxy> downResult = null;
			// A null or non-Resource task ends the pass here, before the try block, so no resource
			// is marked in use or returned.
			var resource = GetTask() as Resource;
			if (resource == null)
			{
				return;
			}

			// The finally block below clears this flag on every exit from the try block, including
			// returns on stop and thrown exceptions.
			resource.UsingState = true;

			try
			{
				if (resource.IsFile)
				{
					lock (resource)
					{
						resource.LastState = Resource.LastDownloadResultState.ConnectionFail;
					}

					// Macros in the URI are expanded first, and the resulting local path is read
					// as a file.
					var filePath = resource.URI.ExecuteMacroses().LocalPath;
					var filedata = ReadFile(filePath);
					if (isStop)
					{
						return;
					}

					if (string.IsNullOrEmpty(filedata))
					{
						return;
					}

					var proxies = GrabProxies(filedata, resource);
					if (isStop)
					{
						return;
					}

					lock (resource)
					{
						resource.LastState = Resource.LastDownloadResultState.NoProxies;
					}

					if (proxies.Count > 0)
					{
						SetProxies(resource, proxies, out downResult);
						lock (resource)
						{
							resource.LastState = Resource.LastDownloadResultState.Success;
						}
					}
				}
				else
				{
					// No route has been chosen for this resource yet, so it is fetched both ways
					// and the results are compared.
					if (resource.ResourceSettings.ExecJSRule == ExecJS.None)
					{
						resource.IsJSTested = false;
						string downData = DownloadViaWebBrowser(resource);
						if (isStop)
						{
							return;
						}

						List<Proxy> proxies = GrabProxies(downData, resource);
						if (isStop)
						{
							return;
						}

						// The rule is set to Curl as soon as the browser finds nothing, so a stop
						// before the Curl attempt still leaves a decided rule.
						if (proxies.Count == 0)
						{
							resource.ResourceSettings.ExecJSRule = ExecJS.Curl;
							resource.IsJSTested = true;
						}

						if (isStop)
						{
							return;
						}

						string curlData = DownloadViaCurl(resource);
						if (!string.IsNullOrEmpty(curlData))
						{
							GlobalManager.RQManager.BytesDownloaded += curlData.Length;
						}

						if (isStop)
						{
							return;
						}

						List<Proxy> curlProxies = GrabProxies(curlData, resource);
						if (isStop)
						{
							return;
						}

						// Ties go to Curl. For example, browser 12 and Curl 5 selects WebBrowser
						// and keeps the browser list, while 3 and 3 selects Curl, as does 0 and 0.
						if (proxies.Count == 0 && curlProxies.Count == 0)
						{
							resource.ResourceSettings.ExecJSRule = ExecJS.Curl;
							resource.IsJSTested = true;
						}
						else if (proxies.Count > curlProxies.Count)
						{
							resource.ResourceSettings.ExecJSRule = ExecJS.WebBrowser;
							SetProxies(resource, proxies, out downResult);
						}
						else
						{
							resource.ResourceSettings.ExecJSRule = ExecJS.Curl;
							SetProxies(resource, curlProxies, out downResult);
						}

						// Marked as tested whatever the outcome, so later passes take the else
						// branch and use the stored rule.
						resource.IsJSTested = true;
					}
					else
					{
						// This checks the resource's own ExecJSRule, not the one in
						// ResourceSettings. The exception leaves Main only after the finally block
						// has released and returned the resource.
						if (resource.ExecJSRule == ExecJS.None && resource.IsJSTested)
						{
							throw new Exception("No proxies was parsed. Restarting with exec js.");
						}

						string downData = null;
						if (isStop)
						{
							return;
						}
						else if (resource.ResourceSettings.ExecJSRule == ExecJS.WebBrowser)
						{
							downData = DownloadViaWebBrowser(resource);
						}
						else if (resource.ResourceSettings.ExecJSRule == ExecJS.Curl)
						{
							downData = DownloadViaCurl(resource);
						}

						if (downData != null)
						{
							GlobalManager.RQManager.BytesDownloaded += downData.Length;
						}

						if (isStop)
						{
							return;
						}

						if (string.IsNullOrEmpty(downData))
						{
							return;
						}

						List<Proxy> proxies = GrabProxies(downData, resource);
						if (isStop)
						{
							return;
						}

						if (proxies.Count > 0)
						{
							SetProxies(resource, proxies, out downResult);
						}
					}
				}
			}
			finally
			{
				// Proxies go to the proxy manager only if the pass was not stopped, the resource
				// reports a positive ProxyCount and the queue manager does not list it for
				// deletion.
				if (!isStop && resource.ProxyCount > 0 && !GlobalManager.RQManager.IsContainsInDeleteList(resource))
				{
					GlobalManager.PPManager.AddNewProxies(downResult);
				}

				if (downResult != null)
				{
					downResult.Clear();
				}

				// Order matters here: the resource is marked free and its rating is updated before
				// it goes back to the queue manager.
				resource.UsingState = false;
				ChangeRating.ResourceAfterDownload(resource);
				GlobalManager.RQManager.ReturnResource(resource);
			}
		}

		/// <summary>
		/// Supplies this stream's next task from the queue manager.
		/// </summary>
		protected override object GetTaskByUserDefine() => GlobalManager.RQManager.GetNextResource();

		private static string GetResourceTargetUrl(object resource)
		{
			return ((Resource)resource).URI.ExecuteMacroses().AbsoluteUri.Replace("https://", "http://");
		}

		/// <summary>
		/// The prefix match is case-insensitive because the URI is lowered first. The prefix is 28
		/// characters long, so Substring(28) yields the rest of the URI in its original case, e.g.
		/// "free" from ".../proxyservice/free". Any exception is traced and reported as false with
		/// a null name.
		/// </summary>
		public static bool TryGetProxyServiceName(Resource resource, out string name)
		{
			try
			{
				if (resource != null && resource.URI.AbsoluteUri.ToLower().StartsWith("http://cynerex.proxyservice/"))
				{
					{
						name = resource.URI.AbsoluteUri.Substring(28);

						return true;
					}
				}
			}
			catch (Exception ex)
			{
				_log.Trace(ex, "In TryGetProxyServiceName()");
			}

			name = null;

			return false;
		}

		private static bool TryGetProxyFromService(object resource, out string data)
		{
			try
			{
				string serviceName;
				if (TryGetProxyServiceName((Resource)resource, out serviceName))
				{
					// The service is loaded from serviceName plus ".dll" in the application's
					// startup folder. Its proxy list is awaited synchronously through Result and
					// joined one entry per line.
					var service = ServiceModuleManager.Instance.CreateService<ICommonProxyServiceInterface>(serviceName + ".dll", Application.StartupPath);
					if (service != null)
					{
						data = string.Join(Environment.NewLine, service.GetProxyList().Result);

						return true;
					}
				}
			}
			catch (Exception ex)
			{
				_log.Trace(ex, "In TryGetProxyFromService()");
			}

			data = null;

			return false;
		}

		/// <summary>
		/// Without a TimeOutOfTry value nothing is fetched and the method returns null. Service
		/// resources take their text from the service instead of the network. Exceptions are
		/// logged, and whatever text was obtained, possibly none, decides the result.
		/// </summary>
		protected string DownloadViaCurl(Resource resource)
		{
			string result = string.Empty;

			try
			{
				TimeSpan? timeout = resource.TimeOutOfTry;
				string url = null;

				if (timeout.HasValue && !TryGetProxyFromService(resource, out result))
				{
					url = GetResourceTargetUrl(resource);
					if (url == null)
					{
						resource.LastState = Resource.LastDownloadResultState.ConnectionFail;

						return null;
					}

					var data = new ParseData();
					data.TargetAddress = url;
					// The try timeout is converted to milliseconds, e.g. 15 s becomes 15000.
					data.Timeout = (int)resource.TimeOutOfTry.Value.TotalMilliseconds;
					// Each request gets a new GUID-named cookie file in the trash folder, so no
					// cookies carry over between requests.
					data.CookieFile = $"{GlobalSettings.TrashFolder}/{Guid.NewGuid()}";

					DownloadDirectly(data, out result, out _, out _, out _, out _, out _, useLegacyMultipartHandler: true);
				}
			}
			catch (Exception e)
			{
				_log.Debug(e, "In DownloadViaCurl()");
			}

			lock (resource)
			{
				resource.LastState = Resource.LastDownloadResultState.ConnectionFail;
			}

			if (string.IsNullOrEmpty(result))
			{
				return null;
			}

			lock (resource)
			{
				resource.LastState = Resource.LastDownloadResultState.NoProxies;
			}

			return result;
		}

		/// <summary>
		/// Returns "" for a null or missing path, on stop, or after three failed reads. A 5 s sleep
		/// follows each failure, including the third, so three failures take about 15 s.
		/// </summary>
		private string ReadFile(string path)
		{
			if (path == null || !File.Exists(path))
			{
				return "";
			}

			int tries = 0;

			while (tries < 3)
			{
				try
				{
					if (isStop)
					{
						return "";
					}

					return File.ReadAllText(path);
				}
				catch (Exception e)
				{
					_log.Debug($"{e.Message}\r\n{e.StackTrace}");
				}

				Thread.Sleep(5000);
				tries++;
			}

			return "";
		}

		/// <summary>
		/// The whole method runs under _resDownloadSync, so only one caller at a time uses the
		/// browser helper through this lock. First a record number is requested, then the record's
		/// result is polled.
		/// </summary>
		private string DownloadViaWebBrowser(Resource resource)
		{
			string result = null;

			lock (_resDownloadSync)
			{
				result = "";
				byte[] resultBytes = new byte[0];
				int recordSize = 0;
				bool IsEncoded = false;

				int recordNumber = 0;
				bool serviceSucceeded = false;
				bool success = false;
				int retriesCount = 0;

				while (!success)
				{
					try
					{
						#region Обработка прокси-сервисов

						var timeout = resource.TimeOutOfTry;

						// Without a try timeout the request step is treated as done without
						// calling the helper.
						if (timeout != null)
						{
							if (TryGetProxyFromService(resource, out result))
							{
								serviceSucceeded = true;
								success = true;
							}
							else
							{
								string url = GetResourceTargetUrl(resource);
								if (url == null)
								{
									resource.LastState = Resource.LastDownloadResultState.ConnectionFail;

									return null;
								}

								ParseData data = new ParseData();
								data.TargetAddress = url;
								data.Timeout = (int)resource.TimeOutOfTry.Value.TotalMilliseconds;
								recordNumber = GetResDownloader.DownloadViaBrowser(data);
								success = true;
							}
						}
						else
						{
							success = true;
						}

						#endregion
					}
					catch (Exception ex)
					{
						// The first 30 failures each wait 1 s and retry. The 31st failure gives up
						// with ConnectionFail and returns "", not null.
						if (retriesCount >= 30)
						{
							_log.Fatal(ex, "Resource downloader does not respond");

							lock (resource)
							{
								resource.LastState = Resource.LastDownloadResultState.ConnectionFail;
							}

							return "";
						}

						retriesCount++;

						_log.Debug($"{ex.Message}\r\n{ex.StackTrace}");
						Thread.Sleep(1000);
					}
				}

				if (!serviceSucceeded)
				{
					try
					{
						success = false;
						// Polls the helper every 100 ms until it reports that the record is ready,
						// for at most the resource's timeout and the 30 s that a failed request
						// gets above. A record not ready by then counts as a failed connection.
						DateTime pollEnd = DateTime.Now + resource.TimeOutOfTry.GetValueOrDefault() + TimeSpan.FromSeconds(30);
						while (!success && DateTime.Now < pollEnd)
						{
							success = GetResDownloader.GetResult(recordNumber, ref result, ref resultBytes, ref recordSize, ref IsEncoded);

							Thread.Sleep(100);
						}
						if (!success)
						{
							result = null;
						}
					}
					catch (Exception globEx)
					{
						_log.Debug($"{globEx.Message}\r\n{globEx.StackTrace}");
					}
				}

				// Same state sequence as DownloadViaCurl: ConnectionFail, then NoProxies only when
				// text exists. A service result skips polling entirely.
				lock (resource)
				{
					resource.LastState = Resource.LastDownloadResultState.ConnectionFail;
				}

				if (result == null)
				{
					return null;
				}

				lock (resource)
				{
					resource.LastState = Resource.LastDownloadResultState.NoProxies;
				}

				return result;
			}
		}

		/// <summary>
		/// Extracts proxies with one parsing structure in two passes, the main pattern and then
		/// ProxyOtherParseRE. The result list is kept sorted by ProxyIdComparer, without
		/// duplicates. Text beyond 500,000,000 characters is cut off before parsing.
		/// </summary>
		public List<Proxy> GetProxies(string text, Resource resource, ProxyParsingStructData ps)
		{
			var list = new List<Proxy>();
			if (string.IsNullOrEmpty(text))
			{
				return list;
			}

			if (text.Length > 500000000)
			{
				text = text.Substring(0, 500000000);
			}

			#region Основной способ парсинга

			string parseRE = ps.ProxyParseRE;
			if (!string.IsNullOrEmpty(parseRE))
			{
				if (isStop)
				{
					return list;
				}

				// A pattern that needs '@' for credentials cannot match text without '@', so
				// parsing is skipped; an '@' in an optional group, "(...@)?", is not needed. This
				// shortcut applies only when no second pattern is set, because that pass must
				// still run.
				if (parseRE.Contains('@') && !parseRE.Contains("@)?") && !text.Contains('@') && string.IsNullOrEmpty(ps.ProxyOtherParseRE))
				{
					return list;
				}

				var regex = RegexStorage.Instance.GetRegex(parseRE);

				Match[] matches = new Match[0];
				using (var cts = new CancellationTokenSource())
				{
					var ct = cts.Token;
					var task = RegexStorage.Instance.Parse(text, regex, ct);

					try
					{
						// The match task gets at most 16 minutes (960 s). On timeout it is
						// cancelled and matches stays empty, so this pass yields nothing.
						if (task.Wait(1000 * 60 * 16, ct))
						{
							matches = task.Result;
						}
						else
						{
							cts.Cancel();
							_log.Debug("Cancel regex due timeout. Exceeded more than {Timeout} seconds. Queue size: {QueueSize}", 16 * 60, RegexStorage.Instance.QueueSize);
						}
					}
					catch (Exception e)
					{
						_log.Debug(e, "Oops");
					}
				}

				int matchesCount = 0;

				if (matches != null)
				{
					matchesCount = matches.Length;
				}

				if (matchesCount > 0)
				{
					string login = null;
					string password = null;

					for (int i = 0; i < matchesCount; i++)
					{
						if (isStop)
						{
							return list;
						}

						string found = matches[i].Value;
						IPAddress ip = null;
						string url = null;
						int port = 0;

						// A structure without part patterns names the parts in its main pattern
						// (groups Host, Port, Login, Pass); a host that is no address becomes the
						// proxy's Url.
						if (string.IsNullOrEmpty(ps.IpParseRE))
						{
							if (!ParseHost(matches[i].Groups["Host"].Value, ref ip, ref url) || !ParsePort(matches[i].Groups["Port"].Value, ref port))
							{
								continue;
							}

							login = matches[i].Groups["Login"].Value;
							password = matches[i].Groups["Pass"].Value;
						}
						else if (!IPAddress.TryParse(RegexStorage.Instance.GetRegex(ps.IpParseRE).Match(found).Groups[0].Value, out ip))
						{
							continue;
						}
						else if (!int.TryParse(RegexStorage.Instance.GetRegex(ps.PortParseRE).Match(found).Groups[0].Value, out port))
						{
							continue;
						}

						if (!string.IsNullOrEmpty(ps.LoginParseRE))
						{
							var Match = RegexStorage.Instance.GetRegex(ps.LoginParseRE).Match(found);
							if (!Match.Success)
							{
								continue;
							}

							login = Match.Groups[0].Value;
						}

						if (!string.IsNullOrEmpty(ps.PassParseRE))
						{
							var Match = RegexStorage.Instance.GetRegex(ps.PassParseRE).Match(found);
							if (!Match.Success)
							{
								continue;
							}

							password = Match.Groups[0].Value;
						}

						// A host name has no address to check here.
						byte[] bytes = (ip ?? IPAddress.Broadcast).GetAddressBytes();
						if ((resource is null || resource.IsUseLocalAddresses != 1) && (bytes[0] == 10 || (bytes[0] == 172 && bytes[1] >= 16 && bytes[1] <= 31) || (bytes[0] == 192 && bytes[1] == 168)))
						{
							continue;
						}

						if (bytes[0] == 0)
						{
							continue;
						}

						Proxy proxy;
						// Credentials are kept only when both login and password are non-empty.
						// Otherwise both become empty strings.
						if (!string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(password))
						{
							proxy = new Proxy
							{
								Ip = ip,
								RealIp = ip,
								Port = port,
								Login = login,
								Password = password
							};
						}
						else
						{
							proxy = new Proxy
							{
								Ip = ip,
								RealIp = ip,
								Port = port,
								Login = string.Empty,
								Password = string.Empty
							};
						}

						proxy.Url = url;

						string serviceName;
						if (TryGetProxyServiceName(resource, out serviceName))
						{
							int startIndex = matches[i].Index - 9;
							var protocol = text.Substring(startIndex < 0 ? 0 : startIndex, 9);

							if (protocol.EndsWith("socks5://", StringComparison.OrdinalIgnoreCase))
							{
								proxy.Data.ProxyType = Global.Network.ProxyProtocolV4.Socks5;
							}
							else if (protocol.EndsWith("socks4://", StringComparison.OrdinalIgnoreCase))
							{
								proxy.Data.ProxyType = Global.Network.ProxyProtocolV4.Socks4;
							}
							else
							{
								proxy.Data.ProxyType = Global.Network.ProxyProtocolV4.Http;
							}
						}

						proxy.DefineId();

						// BinarySearch returns the bitwise complement of the insertion point when
						// the Id is absent, e.g. -3 means insert at 2. That keeps the list sorted,
						// and equal Ids are dropped.
						int inListProxyIndex = list.BinarySearch(proxy, new ProxyIdComparer());
						if (inListProxyIndex < 0)
						{
							list.Insert(~inListProxyIndex, proxy);
						}
					}
				}
			}

			#endregion

			#region Второй способ 

			// Every match of this pattern becomes a proxy that carries only a Url, with empty
			// credentials.
			string reForDefineParseRegex = ps.ProxyOtherParseRE;
			if (!string.IsNullOrEmpty(reForDefineParseRegex))
			{
				if (isStop)
				{
					return list;
				}

				var regexForDefineParse = RegexStorage.Instance.GetRegex(reForDefineParseRegex);

				var matchesForDefineParse = regexForDefineParse.Matches(text);
				int matchesForDefinecount = matchesForDefineParse.Count;
				if (matchesForDefinecount <= 0)
				{
					return list;
				}

				for (var i = 0; i < matchesForDefinecount; i++)
				{
					if (isStop)
					{
						return list;
					}

					var strFoundmatchForDefine = matchesForDefineParse[i].Value;
					var proxy = new Proxy
					{
						Url = strFoundmatchForDefine,
						Login = string.Empty,
						Password = string.Empty
					};

					int inListProxyIndex = list.BinarySearch(proxy, new ProxyIdComparer());
					if (inListProxyIndex < 0)
					{
						list.Insert(~inListProxyIndex, proxy);
					}
				}
			}

			#endregion

			return list;
		}

		/// <summary>
		/// Handles resources flagged with IsParseRss or IsParseRssLinks, and returns an empty list
		/// for all others. Links found in the HTML-decoded text are fetched one by one.
		/// </summary>
		private List<Proxy> GrabRss(string text, Resource resource)
		{
			var proxies = new List<Proxy>();
			if (string.IsNullOrEmpty(text))
			{
				return proxies;
			}

			if (resource == null || (resource.IsParseRss != 1 && resource.IsParseRssLinks != 1))
			{
				return proxies;
			}

			_settingsSync.Wait();

			var rssLinks = _rssRegex.Matches(HttpUtility.HtmlDecode(text)).Cast<Match>().Where(match => match.Success).Select(match => match.Value).Distinct().ToList();
			var list = new List<Resource>();

			foreach (var str in rssLinks)
			{
				string requestUri = str;

				var nextText = string.Empty;
				if (resource.TimeOutOfTry.HasValue)
				{
					// Relative links are resolved against the resource's URI, and links that
					// cannot be resolved are skipped.
					if (!requestUri.StartsWith("http://") && !requestUri.StartsWith("https://"))
					{
						try
						{
							requestUri = new Uri(resource.URI, requestUri).AbsoluteUri;
						}
						catch
						{
							continue;
						}
					}

					string url = requestUri.Replace("https://", "http://");

					byte[] bytes;
					int respCode;
					bool timeoutExpired;
					string cookie, error;

					DownloadDirectly(new ParseData
					{
						TargetAddress = url,
						Timeout = (int)resource.TimeOutOfTry.Value.TotalMilliseconds,
						CookieFile = $"{GlobalSettings.TrashFolder}/{Guid.NewGuid()}"
					}, out nextText, out bytes, out respCode, out timeoutExpired, out cookie, out error, useLegacyMultipartHandler: true);
				}

				if (resource.IsParseRss == 1 && !string.IsNullOrEmpty(nextText))
				{
					// A null resource stops the recursion, because GrabProxies then skips GrabRss.
					// It also means private addresses are always skipped and service protocol
					// detection is off.
					List<Proxy> collection = this.GrabProxies(nextText, null);
					if (collection.Count > 0)
					{
						proxies = proxies.Union(collection).ToList<Proxy>();
					}
				}

				if (resource.IsParseRssLinks == 1 && !string.IsNullOrEmpty(nextText))
				{
					var matchCollection = _urlRegex.Matches(nextText);
					var rssUris = new List<string>();
					var resList = new List<Resource>();

					foreach (Match match in matchCollection)
					{
						try
						{
							var uriStr = match.Value;
							// Links ending in an ignored extension, and links equal to the
							// resource's own URI, are not queued.
							if (_extensionsIgnore.Any(ext => uriStr.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase)))
							{
								continue;
							}

							var rssUri = new Uri(uriStr);
							if (resource.URI.Equals(rssUri))
							{
								continue;
							}

							rssUris.Add(uriStr);
						}
						catch (Exception)
						{
							continue;
						}
					}

					rssUris = rssUris.Distinct().ToList<string>();
					foreach (string uri in rssUris)
					{
						// Clones have both RSS flags switched off, so auto-added pages do not
						// spread further. Their state and statistics are reset, empty labels are
						// removed and "autodiff" is added.
						var autoRes = (Resource)resource.Clone();
						autoRes.URI = new Uri(uri);
						autoRes.UsingState = false;
						autoRes.AutoAdded = true;
						autoRes.RssAdded = true;
						autoRes.IsParseRss = 0;
						autoRes.IsParseRssLinks = 0;
						autoRes.LastState = Resource.LastDownloadResultState.None;
						autoRes.ParsingStatisticsString = string.Empty;
						
						autoRes.Labels.RemoveAll(string.IsNullOrEmpty);
						autoRes.Labels.Add("autodiff");
						resList.Add(autoRes);
					}

					// Iterating backwards lets RemoveAt run without shifting unvisited items.
					// Clones whose RID was already collected in this call, from any link, are
					// dropped.
					for (int i = resList.Count - 1; i >= 0; i--)
					{
						var res = resList[i];
						if (list.Any(o => o.RID == res.RID))
						{
							resList.RemoveAt(i);
						}
						else
						{
							list.Add(res);
						}
					}

					if (resList.Count > 0)
					{
						GlobalManager.RQManager.AddAutoResources(resList);
						resList.Clear();
					}
				}
			}

			return proxies;
		}

		/// <summary>
		/// Each parsing structure's results are merged with Union, which drops proxies that are
		/// equal under Proxy's own equality. RSS results are added only when a resource is given.
		/// </summary>
		private List<Proxy> GrabProxies(string text, Resource resource)
		{
			var proxies = new List<Proxy>();
			if (string.IsNullOrEmpty(text))
			{
				return proxies;
			}

			// далее - обработка стандартных вариантов парсинга
			var ParsingStructs = GlobalManager.ParsingStructs.ParsingStructs.Clones<ProxyParsingStructData>();
			foreach (var ParsingStruct in ParsingStructs)
			{
				if (this.isStop)
				{
					return proxies;
				}

				var ProxiesFromStruct = GetProxies(text, resource, ParsingStruct);
				if (ProxiesFromStruct.Count > 0)
				{
					proxies = proxies.Union<Proxy>(ProxiesFromStruct).ToList<Proxy>();
				}
			}

			if (resource != null)
			{
				// теперь - обработка rolling links
				var rssProxies = GrabRss(text, resource);
				if (rssProxies.Count > 0)
				{
					proxies = proxies.Union(rssProxies).ToList<Proxy>();
				}
			}

			return proxies;
		}

		/// <summary>
		/// For null or empty input, curResProxies stays null and LastState is unchanged. Otherwise
		/// proxies are tagged with the resource's RID, and only those passing every non-null
		/// associated filter are kept.
		/// </summary>
		private static void SetProxies(object resource, List<Proxy> proxies, out List<Proxy> curResProxies)
		{
			Resource r = (Resource)resource;

			curResProxies = null;

			lock (r)
			{
				if (proxies == null || proxies.Count == 0)
				{
					return;
				}

				r.LastState = Resource.LastDownloadResultState.Success;

				proxies.ForEach(delegate (Proxy proxy)
				{
					proxy.ParentResourceId = r.RID;
				});
			}

			var preFilters = r.GetAssociatedFilters();

			curResProxies = proxies.Select(proxy => new
			{
				proxy,
				isPass = preFilters.All(preFilter => preFilter == null || preFilter.IsPass(proxy))
			})
				.Where(a => a.isPass)
				.Select(a => a.proxy)
				.ToList();

			// ProxyCount counts only the filtered proxies. For example, 10 parsed with 3 rejected
			// gives 7.
			r.ProxyCount = curResProxies.Count;

			// The caller's input list is emptied, so it must not be reused after this call.
			proxies.Clear();
		}
	}
}
