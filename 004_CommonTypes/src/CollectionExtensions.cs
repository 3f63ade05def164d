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
    }
}
