/*
 * Starts the app's main service once the device finishes booting: the receiver shows a long toast,
 * builds the service intent from MainService, starts it and writes an info log entry.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    [BroadcastReceiver(Exported = true)]
    [IntentFilter(new[] { Intent.ActionBootCompleted })]
    [Register("com.amcsgroup.garvotra.Autostart")]
    public class Autostart : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            Toast.MakeText(context, "Starting SYNOLIO Mobile...", ToastLength.Long).Show();

            var intentMainService = MainService.GetIntent(context);
            // StartForegroundService exists only from API 26 on; older releases take the plain
            // StartService path.
            if ((int) Build.VERSION.SdkInt >= 26)
            {
                context.StartForegroundService(intentMainService);
            }
            else
            {
                context.StartService(intentMainService);
            }

            global::Android.Util.Log.Info("GarvoTra", "Autostart Invoked.");
        }
    }
}
