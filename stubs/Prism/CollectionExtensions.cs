// Stand-in for Prism 4's CollectionExtensions: AddRange for any collection.
namespace Microsoft.Practices.Prism
{
    using System;
    using System.Collections.Generic;

    public static class CollectionExtensions
    {
        public static ICollection<T> AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            if (items == null) throw new ArgumentNullException("items");

            foreach (var item in items)
            {
                collection.Add(item);
            }

            return collection;
        }
    }
}
