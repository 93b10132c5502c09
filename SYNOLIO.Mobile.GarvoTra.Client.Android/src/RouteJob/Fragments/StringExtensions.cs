/*
 * Extension form of string.IsNullOrWhiteSpace: true for null, empty or blank strings.
 */
namespace SYNOLIO.Mobile.Client.Utils
{
    public static class StringExtensions
    {
        public static bool IsNullOrHasWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
