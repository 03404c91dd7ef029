using System;
using System.Collections.Generic;

namespace AllGamesLib.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Inserts the item before the first one that CompareTo puts after it. With allowDuplicates
        /// false an item the list already holds is not added again.
        /// </summary>
        public static void AddSorted<T>(this IList<T> list, T item, bool allowDuplicates = true) where T : IComparable<T>
        {
            if (!allowDuplicates && list.Contains(item))
                return;

            var index = 0;
            while (index < list.Count && list[index].CompareTo(item) <= 0)
                index++;
            list.Insert(index, item);
        }
    }
}
