// Stand-in of Mono.Android (.NET for Android): system services, and the other apps the stand-in plays.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.StandIn
{
    internal static class SystemServices
    {
        private static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        public static Java.Lang.Object Get(Context context, string name)
        {
            if (name == Context.LayoutInflaterService) return Android.Views.LayoutInflater.From(context);
            lock (services)
            {
                if (services.TryGetValue(name, out var service)) return service;
                service = name switch
                {
                    Context.ActivityService => new ActivityManager(),
                    Context.ConnectivityService => new Android.Net.ConnectivityManager(),
                    Context.InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                    Context.LocationService => new Android.Locations.LocationManager(),
                    Context.NotificationService => new NotificationManager(),
                    Context.PowerService => new Android.OS.PowerManager(),
                    Context.TelephonyService => new Android.Telephony.TelephonyManager(),
                    Context.UsbService => new Android.Hardware.Usb.UsbManager(),
                    Context.VibratorService => new Android.OS.Vibrator(),
                    Context.WifiService => new Android.Net.Wifi.WifiManager(),
                    Context.WindowService => new Android.Views.WindowManager(),
                    _ => null,
                };
                if (service != null) services[name] = service;
                return service;
            }
        }
    }

    // Calls into other apps (StartActivityForResult with an implicit intent). The camera writes a blank
    // image where the caller asked; Bluetooth is always on; everything else comes back Canceled.
    public static class ExternalApps
    {
        private const string CameraPackage = "com.standin.camera";

        // The activity GetLaunchIntentForPackage gives for the app itself (set by the host).
        public static Type LauncherActivity { get; set; }

        internal static bool Answers(Intent intent) => intent.Action == Android.Provider.MediaStore.ActionImageCapture;

        internal static string PackageFor(Intent intent) => CameraPackage;

        internal static void Handle(Activity caller, Intent intent, int requestCode)
        {
            if (intent.Action == Android.Provider.MediaStore.ActionImageCapture)
            {
                var output = intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
                if (output != null)
                {
                    var path = ResolvePath(output);
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                    var bitmap = Android.Graphics.Bitmap.CreateBitmap(640, 480, Android.Graphics.Bitmap.Config.Argb8888);
                    bitmap.EraseColor(unchecked((int)0xFFFFFFFF));
                    using (var stream = System.IO.File.Create(path)) bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 90, stream);
                }
                ActivityStack.DeliverResult(caller, requestCode, Result.Ok, new Intent());
                return;
            }
            if (intent.Action == Android.Bluetooth.BluetoothAdapter.ActionRequestEnable)
            {
                ActivityStack.DeliverResult(caller, requestCode, Result.Ok, null);
                return;
            }
            ActivityStack.DeliverResult(caller, requestCode, Result.Canceled, null);
        }

        // FileProvider uris name the file by its path under the app's data folder.
        internal static string ResolvePath(Android.Net.Uri uri)
        {
            var path = uri.Path;
            if (uri.Scheme == "content") path = System.IO.Path.Combine(Screen.DataFolder, path.TrimStart('/'));
            return path;
        }
    }
}
