// Stand-in of Mono.Android (.NET for Android): Android.Provider.
using Android.Content;

namespace Android.Provider
{
    public enum SecurityLocationMode
    {
        Off = 0,
        SensorsOnly = 1,
        BatterySaving = 2,
        HighAccuracy = 3,
    }

    public static class Settings
    {
        public const string ActionManageAppAllFilesAccessPermission = "android.settings.MANAGE_APP_ALL_FILES_ACCESS_PERMISSION";

        public static class Secure
        {
            public const string LocationMode = "location_mode";
            public const string LocationProvidersAllowed = "location_providers_allowed";

            /// <summary>
            /// Other names give 0 here; Android's GetInt without a default throws
            /// SettingNotFoundException for a missing setting.
            /// </summary>
            public static int GetInt(ContentResolver cr, string name) => name == LocationMode ? (int)SecurityLocationMode.HighAccuracy : 0;
            public static string GetString(ContentResolver cr, string name) => name == LocationProvidersAllowed ? "gps,network" : null;
        }
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static Android.Graphics.Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url) =>
                    Android.Graphics.BitmapFactory.DecodeFile(Android.StandIn.ExternalApps.ResolvePath(url));
            }
        }
    }
}
