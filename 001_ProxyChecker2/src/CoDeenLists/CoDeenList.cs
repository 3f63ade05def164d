using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Compression;
using ProxyChecker2.Configuration;
using NLog;
using ProxyChecker2.Properties;

namespace ProxyChecker2.CoDeenLists
{
	/// <summary>
	/// Storage is static, so every instance shares one list and each Load adds to it.
	/// </summary>
	public class CoDeenList
	{
		private static List<string> Storage { get; set; }

		public bool IsError { get; private set; }

		public bool IsReady { get; private set; }

		private static readonly Logger _log = LogManager.GetCurrentClassLogger();

		static CoDeenList()
		{
			Storage = new List<string>();
		}

		public void Load(string path)
		{
			if (String.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return;
			}
			lock (Storage)
			{
				try
				{
					using (StreamReader sr = new StreamReader(path))
					{
						// Если list-файл не пустой
						if (!sr.EndOfStream)
						{
							while (!sr.EndOfStream)
							{
								string line = sr.ReadLine();

								// Попытаемся получить из строки IP codeen-а
								try
								{
									string ip = line.Trim().Split(':')[0].Trim();
									Storage.Add(ip);
								}
								catch (Exception exception)
								{
									_log.Debug(ProxyChecker2.Properties.ProxyChecker2StringResources.ошибка_в_codeenlistload_сообщение, exception.Message, exception.StackTrace);
								}
							}
						}
						if (Storage == null)
						{
							IsError = true;
						}
					}
					return;
				}
				catch (Exception exception)
				{
					_log.Debug(ProxyChecker2.Properties.ProxyChecker2StringResources.ошибка_в_codeenlistload_сообщение, exception.Message, exception.StackTrace);
				}

			}
		}

		/// <summary>
		/// Writes the addresses to path, one a line as Load reads them, and the pages they are
		/// found on (CoDeenResList) to pathRes.
		/// </summary>
		public void Save(string path, string pathRes)
		{
			lock (Storage)
			{
				try
				{
					File.WriteAllLines(path, Storage.Distinct());
				}
				catch (Exception exception)
				{
					_log.Debug(ProxyChecker2.Properties.ProxyChecker2StringResources.ошибка_в_codeenlistload_сообщение, exception.Message, exception.StackTrace);
				}
			}
			new CoDeenResList(null).Save(pathRes);
		}

		/// <summary>
		/// Adds, in the background, the hosts of the addresses found on the pages listed in path
		/// (CoDeenResList; its built-in pages when the file has none).
		/// </summary>
		public void Download(string path)
		{
			new System.Threading.Thread(DownloadThread) { IsBackground = true, Name = "CoDeenList.Download" }.Start(path);
		}

		private void DownloadThread(object o)
		{
			try
			{
				var resList = new CoDeenResList(null);
				resList.Load((string)o);
				resList.Download();
				lock (Storage)
				{
					foreach (var address in resList.GetProxies())
					{
						string host = new Uri(address).Host;
						if (!Storage.Contains(host))
							Storage.Add(host);
					}
				}
				IsReady = true;
			}
			catch (Exception exception)
			{
				_log.Debug(ProxyChecker2.Properties.ProxyChecker2StringResources.ошибка_в_codeenlistload_сообщение, exception.Message, exception.StackTrace);
			}
		}

		/// <summary>
		/// Exact string match only; the caller must pass the address in the same text form as the
		/// file.
		/// </summary>
		public bool IsEntry(string ip)
		{
			lock (Storage)
			{
				return Storage.Contains(ip);
			}
		}
	}
}
