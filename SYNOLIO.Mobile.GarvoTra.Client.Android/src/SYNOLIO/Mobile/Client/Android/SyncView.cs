/*
 * An activity that shows a sync screen with a status line and a title, and no options menu.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.Client.Android
{
    [Activity()]
	public class SyncView : MobileActionBarActivity, ISyncView
	{
		protected override void OnCreateActivity(Bundle bundle)
		{
			base.OnCreateActivity(bundle);

			SetContentView(Resource.Layout.SyncView);

			Title = Resources.GetString(Resource.String.SyncView_Title);
		}

		protected override void UpdateStatus(string message)
		{
            // Posts the update to the UI thread so callers on any thread can report status.
            RunOnUiThread(() => { FindViewById<TextView>(Resource.Id.SyncView_lblStatus).Text = message; });
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
            // Returning false suppresses the options menu for this screen.
            return false;
        }
	}
}
