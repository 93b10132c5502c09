using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.Client.Android.Request.Map
{
    public static class StringArrayExtensions
    {
        /// <summary>
        /// Joins the parts that are not null with the separator.
        /// </summary>
        public static string ConcatIfNotNull(this IEnumerable<string> parts, string separator)
        {
            return string.Join(separator, parts.Where(p => p != null));
        }
    }
}
