/*
 * Converts a list of strings to one ';'-joined string for storage, and splits that string back
 * into a list when reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProxyChecker2.Database.Converters
{
    public class StringListConverter
    {
        public object ConvertToStorageType(object value)
        {
            // An item that contains ';' comes back as several items, and a list holding only ""
            // comes back empty.
            if (value != null)
                return string.Join(";", ((List<string>)value).ToArray());
            return null;
        }

        public object ConvertFromStorageType(object value)
        {
            // DBNull and a stored empty string become an empty list.
            if (!(value is DBNull) && (string)value != "")
                return new List<string>(((string)value).Split(';'));
            return new List<string>();
        }

        public Type StorageType
        {
            get { return typeof(string); }
        }
    }
}
