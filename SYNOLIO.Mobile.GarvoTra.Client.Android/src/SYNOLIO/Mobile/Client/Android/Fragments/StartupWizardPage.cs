/*
 * Base fragment for the startup wizard pages. It inflates the layout each subclass names, and on
 * every resume it calls RefreshConfigurationData so the page's controls show the shared
 * configuration held by the StartupWizardView host.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;

namespace SYNOLIO.Mobile.Client.Android.Fragments
{
    using Fragment = AndroidX.Fragment.App.Fragment;

    public abstract class StartupWizardPage : Fragment
    {
        protected abstract int GetLayoutResourceId();
        public abstract bool Validate();
        public abstract void RefreshConfigurationData();

        protected StartupWizardPage() { }

        /// <summary>
        /// Constructor the Xamarin runtime uses when it wraps an existing Java fragment instance.
        /// </summary>
        protected StartupWizardPage(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            global::Android.Views.View view = inflater.Inflate(GetLayoutResourceId(), container, false);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            RefreshConfigurationData();
        }

        protected StartupWizardView ParentActivity 
        {
            get
            {
                // Null when the fragment is detached or hosted by an activity of another type.
                return Activity as StartupWizardView;
            }
        }
    }
}
