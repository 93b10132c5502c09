using System;
using Android.Content;
using Microsoft.Maui.Devices;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
    public static class OrientationHelper
    {
        /// <summary>
        /// Screen diagonal in inches, from the pixel size and the pixel density of each axis.
        /// </summary>
        public static double GetDiagonalInches(Context context)
        {
            var metrics = context.Resources.DisplayMetrics;
            double widthInches = metrics.WidthPixels / metrics.Xdpi;
            double heightInches = metrics.HeightPixels / metrics.Ydpi;
            return Math.Sqrt(widthInches * widthInches + heightInches * heightInches);
        }

        /// <summary>
        /// True when the device is landscape at its natural rotation: wider than high at 0 or 180
        /// degrees, or higher than wide at 90 or 270 degrees.
        /// </summary>
        public static bool IsDefaultLandscape(Context context)
        {
            var info = DeviceDisplay.MainDisplayInfo;
            bool isLandscapeNow = info.Width > info.Height;
            bool isTurned = info.Rotation == DisplayRotation.Rotation90 || info.Rotation == DisplayRotation.Rotation270;
            return isTurned ? !isLandscapeNow : isLandscapeNow;
        }
    }
}
