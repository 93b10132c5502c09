/*
 * Photo screen that leaves the work to its controller: the take and save buttons and the back key
 * only invoke the delegates the controller assigns, and SetPhoto shows whatever bytes it is given.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.Client.Android
{
    /// <summary>
    /// Takes one photo, shows it and saves it; back closes without saving.
    /// </summary>
    public class PhotoCaptureView : MobileActionBarActivity, IPhotoCaptureView
    {
        public Action TakePhoto { get; set; }
        public Action Save { get; set; }
        public Action CloseView { get; set; }

        public void SetPhoto(byte[] photo)
        {
            RunOnUiThread(() =>
            {
                // A null photo clears the image; otherwise the whole array is decoded, and the
                // work is posted to the UI thread.
                FindViewById<ImageView>(Resource.Id.photoCapturePhoto).SetImageBitmap(photo == null ? null : BitmapFactory.DecodeByteArray(photo, 0, photo.Length));
            });
        }

        public override void OnBackPressed()
        {
            // Base back handling is not called, so the activity closes only if CloseView does so.
            CloseView?.Invoke();
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.photo_capture_view);

            FindViewById<Button>(Resource.Id.photoCaptureTakePhotoButton).Click += (s, e) => TakePhoto?.Invoke();
            FindViewById<Button>(Resource.Id.photoCaptureSaveButton).Click += (s, e) => Save?.Invoke();
        }
    }
}
