/*
 * Wizard page that collects the device's friendly name. Edits in the text field are copied
 * straight into the parent wizard's shared ConfigurationData. RefreshConfigurationData copies a
 * stored name back into the field when the page resumes, and Validate blocks moving on while the
 * name is blank.
 */
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using GarvoTra.Client.Android;

namespace SYNOLIO.Mobile.Client.Android.Fragments
{
    internal class DeviceFriendlyNamePage : StartupWizardPage
    {
        public DeviceFriendlyNamePage() : base() {}

        protected override int GetLayoutResourceId()
        {
            return Resource.Layout.StartupWizardView_DeviceFriendlyName;
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            global::Android.Views.View fragmentView = base.OnCreateView(inflater, container, savedInstanceState);

            var textview = fragmentView.FindViewById<TextView>(Resource.Id.StartupWizardView_DeviceFriendlyName);
            // Each edit writes the whole current text into ConfigurationData. The write is skipped
            // while the fragment has no StartupWizardView host or the host has no configuration
            // object.
            textview.TextChanged += (s, e) => 
            {
                if (ParentActivity != null && ParentActivity.ConfigurationData != null)
                {
                    ParentActivity.ConfigurationData.DeviceFriendlyName = new string(e.Text.ToArray());
                }
            };

            textview.RequestFocus();


            
            return fragmentView;
        }

        public override void RefreshConfigurationData()
        {
            if (View == null) { return; }

            // A null or empty stored name leaves the field as it is, so a value the user has
            // already typed is not wiped on resume.
            if (!string.IsNullOrEmpty(ParentActivity.ConfigurationData.DeviceFriendlyName))
            {
                View.FindViewById<TextView>(Resource.Id.StartupWizardView_DeviceFriendlyName).Text = ParentActivity.ConfigurationData.DeviceFriendlyName;
            }
        }

        public override bool Validate()
        {
            // Before the view exists there is no text to check, so the page reports itself
            // invalid.
            if (View == null) { return false; }

            var deviceFriendlyName = View.FindViewById<TextView>(Resource.Id.StartupWizardView_DeviceFriendlyName).Text;

            // Whitespace-only names are rejected the same as empty ones, and the reason is shown
            // as a long error toast.
            if (string.IsNullOrWhiteSpace(deviceFriendlyName))
            {
                this.ParentActivity?.ShowToast(
                    Resources.GetString (Resource.String.StartupWizardView_DeviceFriendlyName_Toast_InvalidDeviceFriendlyName),
                    IToastDuration.Long,
                    IToastType.Error);
                return false;    
            }

            return true;
        }
    }
}
