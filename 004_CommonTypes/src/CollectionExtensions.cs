using System;
using System.Collections.Generic;

namespace CommonTypes
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// A new list holding a clone of each item.
        /// </summary>
        public static List<T> Clones<T>(this List<T> source) where T : ICloneable
        {
            return source.ConvertAll(item => (T) item.Clone());
        }

        /// <summary>
        /// The items' texts joined by the separator.
        /// </summary>
        public static string JoinToString<T>(this IEnumerable<T> source, string separator)
        {
            return string.Join(separator, source);
        }

        /// <summary>
        /// Whether both lists hold equal items in the same order; items that can be compared
        /// (IComparable, such as filter items) are equal when CompareTo gives 0.
        /// </summary>
        public static bool Compare<T>(this List<T> source, List<T> other)
        {
            if (ReferenceEquals(source, other))
                return true;
            if (source == null || other == null || source.Count != other.Count)
                return false;
            for (var i = 0; i < source.Count; i++)
            {
                if (source[i] is IComparable comparable ? comparable.CompareTo(other[i]) != 0 : !Equals(source[i], other[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The parts of the text between separators, each trimmed, empty ones left out.
        /// </summary>
        public static List<string> SplitToList(this string source, string separator)
        {
            var list = new List<string>();
            if (string.IsNullOrEmpty(source))
                return list;
            foreach (var part in source.Split(new[] {separator}, StringSplitOptions.RemoveEmptyEntries))
            {
                var item = part.Trim();
                if (item.Length > 0)
                    list.Add(item);
            }

            return list;
        }
    }
}
