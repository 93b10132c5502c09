/*
 * Adapter that shows timed events in the platform's two-line list item. The top line holds the
 * event type, and the bottom line holds the start and end times converted to local short times.
 * SetItems copies the given list and asks the list view to redraw.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    using View = global::Android.Views.View;
    /// <summary>
    /// Lists the job's timed events with their local start and end times.
    /// </summary>
    public class ReviewTimesAdapter : BaseAdapter<TimedEvent>
    {
        private List<TimedEvent> items = new List<TimedEvent>();

        protected Context context;

        public ReviewTimesAdapter(Context context, Action onItemsChanged) : base()
        {
            this.context = context;
        }

        public override TimedEvent this[int position] => items[position];

        public override int Count => items.Count;

        /// <summary>
        /// The position doubles as the id, so ids do not follow an item when SetItems reorders the
        /// list.
        /// </summary>
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(global::Android.Resource.Layout.SimpleListItem2, null);
            }

            var item = items[position];
            convertView.FindViewById<TextView>(global::Android.Resource.Id.Text1).Text = item.EventType.ToString();
            // For example, a UTC start of 08:30 and end of 09:15 show as "10:30 AM - 11:15 AM" on
            // a UTC+2 device with an en-US culture.
            convertView.FindViewById<TextView>(global::Android.Resource.Id.Text2).Text =
                $"{item.StartTime.ToLocalTime().ToShortTimeString()} - {item.EndTime.ToLocalTime().ToShortTimeString()}";

            return convertView;
        }

        public void SetItems(List<TimedEvent> items)
        {
            // Copies the list, so later changes to the caller's list only show after the next
            // SetItems.
            this.items = new List<TimedEvent>(items);
            NotifyDataSetChanged();
        }
    }
}
