/*
 * Shows the outbox screen as an Android activity built on BoxView.
 */
using Android.OS;
using SYNOLIO.Mobile.Client.View;
using System;

namespace SYNOLIO.Mobile.Client.Android
{
    [global::Android.App.Activity]
    public class OutboxView : BoxView, IOutboxView
    {
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            // Uses the same BoxView layout as the sent box, so only the title sets the two screens
            // apart.
            SetContentView(Resource.Layout.BoxView);
            Title = Resources.GetString(Resource.String.OutboxView_Title);
        }
    }
}
