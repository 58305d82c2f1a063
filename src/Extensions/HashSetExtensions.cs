/*
 * Adds each item of a sequence to a hash set in turn; items already in the set are ignored.
 */
using System.Collections.Generic;

namespace Fiddler.WebUi.Extensions
{
    public static class HashSetExtensions
    {
        public static void AddRange<T>(this HashSet<T> hashSet, IEnumerable<T> itemsToAdd)
        {
            foreach (var item in itemsToAdd)
            {
                hashSet.Add(item);
            }
        }
    }
}
