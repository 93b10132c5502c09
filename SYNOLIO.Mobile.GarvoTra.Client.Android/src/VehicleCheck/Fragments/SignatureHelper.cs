/*
 * Shows the vehicle check's stored signature and starts signature capture. CreateView caches the
 * activity and wires the capture button to the activity's signature context. Resume refreshes the
 * cached activity and contexts and then redraws. RefreshSignature either decodes the signature
 * bytes into the image view or shows the "no signature" text in its place.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    using View = global::Android.Views.View;

    public class SignatureHelper : IVehicleCheckSignatureContext
    {
        private Activity Activity;
        private View View;
        private IVehicleCheckContext DataContext;
        private IVehicleCheckSignatureContext SignatureDataContext;

        public Action CaptureSignature { get; set; }
        /// <summary>
        /// Reads through the cached context on each access, so it reflects whatever check the
        /// activity currently holds.
        /// </summary>
        public VehicleCheckEntity VehicleCheck { get { return this.DataContext.VehicleCheck; } }

        public void CreateView(Activity activity, View view)
        {
            Activity = activity;
            View = view;
            DataContext = (IVehicleCheckContext)activity;
            SignatureDataContext = (IVehicleCheckSignatureContext)activity;

            Button captureSignatureButton = view.FindViewById<Button>(Resource.Id.vehicle_check_signature_capture_button);
            // Clears the listener already on the button before the Click handler is attached.
            captureSignatureButton.SetOnClickListener(null);
            captureSignatureButton.Click += (s, _e) =>
            {
                SignatureDataContext.CaptureSignature();
            };
        }

        public void Resume(Activity activity, IVehicleCheckContext dataContext)
        {
            Activity = activity;
            // The dataContext argument is ignored; both contexts are taken from the activity by
            // cast.
            this.DataContext = (IVehicleCheckContext)activity;
            this.SignatureDataContext = (IVehicleCheckSignatureContext)activity;

            RefreshSignature();
        }

        public void RefreshSignature()
        {
            ImageView imageView = Activity?.FindViewById<ImageView>(Resource.Id.vehicle_check_signature);
            TextView infoText = Activity?.FindViewById<TextView>(Resource.Id.vehicle_check_no_signature);

            // Nothing is drawn unless both views are present in the activity's layout.
            if (imageView != null && infoText != null)
            {
                if (this.VehicleCheck != null && this.VehicleCheck.Signature != null && this.VehicleCheck.Signature.Length > 0)
                {
                    Bitmap bitmap = BitmapFactory.DecodeByteArray(this.VehicleCheck.Signature, 0, this.VehicleCheck.Signature.Length);
                    Activity.FindViewById<ImageView>(Resource.Id.vehicle_check_signature).SetImageBitmap(bitmap);

                    Activity.FindViewById<ImageView>(Resource.Id.vehicle_check_signature).Visibility = ViewStates.Visible;
                    // Invisible hides the text but keeps its space, whereas Gone on the image in
                    // the other branch removes it from the layout.
                    Activity.FindViewById<TextView>(Resource.Id.vehicle_check_no_signature).Visibility = ViewStates.Invisible;
                }
                else
                {
                    Activity.FindViewById<ImageView>(Resource.Id.vehicle_check_signature).Visibility = ViewStates.Gone;
                    Activity.FindViewById<TextView>(Resource.Id.vehicle_check_no_signature).Visibility = ViewStates.Visible;
                }
            }
        }       
    }
}
