/*
 * Shows the general section of a vehicle check. The layout is inflated in OnCreateView, and each
 * OnResume passes the activity and DataContext to one GeneralHelper that fills it.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using SYNOLIO.Mobile.Client.Android.Widgets;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    using View = global::Android.Views.View;

    public class VehicleCheckGeneralFragment : VehicleCheckFragmentPage
    {
        private readonly GeneralHelper helper = new GeneralHelper();

        public VehicleCheckGeneralFragment() { }
        protected VehicleCheckGeneralFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static VehicleCheckGeneralFragment NewInstance()
        {
            var fragment = new VehicleCheckGeneralFragment { Arguments = new Bundle() };
            fragment.Title = global::Android.App.Application.Context.Resources.GetString(Resource.String.title_general);
            return NewInstance(fragment) as VehicleCheckGeneralFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.vehiclecheck_general, container, false);

            var ignoreThis = VehicleCheck;

            return view;
        }

        public override void OnResume()
        {
            // The helper is given the current activity and context on every resume, before
            // base.OnResume.
            helper.Resume(Activity, DataContext);
            base.OnResume();
        }
    }
}
