/*
 * Stores a Uri as its AbsoluteUri string and rebuilds a Uri from that string when reading; the
 * storage type is string.
 */
using System;

namespace ProxyChecker2.Database.Converters
{
    public class UriConverter
    {
        public object ConvertToStorageType(object value)
        {
            return (((Uri) value).AbsoluteUri);
        }

        public object ConvertFromStorageType(object value)
        {
            return (new Uri((string)value));
        }

        public Type StorageType
        {
            get { return typeof(string); }
        }
    }
}
