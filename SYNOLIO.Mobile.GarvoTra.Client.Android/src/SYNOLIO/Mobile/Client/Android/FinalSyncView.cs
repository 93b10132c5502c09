/*
 * Screen shown during the final sync; it only displays the text UpdateStatus passes to its status
 * label and offers no options menu.
 */
using SYNOLIO.Mobile.Client.View;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.Client.Android
{
    [Activity]
    public class FinalSyncView : MobileActionBarActivity, IFinalSyncView
    {
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            SetContentView(Resource.Layout.FinalSyncView);
        }

        protected override void UpdateStatus(string message)
        {
            FindViewById<TextView>(Resource.Id.FinalSyncView_lblStatus).Text = message;

        }

        /// <summary>
        /// Returning false tells Android not to show an options menu for this activity.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return false;
        }
    }
}
