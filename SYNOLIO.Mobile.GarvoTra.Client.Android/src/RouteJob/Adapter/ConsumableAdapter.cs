/*
 * Lists a route job's consumables, with description, planned amount and actual amount in each row.
 * SetItems replaces the whole list and triggers a redraw. Item ids come from each consumable's
 * GetId. A missing actual amount is shown as "0".
 */
using SYNOLIO.Mobile.Entity;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    using View = global::Android.Views.View;
    public class ConsumableAdapter : BaseAdapter<IConsumable>
    {
        /// <summary>
        /// Empty until SetItems, so the list view shows no rows at first.
        /// </summary>
        private List<IConsumable> consumables = new List<IConsumable>();

        protected Context context;

        public ConsumableAdapter(Context context) : base()
        {
            this.context = context;
        }

        public override IConsumable this[int position]
        {
            get { return consumables[position]; }
        }

        public override int Count
        {
            get { return consumables.Count; }
        }

        public override long GetItemId(int position)
        {
            // Ids come from the consumable itself, so they do not change when the row order
            // changes.
            return consumables[position].GetId();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                // Inflated with no parent, so the list's layout parameters are not applied.
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.routejob_consumable_row, null);
            }

            var item = consumables[position];

            var itemDescriptionTextView = convertView.FindViewById<TextView>(Resource.Id.consumableDescriptionTextView);
            itemDescriptionTextView.Text = item.Description;

            var itemExpectedTextView = convertView.FindViewById<TextView>(Resource.Id.consumableExpectedTextView);
            itemExpectedTextView.Text = item.Planned.ToString();

            var itemActualTextView = convertView.FindViewById<TextView>(Resource.Id.consumableActualTextView);
            // Actual is nullable; no value is shown as "0", the same as an actual of zero.
            itemActualTextView.Text = item.Actual != null
                                    ? item.Actual.Value.ToString()
                                    : "0";

            return convertView;
        }

        public void SetItems(List<IConsumable> refreshedConsumables)
        {
            // Builds a new list from the refreshed items, so the caller's list is not kept and
            // later changes to it are not seen.
            consumables = new List<IConsumable>();
            consumables.AddRange(refreshedConsumables);

            NotifyDataSetChanged();
        }
    }
}
