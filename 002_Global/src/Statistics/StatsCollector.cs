/*
 * A process-wide singleton, created lazily on first use of Instance, that keeps one statistic
 * value per StatType. Callers add to a value with IncreaseStats, replace it with SetStats or the
 * indexer, and read all entries through DataSource; the mutating members lock the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Global.Statistics
{
    public class StatsCollector
    {
        private static readonly Lazy<StatsCollector> _instance = new Lazy<StatsCollector>(() => new StatsCollector());

        private readonly Dictionary<StatType, dynamic> _dictionary;

        private StatsCollector()
        {
            _dictionary = new Dictionary<StatType, dynamic>();
        }

        public static StatsCollector Instance => _instance.Value;

        /// <summary>
        /// A type with no entry reads as a new empty object, not null.
        /// </summary>
        public object this[StatType type]
        {
            get
            {
                lock (this)
                {
                    if (_dictionary.ContainsKey(type))
                    {
                        return _dictionary[type];
                    }
                }

                return new object();
            }
            set
            {
                lock (this)
                {
                    if (_dictionary.ContainsKey(type))
                    {
                        _dictionary[type] = value;
                    }
                    else
                    {
                        _dictionary.Add(type, value);
                    }
                }
            }
        }

        public object IncreaseStats(StatType type, object valueToAppend)
        {
            lock (this)
            {
                if (_dictionary.ContainsKey(type))
                {
                    // The addition is bound at run time against the stored value's type, so the
                    // first value stored for a type decides how later values combine with it.
                    _dictionary[type] += valueToAppend;
                }
                else
                {
                    _dictionary.Add(type, valueToAppend);
                }

                return _dictionary[type];
            }
        }

        public object SetStats(StatType type, object valueToAppend)
        {
            lock (this)
            {
                if (_dictionary.ContainsKey(type))
                {
                    _dictionary[type] = valueToAppend;
                }
                else
                {
                    _dictionary.Add(type, valueToAppend);
                }

                return _dictionary[type];
            }
        }

        /// <summary>
        /// Each read builds a new list, so callers get a snapshot of the entries that later updates
        /// do not change.
        /// </summary>
        public List<KeyValuePair<StatType, object>> DataSource
        {
            get { return _dictionary.ToList(); }
        }
    }
}
