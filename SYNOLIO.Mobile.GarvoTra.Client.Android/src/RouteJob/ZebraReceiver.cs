/*
 * Receives barcode scan broadcasts with a fixed intent action and forwards each scanned string to
 * a callback given at construction. Register must be called on an activity before any scans
 * arrive, and Unregister must then be called on the same activity. Android throws if a receiver
 * that is not registered is unregistered.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob
{
    public class ZebraReceiver : BroadcastReceiver, IBarcodeScanner
    {
        /// <summary>
        /// A public field, so the callback can be swapped after construction.
        /// </summary>
        public Action<string> barcodeAction;
        
        public void Register(Activity activity)
        {
            // Android 14 and later require an exported flag for receivers registered at runtime;
            // Exported lets the separate DataWedge app deliver its scan broadcasts.
            if ((int)Build.VERSION.SdkInt > 33)
            {
                activity.RegisterReceiver(this, new IntentFilter("com.brirodor.garvotra.ACTION"), ReceiverFlags.Exported);
            }
            else
            {
                activity.RegisterReceiver(this, new IntentFilter("com.brirodor.garvotra.ACTION"));
            }            
        }
        
        public void Unregister(Activity activity)
        {
            activity.UnregisterReceiver(this);
        }

        public ZebraReceiver(Action<string> barcodeAction)
        {
            this.barcodeAction = barcodeAction;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            // The value is null when the intent lacks this extra, and it is passed on unchanged.
            var barcode = intent.GetStringExtra("com.symbol.datawedge.data_string");
            System.Console.WriteLine(barcode);
            barcodeAction?.Invoke(barcode);
        }
    }
}
