/*
 * A string-keyed table of statistic values stored as dynamic, so IncreaseStats can combine a new
 * value with the stored one through the runtime + operator. The indexer and IncreaseStats lock the
 * instance. The + operator builds a fresh table from both operands, and ToString renders the
 * entries as text.
 */
using System.Collections.Generic;
using System.Text;

namespace Global.Statistics
{
    public class StatDict
    {
        private readonly Dictionary<string, dynamic> _dictionary = new Dictionary<string, dynamic>();

        /// <summary>
        /// Reading a missing key returns a new empty object rather than null or an exception;
        /// writing adds or overwrites.
        /// </summary>
        public object this[string key]
        {
            get
            {
                lock (this)
                {
                    if (_dictionary.ContainsKey(key))
                    {
                        return _dictionary[key];
                    }
                }

                return new object();
            }
            set
            {
                lock (this)
                {
                    if (_dictionary.ContainsKey(key))
                    {
                        _dictionary[key] = value;
                    }
                    else
                    {
                        _dictionary.Add(key, value);
                    }
                }
            }
        }

        public object IncreaseStats(string key, object valueToAppend)
        {
            lock (this)
            {
                if (_dictionary.ContainsKey(key))
                {
                    // The + is bound at run time against the stored value's actual type; when no
                    // operator fits the two values, the runtime binder throws.
                    _dictionary[key] += valueToAppend;
                }
                else
                {
                    _dictionary.Add(key, valueToAppend);
                }

                return _dictionary[key];
            }
        }

        /// <summary>
        /// A key present in both tables is combined via IncreaseStats, and a key in only one is
        /// copied; neither operand is modified.
        /// </summary>
        public static StatDict operator +(StatDict dict1, StatDict dict2)
        {
            var result = new StatDict();
            
            foreach (var keyValuePair in dict1._dictionary)
            {
                result.IncreaseStats(keyValuePair.Key, keyValuePair.Value);
            }

            foreach (var keyValuePair in dict2._dictionary)
            {
                result.IncreaseStats(keyValuePair.Key, keyValuePair.Value);
            }

            return result;
        }

        public override string ToString()
        {
            var result = new StringBuilder();

            foreach (var keyValuePair in _dictionary)
            {
                // Separators go only between entries, so the output has no trailing newline and is
                // empty for an empty table.
                if (result.Length > 0)
                {
                    result.AppendLine();
                }

                result.Append(string.Format("{0}:{1}", keyValuePair.Key, keyValuePair.Value));
            }

            return result.ToString();
        }
    }
}
