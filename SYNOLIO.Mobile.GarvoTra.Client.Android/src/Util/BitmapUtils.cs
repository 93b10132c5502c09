using Android.Graphics;

namespace SYNOLIO.Mobile.Client.Android
{
    public static class BitmapUtils
    {
        /// <summary>
        /// Decoded bitmaps are immutable; this gives a mutable copy that can be drawn on.
        /// </summary>
        public static Bitmap ConvertToMutable(Bitmap bitmap)
        {
            return bitmap.Copy(bitmap.GetConfig(), true);
        }
    }
}
