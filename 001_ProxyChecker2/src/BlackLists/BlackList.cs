/*
 * Two lock-guarded block lists: BlackList asks a DiapasonStorage loaded from a file whether an
 * address, given as a number or a string, is listed, and ResourceBlackList tests URLs against
 * regex patterns kept on disk as a JSON array of strings. A failed load sets IsError instead of
 * throwing.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.IO.Compression;
using CommonTypes;
using Global.CyneRex.Converting;
using NLog;
using ProxyChecker2.Properties;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace ProxyChecker2.BlackLists
{
	public class BlackList
	{
		/// <summary>
		/// Static, so every BlackList instance shares one storage and each Load replaces it for all
		/// of them.
		/// </summary>
		private static DiapasonStorage Storage { get; set; }

		public bool IsError { get; private set; }

		public void Load(string path)
		{
			Storage = DiapasonStorage.LoadStorage(path);
			if (Storage == null)
			{
				IsError = true;
			}
		}

		public bool IsEntry(uint ipUint)
		{
			// Checked before locking because locking a null reference throws, and checked again
			// inside since Load may have set Storage to null in the meantime.
			if (Storage == null)
			{
				return false;
			}
			lock (Storage)
			{
				if (Storage == null)
				{
					return false;
				}
				return Storage.IsEntry(ipUint);
			}
		}

		public bool IsEntry(string ipstring)
		{
			if (Storage == null)
			{
				return false;
			}
			lock (Storage)
			{
				if (Storage == null)
				{
					return false;
				}
				return Storage.IsEntry(ipstring);
			}
		}
	}

	public class ResourceBlackList
	{
		public List<string> Storage { get; private set; } = new List<string>();

		private static readonly Logger _log = LogManager.GetCurrentClassLogger();

		public bool IsError { get; private set; }

		public void SetList(List<string> value)
		{
			// Duplicates are dropped and null yields an empty list, so Storage is never null after
			// this call.
			List<string> newValue = value?.Distinct().ToList();
			if (newValue == null)
			{
				newValue = new List<string>();
			}
			Storage = newValue;
		}

		public void Add(string pattern)
		{
			if (String.IsNullOrWhiteSpace(pattern))
			{
				return;
			}
			lock (Storage)
			{
				if (!Storage.Contains(pattern))
				{
					Storage.Add(pattern);
				}
			}
		}

		public bool IsEntry(string url)
		{
			if (String.IsNullOrWhiteSpace(url))
			{
				return false;
			}
			lock (Storage)
			{
				// A URL is listed when any pattern matches anywhere in it; a pattern that is not a
				// valid regex counts as no match and the search goes on.
				return Storage.Any(e =>
				{
					try
					{
						return Regex.IsMatch(url, e);
					}
					catch
					{
					}
					return false;
				});
			}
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
						JsonSerializer json = new JsonSerializer();
						Storage = (List<string>)json.Deserialize(sr, typeof(List<string>));
					}
				}
				catch (Exception exception)
				{
					_log.Debug(exception, ProxyChecker2.Properties.ProxyChecker2StringResources.ошибка_в_resourceblacklistload);
				}
				// Null here comes only from a file that deserializes to null; a thrown error
				// leaves the previous list in place without setting IsError.
				if (Storage == null)
				{
					Storage = new List<string>();
					IsError = true;
				}
			}
		}

		/// <summary>
		/// Writes the list in the JSON form Load reads; a failure is only logged.
		/// </summary>
		public void Save(string path)
		{
			lock (Storage)
			{
				try
				{
					using (StreamWriter sw = new StreamWriter(path, false))
					{
						new JsonSerializer().Serialize(sw, Storage);
					}
				}
				catch (Exception exception)
				{
					_log.Debug(exception, "Error in ResourceBlackList.Save");
				}
			}
		}
	}
}
