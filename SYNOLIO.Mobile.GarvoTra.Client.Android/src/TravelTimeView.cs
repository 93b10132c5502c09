/*
 * Travel time screen built on TimedEventsViewBase: the controller hands in the travel entity
 * through SetTravelTime, and OnCreateActivity loads the layout and title before calling the base
 * SetCommonUI.
 */
using Android.OS;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Timed travel event: only the running time and the save button.
    /// </summary>
    public class TravelTimeView : TimedEventsViewBase, ITravelTimeView
    {
        public void SetTravelTime(TravelTimeEntity travelTimeEntity)
        {
            // A null entity leaves the timed event set earlier in place.
            if (travelTimeEntity == null)
                return;

            TimedEvent = travelTimeEntity;
        }

        public override void OnBackPressed()
        {
            // Back runs the Cancel action instead of closing the activity itself.
            Cancel?.Invoke();
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.travel_time_view);

            Title = Resources.GetString(Resource.String.travel_time_title);

            SetCommonUI();
        }
    }
}
