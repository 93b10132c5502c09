/*
 * String helpers for equality, case-insensitive search and JSON deserialization with
 * Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util;

public static class StringExtensions
{
    public static bool SafeEquals(this string inString, string compareWith)
    {
        // string.Equals compares ordinally and case-sensitively; a null compareWith gives false.
        return !string.IsNullOrEmpty(inString) && inString.Equals(compareWith);
    }

    public static bool SafeNotEquals(this string inString, string compareWith)
    {
        // Also false for a null or empty receiver, so it is not the negation of SafeEquals.
        return !string.IsNullOrEmpty(inString) && !inString.Equals(compareWith);
    }

    public static bool ContainsIgnoreCase(this string inString, string compareWith)
    {
        if (compareWith is null)
        {
            return false;
        }

        return inString?.Contains(compareWith, StringComparison.InvariantCultureIgnoreCase) == true;
    }

    public static T Deserialize<T>(this string inString)
    {
        return JsonConvert.DeserializeObject<T>(inString);
    }
}
