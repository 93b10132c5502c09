/*
 * Joins strings after dropping null or empty ones: {"a", null, "", "b"} joined with ", " gives "a,
 * b".
 */
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Entity.Extensions
{
    public static class CollectionExtensions
    {
        public static string SafeJoin(this string[] joiningString, string concatIndicator)
        {
            return string.Join(concatIndicator, joiningString.Where(x => !string.IsNullOrEmpty(x)));

        }
    }
}
