/*
 * Vehicle-check page for safety checks that hands its resume and refresh work to a ChecksHelper. A
 * static field holds the last instance made by NewInstance, or the first one built by the
 * constructor. OnResume and RefreshCheck always go through that shared instance's helper, not
 * their own.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    using View = global::Android.Views.View;

    public class VehicleCheckSafetyChecksFragment : VehicleCheckFragmentPage
    {
        private ChecksHelper helper;

        /// <summary>
        /// All instances share this field, and each NewInstance call replaces it.
        /// </summary>
        private static VehicleCheckSafetyChecksFragment Fragment;

        public VehicleCheckSafetyChecksFragment()
        {
            // Only the first instance built while the field is empty gets a helper here.
            if (Fragment == null)
            {
                helper = new ChecksHelper();
                Fragment = this;
            }
        }

        /// <summary>
        /// Runtime wrapping constructor; it sets neither the helper nor the static field.
        /// </summary>
        protected VehicleCheckSafetyChecksFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public static VehicleCheckSafetyChecksFragment NewInstance()
        {
            Fragment = new VehicleCheckSafetyChecksFragment { Arguments = new Bundle() };
            Fragment.helper = new ChecksHelper();
            Fragment.Title = Application.Context.Resources.GetString(GarvoTra.Client.Android.Resource.String.VehicleCheckSafetyChecksTab);
            Fragment = NewInstance(Fragment) as VehicleCheckSafetyChecksFragment;
            return Fragment;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(SYNOLIO.Mobile.Client.Android.Resource.Layout.vehicle_check_safety_checks, container, false);
            var vehicleCheck = VehicleCheck;
            return view;
        }

        public override void OnResume()
        {
            // The helper resumes before the base class does.
            Fragment.helper.Resume(Activity, DataContext);
            base.OnResume();
        }

        public void RefreshCheck()
        {
            Fragment.helper.RefreshCheck();
        }

    }
}
