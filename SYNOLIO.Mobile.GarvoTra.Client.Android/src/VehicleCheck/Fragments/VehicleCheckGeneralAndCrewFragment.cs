/*
 * Shows the general and crew sections of a vehicle check on one page. The layout is inflated in
 * OnCreateView, and each OnResume hands the activity and DataContext to one GeneralHelper and one
 * CrewHelper, which fill their parts of the page.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;


namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    using View = global::Android.Views.View;

    public class VehicleCheckGeneralAndCrewFragment : VehicleCheckFragmentPage
    {
        /// <summary>
        /// Both helpers are created once per fragment instance and are reused on every resume.
        /// </summary>
        private readonly GeneralHelper generalHelper = new GeneralHelper();
        private readonly CrewHelper crewHelper = new CrewHelper();

        public VehicleCheckGeneralAndCrewFragment() { }
        protected VehicleCheckGeneralAndCrewFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static VehicleCheckGeneralAndCrewFragment NewInstance()
        {
            var fragment = new VehicleCheckGeneralAndCrewFragment { Arguments = new Bundle() };
            // The title joins the general and crew titles with " / ".
            fragment.Title = Application.Context.Resources.GetString(Resource.String.title_general) + " / " + Application.Context.Resources.GetString(Resource.String.title_crew);

            return NewInstance(fragment) as VehicleCheckGeneralAndCrewFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.vehiclecheck_general_and_crew, container, false);

            var ignoreThis = VehicleCheck;

            return view;
        }

        public override void OnResume()
        {
            // The helpers run before base.OnResume, general first, and are passed the activity and
            // DataContext afresh each time, since the activity can change between resumes.
            generalHelper.Resume(Activity, DataContext);
            crewHelper.Resume(Activity, DataContext);

            base.OnResume();
        }
    }
}
