// Stand-in of Xamarin.AndroidX.Core (AndroidX.Core.Content, AndroidX.Core.App): resources through the context, permissions always granted.
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.StandIn;

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static int GetColor(Context context, int id) => ResourceTable.GetColor(id);

        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);

        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }

    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// The authority is ignored and a file URI is returned in this stub; AndroidX instead gives
        /// a content URI under that authority, mapped through the provider's configured paths.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.FromFile(file);
    }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        // Every permission is granted; the answer comes back through the UI loop as on a device.
        public static void RequestPermissions(global::Android.App.Activity activity, string[] permissions, int requestCode)
        {
            var results = new Permission[permissions.Length];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = Permission.Granted;
            }

            UiLoop.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }

        public static bool ShouldShowRequestPermissionRationale(global::Android.App.Activity activity, string permission) => false;
    }
}
