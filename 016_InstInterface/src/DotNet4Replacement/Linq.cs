using System.Collections;
using System.Collections.Generic;

namespace DotNet4Replacement
{
    /// <summary>
    /// The sequence helpers the installer calls, for builds on frameworks without System.Linq.
    /// </summary>
    public static class Linq
    {
        public static List<T> ToList<T>(IEnumerable<T> source)
        {
            return new List<T>(source);
        }

        public static bool All<T>(IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (T item in source)
                if (!predicate(item)) return false;
            return true;
        }

        public static bool Any<T>(IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (T item in source)
                if (predicate(item)) return true;
            return false;
        }

        public static TAccumulate Aggregate<T, TAccumulate>(IEnumerable<T> source, TAccumulate seed, Func<TAccumulate, T, TAccumulate> func)
        {
            TAccumulate result = seed;
            foreach (T item in source)
                result = func(result, item);
            return result;
        }

        public static IEnumerable<T> Cast<T>(IEnumerable source)
        {
            foreach (object item in source)
                yield return (T)item;
        }

        /// <summary>
        /// The items of first that second does not hold, each once, in first's order.
        /// </summary>
        public static IEnumerable<T> Except<T>(IEnumerable<T> first, IEnumerable<T> second)
        {
            var seen = new HashSet<T>(second);
            foreach (T item in first)
                if (seen.Add(item)) yield return item;
        }

        public static bool Contains<T>(IEnumerable<T> source, T value)
        {
            var comparer = EqualityComparer<T>.Default;
            foreach (T item in source)
                if (comparer.Equals(item, value)) return true;
            return false;
        }

        /// <summary>
        /// Throws on an empty sequence.
        /// </summary>
        public static T First<T>(IEnumerable<T> source)
        {
            foreach (T item in source)
                return item;
            throw new System.InvalidOperationException("Sequence contains no elements");
        }
    }
}
