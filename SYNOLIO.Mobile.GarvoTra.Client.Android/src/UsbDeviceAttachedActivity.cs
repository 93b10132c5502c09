/*
 * Reports a USB attach: it reads the device from the launching intent, broadcasts one notification
 * naming it with its vendor and product ids, and finishes without showing anything.
 */
using Android.App;
using Android.Hardware.Usb;
using Android.Content;
using Android.OS;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Activity launched when a USB device is attached.
    /// Broadcasts notification and finishes immediately.
    /// </summary>
    public class UsbDeviceAttachedActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var device = (UsbDevice)Intent?.GetParcelableExtra(UsbManager.ExtraDevice);
            // Uses the product name, then the device name, then "unknown" when there is no device.
            var name = device?.ProductName ?? device?.DeviceName ?? "unknown";

            // VID and PID are four-digit uppercase hex, so vendor 1234 appears as 04D2. With no
            // device, both come out empty.
            ApplicationManager.Instance.Broadcast(
                new NotificationMessage(
                    $"UsbDeviceAttachedActivity: device={name} VID:{device?.VendorId:X4} PID:{device?.ProductId:X4}",
                    (Dictionary<string, string>)null
                )
            );

            // Finish immediately
            Finish();
        }
    }
}
