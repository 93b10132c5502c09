/*
 * Vehicle-check signature page that hands view setup, resume and refresh to a SignatureHelper. A
 * static field tracks the latest instance from NewInstance, and every helper call goes through
 * that instance's helper rather than the current object's.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    using View = global::Android.Views.View;

    public class VehicleCheckSignatureFragment : VehicleCheckFragmentPage
    {
        private SignatureHelper helper;

        /// <summary>
        /// Replaced on each NewInstance call, so all live instances use the newest one's helper.
        /// </summary>
        private static VehicleCheckSignatureFragment Fragment;

        public VehicleCheckSignatureFragment()
        {
            // The first instance built while the field is empty gets a helper and becomes the
            // shared one.
            if (Fragment == null)
            {
                helper = new SignatureHelper();
                Fragment = this;
            }
        }

        protected VehicleCheckSignatureFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public static VehicleCheckSignatureFragment NewInstance()
        {
            Fragment = new VehicleCheckSignatureFragment { Arguments = new Bundle() };
            Fragment.helper = new SignatureHelper();
            Fragment.Title = Application.Context.Resources.GetString(GarvoTra.Client.Android.Resource.String.VehicleCheckSignatureTab);
            Fragment = NewInstance(Fragment) as VehicleCheckSignatureFragment;
            return Fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(SYNOLIO.Mobile.Client.Android.Resource.Layout.vehicle_check_signature, container, false);

            // Without a helper the layout is still returned, but it is not set up.
            if (Fragment.helper != null)
            {
                Fragment.helper.CreateView(Activity, view);
                var vehicleCheck = VehicleCheck;

                return view;
            }

            return view;
        }
        public override void OnResume()
        {
            // Unlike the safety checks page, the base resumes before the helper.
            base.OnResume();
            Fragment.helper.Resume(Activity, DataContext);
        }
        public void RefreshSignature()
        {
            Fragment.helper.RefreshSignature();
        }
    }
}
