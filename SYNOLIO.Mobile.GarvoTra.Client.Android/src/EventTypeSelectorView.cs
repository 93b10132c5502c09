/*
 * Lists every EventType value by name, reports the one tapped through Select and reports back
 * through Cancel.
 */
using System;
using Android.OS;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Lists the event types; tapping one selects it and back cancels.
    /// </summary>
    public class EventTypeSelectorView : MobileActionBarActivity, IEventTypeSelectorView
    {
        /// <summary>
        /// The adapter is built from this same array, so a list position indexes straight back into
        /// it.
        /// </summary>
        private readonly EventType[] eventTypes = (EventType[])Enum.GetValues(typeof(EventType));

        public Action<EventType> Select { get; set; }
        public Action Cancel { get; set; }

        /// <summary>
        /// Does not call the base, so back does not close the activity on its own; closing is up to
        /// the Cancel handler.
        /// </summary>
        public override void OnBackPressed()
        {
            Cancel?.Invoke();
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.event_type_selector_view);

            Title = Resources.GetString(Resource.String.event_type_selector_title);

            var listView = FindViewById<ListView>(Resource.Id.eventTypeListView);
            listView.Adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleListItem1, Array.ConvertAll(eventTypes, t => t.ToString()));
            listView.ItemClick += (s, e) => Select?.Invoke(eventTypes[e.Position]);
        }
    }
}
