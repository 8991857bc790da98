using System;
using System.Collections.Generic;

namespace Aura.Comm.Parameters
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Keeps the first item of each key, in source order.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var keys = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (keys.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }
    }
}
