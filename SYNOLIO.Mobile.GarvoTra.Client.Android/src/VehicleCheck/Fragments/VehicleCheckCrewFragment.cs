/*
 * Hosts the vehicle check crew page. It inflates the crew layout and leaves all binding to a
 * CrewHelper that it owns. The helper is resumed with the activity and data context before the
 * base resume, and it is paused after the base pause.
 */
using System;
using Android.OS;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    using View = global::Android.Views.View;

    public class VehicleCheckCrewFragment : VehicleCheckFragmentPage
    {
        /// <summary>
        /// One helper per fragment instance, so it keeps its cached activity and selector reference
        /// across pause and resume.
        /// </summary>
        private readonly CrewHelper helper = new CrewHelper();

        public VehicleCheckCrewFragment()
        {
        }

        protected VehicleCheckCrewFragment(
            IntPtr javaReference,
            global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The base NewInstance result is cast with "as", so this returns null if that result is
        /// not a VehicleCheckCrewFragment.
        /// </summary>
        public static VehicleCheckCrewFragment NewInstance()
        {
            VehicleCheckCrewFragment result = new VehicleCheckCrewFragment
            {
                Arguments = new global::Android.OS.Bundle()
            };
            result.Title = global::Android.App.Application.Context.Resources.GetString(Resource.String.vehiclecheck_crew);

            result = VehicleCheckFragmentPage.NewInstance(result) as VehicleCheckCrewFragment;

            return result;
        }

        public override global::Android.Views.View OnCreateView(
            global::Android.Views.LayoutInflater inflater,
            global::Android.Views.ViewGroup container,
            global::Android.OS.Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.vehicle_check_crew, container, false);

            _ = this.VehicleCheck;

            return view;
        }

        public override void OnPause()
        {
            base.OnPause();

            helper.Pause();
        }

        public override void OnResume()
        {
            // The helper finds its views through the activity, so the crew layout must already be
            // in the activity's view hierarchy by the time the fragment resumes.
            helper.Resume(this.Activity, this.DataContext);

            base.OnResume();
        }
    }
}
