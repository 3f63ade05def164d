/*
 * Builds a list of source pages, downloads them and collects every http or https URL found in
 * their text into a de-duplicated proxy list. Load reads one URL per line into the resource list
 * and falls back to three built-in pages when nothing loads. SetOwnResource can add one more, and
 * Save writes the list back out. Download works on a snapshot of the resources and adds matches to
 * the proxy list, which GetProxies returns. Both lists are static, so every instance shares the
 * same resources and proxies.
 */
namespace ProxyChecker2.CoDeenLists {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text.RegularExpressions;
	using CommonTypes;
	using NLog;
	using ProxyChecker2.ProxyResources;
	using ProxyChecker2.Utils;
	using CyneRex.StreamManager;
	
	
	public class CoDeenResList : ResourceDownloadInstance {
		
		private static Logger _logger;
		
		/// <summary>
		/// Shared by all instances and used as the lock object by Load, Save and Download.
		/// </summary>
		private static List<Resource> _resources;
		
		/// <summary>
		/// Accumulates across Download calls and is never cleared here.
		/// </summary>
		private static List<string> _proxies;
		
		private static List<Resource> Resources {
			get {
				return _resources;
			}
			set {
				_resources = value;
			}
		}
		
		private static List<string> Proxies {
			get {
				return _proxies;
			}
			set {
				_proxies = value;
			}
		}
		
		static CoDeenResList() {
			_logger = LogManager.GetCurrentClassLogger();
			Resources = new List<Resource>();
			Proxies = new List<string>();
		}
		
		public CoDeenResList(StreamManager _parentStreemManager) : 
				base(_parentStreemManager) {
		}
		
		/// <summary>
		/// Appends to the existing list rather than replacing it. Each entry gets fixed settings: a
		/// 10 s check timeout, 15 min wait, 5 min recheck, one try of 30 s, a 10 s download
		/// timeout, the label "Monitor" and rating 3.
		/// </summary>
		public void Load(string path) {
			lock (Resources) {
				try {
					using (StreamReader sr = new StreamReader(path)) {
						while (!sr.EndOfStream) {
							string line = sr.ReadLine();
							
							try {
								if ((line != null)) {
									// A blank or malformed line makes the Uri constructor throw.
									// The inner catch logs it and moves on to the next line, so
									// one bad line does not stop the rest of the file.
									string url = line.Trim();
									Resource res = new Resource {
										ProxySettings = new ProxySettings {
											ProxyCheckTimeout = new TimeSpan(0, 0, 10), 
											WaitTimeout = new TimeSpan(0, 15, 0), 
											RecheckTimeout = new TimeSpan(0, 5, 0), 
											TimeOutOfTry = new TimeSpan(0, 0, 30), 
											CountOfTry = 1,
										},
										ResourceSettings = new ResourceSettings {
											Data = new ResourceSettingsData {
												DownloadTimeOut = new TimeSpan(0, 0, 10), 
													ExecJSRule = ExecJS.None, 
													IsDeleteOld = System.Windows.Forms.CheckState.Unchecked, 
													IsDeleteOldFromAlive = System.Windows.Forms.CheckState.Unchecked, 
													IsParseRss = System.Windows.Forms.CheckState.Unchecked, 
													IsParseRssLinks = System.Windows.Forms.CheckState.Unchecked, 
													IsUseLocalAddresses = System.Windows.Forms.CheckState.Unchecked, 
													Labels = new List<string> {
														"Monitor",
													}, 
													RatingUser = new int?(3), 
													URI = new Uri(url),
											},
										},
									};
									Resources.Add(res);
								}
							}
							catch (Exception ex1) {
								_logger.Debug("Exception", ex1.Message, ex1.StackTrace);
							}
						}
					}
				}
				catch (Exception ex) {
					// A missing or unreadable file lands here, which leaves the list as it was.
					_logger.Debug("Exception", ex.Message, ex.StackTrace);
				}
			}
			// The check runs outside the lock and after both catches, so a missing file, an empty
			// file or a file of only bad lines all lead to the built-in pages when the list was
			// already empty.
			if ((Resources.Count == 0)) {
				this.SetHardcodedResource();
			}
		}
		
		/// <summary>
		/// Adds a single fixed entry with the same settings as Load, without taking the lock.
		/// </summary>
		public void SetOwnResource() {
			List<string> _sProxies = new List<string>();
			_sProxies.Add("https://p.thingproxy.freeboard.io/api/export.php");
			
			foreach (string item in _sProxies) {
				Resource res = new Resource {
					ProxySettings = new ProxySettings {
						ProxyCheckTimeout = new TimeSpan(0, 0, 10), 
						WaitTimeout = new TimeSpan(0, 15, 0), 
						RecheckTimeout = new TimeSpan(0, 5, 0), 
						TimeOutOfTry = new TimeSpan(0, 0, 30), 
						CountOfTry = 1,
					},
					ResourceSettings = new ResourceSettings {
						Data = new ResourceSettingsData {
							DownloadTimeOut = new TimeSpan(0, 0, 10), 
								ExecJSRule = ExecJS.None, 
								IsDeleteOld = System.Windows.Forms.CheckState.Unchecked, 
								IsDeleteOldFromAlive = System.Windows.Forms.CheckState.Unchecked, 
								IsParseRss = System.Windows.Forms.CheckState.Unchecked, 
								IsParseRssLinks = System.Windows.Forms.CheckState.Unchecked, 
								IsUseLocalAddresses = System.Windows.Forms.CheckState.Unchecked, 
								Labels = new List<string> {
									"Monitor",
								}, 
								RatingUser = new int?(3), 
								URI = new Uri(item),
						},
					},
				};
				Resources.Add(res);
			}
		}
		
		private void SetHardcodedResource() {
			List<string> _sProxies = new List<string>();
			_sProxies.Add("http://t.me/s/RotatingResidentialProxies");
			_sProxies.Add("http://t.me/s/rotatingproxy1");
			_sProxies.Add("https://t.me/s/v2raychannel2/157782");
			
			foreach (string item in _sProxies) {
				Resource res = new Resource {
					ProxySettings = new ProxySettings {
						ProxyCheckTimeout = new TimeSpan(0, 0, 10), 
						WaitTimeout = new TimeSpan(0, 15, 0), 
						RecheckTimeout = new TimeSpan(0, 5, 0), 
						TimeOutOfTry = new TimeSpan(0, 0, 30), 
						CountOfTry = 1,
					},
					ResourceSettings = new ResourceSettings {
						Data = new ResourceSettingsData {
							DownloadTimeOut = new TimeSpan(0, 0, 10), 
								ExecJSRule = ExecJS.None, 
								IsDeleteOld = System.Windows.Forms.CheckState.Unchecked, 
								IsDeleteOldFromAlive = System.Windows.Forms.CheckState.Unchecked, 
								IsParseRss = System.Windows.Forms.CheckState.Unchecked, 
								IsParseRssLinks = System.Windows.Forms.CheckState.Unchecked, 
								IsUseLocalAddresses = System.Windows.Forms.CheckState.Unchecked, 
								Labels = new List<string> {
									"Monitor",
								}, 
								RatingUser = new int?(3), 
								URI = new Uri(item),
						},
					},
				};
				Resources.Add(res);
			}
		}
		
		/// <summary>
		/// Overwrites the file with one URI per line, in list order, so a later Load can read it
		/// back. Resources whose URI is null are skipped.
		/// </summary>
		public void Save(string path) {
			lock (Resources) {
				try {
					using (StreamWriter sw = new StreamWriter(path, false)) {
						foreach (Resource res in Resources) {
							if ((res.URI != null)) {
								sw.WriteLine(res.URI.OriginalString);
							}
						}
					}
				}
				catch (Exception ex) {
					_logger.Debug("Exception", ex.Message, ex.StackTrace);
				}
			}
		}
		
		public void Download() {
			List<Resource> tempResList;
			// Clones the list under the lock so slow downloads run without holding it.
			lock (Resources)
				tempResList = Resources.Clones<Resource>();
			
			foreach (Resource res in tempResList) {
				try {
					string str = this.DownloadViaCurl(res);
					
					if (!String.IsNullOrEmpty(str)) {
						MatchCollection run = RegexStorage.Instance.GetRegex(@"(?<proxy>http[s]?://[^""'\<>\s]+),?\s?").Matches(str);
						
						// The lock covers the whole loop, so the Contains check and the Add happen
						// together for each match.
						lock (Proxies)
						for (int i = 0; (i < run.Count); i++) {
							string proxy = run[i].Groups["proxy"].Value.TrimEnd(',');
							if (!Proxies.Contains(proxy)) {
								Proxies.Add(proxy);
							}
						}
					}
				}
				catch (Exception ex) {
					// A failed download or parse skips only that resource.
					_logger.Debug("Exception", ex.Message, ex.StackTrace);
				}
			}
		}
		
		/// <summary>
		/// Returns the shared list itself, not a copy, so later Download calls keep changing what
		/// the caller holds.
		/// </summary>
		public List<string> GetProxies() {
			return Proxies;
		}
	}
}
