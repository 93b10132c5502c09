/*
 * Converts between density-independent pixels and physical pixels with the screen density factor;
 * at density 2.0, 16 dp is 32 px and back.
 */
using Android.Content;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
    public static class DisplayExtensions
    {
        public static float ToPx(this Context context, float dp)
        {
            return dp * context.Resources.DisplayMetrics.Density;
        }

        public static float ToDp(this Context context, float px)
        {
            return px / context.Resources.DisplayMetrics.Density;
        }
    }
}
