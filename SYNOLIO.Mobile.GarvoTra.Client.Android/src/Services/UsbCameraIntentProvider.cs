/*
 * Offers capture through the in-app USB camera activity. It is available only when the configured
 * default camera is USB UVC and at least one attached device is recognised as a UVC camera.
 */
using Android.Content;
using Android.Hardware.Usb;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets;
using AndroidX.AppCompat.App;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Services
{
    public class UsbCameraIntentProvider : ICameraIntentProvider
    {
        public bool IsAvailable(AppCompatActivity activity)
        {
            if (GarvoTraConfigurationCollection.Instance.DefaultCamera != GarvoTraConfigurationCollection.CameraEnum.UsbUvc)
                return false;

            var usbManager = activity.GetSystemService(Context.UsbService) as UsbManager;
            // A missing USB service or device list counts as unavailable.
            if (usbManager?.DeviceList is not { } deviceList)
                return false;

            return deviceList.Values.Any(device => UsbCameraView.IsUvcCamera(device));
        }

        public Intent CreateCaptureIntent(AppCompatActivity activity, string outputPath)
        {
            var intent = new Intent(activity, typeof(UsbCameraCaptureActivity));
            // The capture activity must read the output path under this same extra key.
            intent.PutExtra("usb_camera_output_path", outputPath);
            return intent;
        }
    }
}
