/*
 * Keeps per-resource parsing statistics keyed by the hash of a ProxyParsingStructData, each
 * holding a proxy count and a check time in DateTime.ToBinary form. The string constructor reads,
 * and GetStringForResource writes, the same comma-separated list of hash:count:time triples, so
 * the statistics travel as one string. Entries are only added, never updated, and DeleteOldItems
 * drops those checked too long ago.
 */
using CommonTypes;
using NLog;
using ProxyChecker2.Properties;
using ProxyChecker2.Proxies;
using ProxyChecker2.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
namespace ProxyChecker2.ProxyResources
{
	public class ResourceParsingData
	{
		public class ParsingDataItem
		{
			public int ParsingStructHash
			{
				get;
				set;
			}

			public long CountOfProxies
			{
				get;
				set;
			}

			public long CheckDateTime
			{
				get;
				set;
			}
		}

		private static readonly Logger _log = LogManager.GetCurrentClassLogger();

		private readonly Dictionary<int, ResourceParsingData.ParsingDataItem> _items = new Dictionary<int, ResourceParsingData.ParsingDataItem>();

		public ResourceParsingData()
		{
		}

		public ResourceParsingData(string parsingStatisticsString)
		{
			if (!string.IsNullOrEmpty(parsingStatisticsString))
			{
				try
				{
					this._items.Clear();
					// For example, "12:5:99,34:0:100" yields two items, and a duplicate hash keeps
					// its first entry. A malformed entry throws and is logged; entries parsed
					// before it are kept and the rest are dropped.
					string[] entries = parsingStatisticsString.Split(',');
					for (int i = 0; i < entries.Count<string>(); i++)
					{
						string entry = entries[i];
						string[] parts = entry.Split(':');
						int hash = int.Parse(parts[0]);
						// The count is parsed as int, so a written count outside int range ends
						// parsing at that entry.
						int proxyCount = int.Parse(parts[1]);
						long checkTime = long.Parse(parts[2]);
						bool isNew = !this._items.ContainsKey(hash);
						if (isNew)
						{
							ResourceParsingData.ParsingDataItem value = new ResourceParsingData.ParsingDataItem
							{
								ParsingStructHash = hash,
								CountOfProxies = (long)proxyCount,
								CheckDateTime = checkTime
							};
							this._items.Add(hash, value);
						}
					}
				}
				catch (Exception ex)
				{
					ResourceParsingData._log.Debug(ProxyChecker2StringResources.не_удалось_создать_объект_resourc, new object[]
					{
						parsingStatisticsString,
						ex.Message,
						ex.StackTrace
					});
				}
			}
		}

		public bool IsContains(ProxyParsingStructData parsingStructData)
		{
			// The key is the struct's hash, so two different structs with equal hashes share one
			// entry.
			return this._items.ContainsKey(((object)parsingStructData).GetHashCode());
		}

		public void AddParsingStatistics(ProxyParsingStructData parsingStructData, long proxyCount, DateTime checkDateTime)
		{
			// A struct already present keeps its first count and time; later calls do not update
			// them.
			if (!this.IsContains(parsingStructData))
			{
				ResourceParsingData.ParsingDataItem value = new ResourceParsingData.ParsingDataItem
				{
					CheckDateTime = checkDateTime.ToBinary(),
					CountOfProxies = proxyCount,
					ParsingStructHash = ((object)parsingStructData).GetHashCode()
				};
				this._items.Add(((object)parsingStructData).GetHashCode(), value);
			}
		}

		public ResourceParsingData.ParsingDataItem GetValue(ProxyParsingStructData parsingStructData)
		{
			ResourceParsingData.ParsingDataItem result;
			// Returns null when no statistics exist for the struct.
			if (!this.IsContains(parsingStructData))
			{
				result = null;
			}
			else
			{
				result = this._items[((object)parsingStructData).GetHashCode()];
			}
			return result;
		}

		public string GetStringForResource()
		{
			IEnumerable<KeyValuePair<int, ResourceParsingData.ParsingDataItem>> items = this._items;
			Func<KeyValuePair<int, ResourceParsingData.ParsingDataItem>, string> evaluator = (KeyValuePair<int, ResourceParsingData.ParsingDataItem> item) => string.Format("{0}:{1}:{2}", item.Key, item.Value.CountOfProxies, item.Value.CheckDateTime);
			// Writes entries in dictionary enumeration order, in the format the string constructor
			// reads back.
			return items.Select(evaluator).ToList<string>().JoinToString(",");
		}

		public void DeleteOldItems(TimeSpan maxInterval)
		{
            DateTime startDateTime = DateTime.Now - maxInterval;
            // Entries whose decoded check time is earlier than now minus maxInterval are removed;
            // with seven days, anything checked more than a week ago goes.
            IEnumerable<KeyValuePair<int, ParsingDataItem>> items = from item in this._items
                                                                    where System.DateTime.FromBinary(item.Value.CheckDateTime) < startDateTime
                                                                    select item;
            // Keys are copied into a list before removal, because removing from the dictionary
            // while the lazy query still enumerates it would throw.
            IEnumerable<int> enumerable = (from item in items
                                          select item.Key).ToList<int>();
            IEnumerator<int> enumerator = enumerable.GetEnumerator();
            while (enumerator.MoveNext())
            {
                int current = enumerator.Current;
                this._items.Remove(current);
            }
		}
	}
}
