/*
 * Turns a stored colour value into a hash-prefixed string and falls back to a grey default.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public static class ColorHelper
    {
        public const string DefaultCardColor = "#CCCCCC";

        public static string NormalizeColor(string color)
        {
            if (string.IsNullOrWhiteSpace(color))
            {
                return DefaultCardColor;
            }

            // Only adds the prefix and checks nothing else, e.g. "FF0000" becomes "#FF0000" and
            // "#abc" is returned as is.
            return color.StartsWith("#") ? color : "#" + color;
        }
    }
}
