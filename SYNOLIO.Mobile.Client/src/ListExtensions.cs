/*
 * Adds each item of a sequence to an existing list in order; a null source adds nothing, and
 * existing items stay.
 */
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Utils
{
    public static class ListExtensions
    {
        public static void AppendItemsToList<T>(this IEnumerable<T> source, IList<T> target)
        {
            if (source == null)
            {
                return;
            }

            foreach (var item in source)
            {
                target.Add(item);
            }
        }
    }
}
