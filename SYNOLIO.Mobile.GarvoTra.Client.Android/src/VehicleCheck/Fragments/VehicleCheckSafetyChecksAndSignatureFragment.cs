/*
 * Shows the safety checks and the signature on one page, driving a ChecksHelper and a
 * SignatureHelper. A static Fragment field holds the last instance made by NewInstance, or the
 * first built by the constructor, and every instance method reaches its helpers through that
 * field, so all instances share one pair of helpers. OnAttach records the activity when it is a
 * FragmentActivity, and OnResume hands that activity to both helpers.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Application = global::Android.App.Application;
using AndroidX.Fragment.App;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    using View = global::Android.Views.View;

    public class VehicleCheckSafetyChecksAndSignatureFragment : VehicleCheckFragmentPage
    {
        private ChecksHelper checksHelper;
        private SignatureHelper signatureHelper;
        FragmentActivity CurrentActivity;
        /// <summary>
        /// Static, so it outlives any single instance and is replaced on every NewInstance call.
        /// </summary>
        static VehicleCheckSafetyChecksAndSignatureFragment Fragment;
       
        public VehicleCheckSafetyChecksAndSignatureFragment()
        {
            // Helpers are created here only while no instance is recorded; later instances built
            // this way keep null helpers of their own.
            if (Fragment == null)
            {
                checksHelper = new ChecksHelper();
                signatureHelper = new SignatureHelper();
                Fragment = this;
            }
        }
        protected VehicleCheckSafetyChecksAndSignatureFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override void OnAttach(Context context)
        {
            if (context is FragmentActivity)
            {
                CurrentActivity = (FragmentActivity)context;
            }
            base.OnAttach(context);
        }

        public static VehicleCheckSafetyChecksAndSignatureFragment NewInstance()
        {
            // NewInstance always builds new helpers and makes the new instance the shared one.
            Fragment = new VehicleCheckSafetyChecksAndSignatureFragment { Arguments = new Bundle() };
            Fragment.checksHelper = new ChecksHelper();
            Fragment.signatureHelper = new SignatureHelper();
            Fragment.Title = Application.Context.Resources.GetString(Resource.String.title_safety_checks) + " / " + Application.Context.Resources.GetString(Resource.String.title_signature);

            Fragment = NewInstance(Fragment) as VehicleCheckSafetyChecksAndSignatureFragment;
            return Fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.vehiclecheck_safety_checks_and_signature, container, false);
            // The signature view is built only when the shared instance has a signature helper.
            if (Fragment.signatureHelper != null)
            {
                Fragment.signatureHelper.CreateView(Activity, view);
                var ignoreThis = VehicleCheck;
                return view;
            }
            return view;
        }

        public void RefreshSignature()
        {
            // Goes through the static field, so it refreshes the shared instance's signature
            // helper, not necessarily this one's.
            Fragment.signatureHelper.RefreshSignature();
        }

        public void RefreshCheck()
        {
            Fragment.checksHelper.RefreshCheck();
        }

        public override void OnResume()
        {
            // CurrentActivity stays null if the attached context was not a FragmentActivity.
            Fragment.checksHelper.Resume(CurrentActivity, DataContext);
            Fragment.signatureHelper.Resume(CurrentActivity, DataContext);

            base.OnResume();
        }
    }
}
