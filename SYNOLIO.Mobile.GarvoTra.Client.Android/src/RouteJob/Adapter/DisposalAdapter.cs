/*
 * Lists disposals with material, ticket, weight, volume and time in each row. The list starts
 * empty and SetItems swaps in a new copy, then notifies the list view. GetView inflates a row when
 * none is recycled and copies the five fields straight into text views. Item ids are positions.
 * GetItemPosition finds an item's index in the current list.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.Content;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    using View = global::Android.Views.View;
    public class DisposalAdapter : BaseAdapter<Disposal>
    {
        #region Initializing Objects

        /// <summary>
        /// Empty until SetItems, so Count is 0 before the first call.
        /// </summary>
        List<Disposal> items = new List<Disposal>();
        protected Context context;

        #endregion

        #region Constructor
        public DisposalAdapter(Context context) : base()
        {
            this.context = context;
        }
        #endregion

        #region Overrides
        public override Disposal this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override long GetItemId(int position)
        {
            // Ids are positions, so the same disposal can have a different id after SetItems.
            return position;
        }

        /// <summary>
        /// Returns -1 when the disposal is not in the current list; matching uses Disposal's
        /// Equals.
        /// </summary>
        public int GetItemPosition(Disposal item)
        {
            return items.IndexOf(item);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                // No parent is passed, so the row does not take layout parameters from the list
                // view.
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.list_item_disposallist, null);
            }

            var item = items[position];

            var itemMaterialTextView = convertView.FindViewById<TextView>(Resource.Id.DisposalMaterialTextView);
            itemMaterialTextView.Text = item.Material;

            var itemTicketTextView = convertView.FindViewById<TextView>(Resource.Id.DisposalTicketTextView);
            itemTicketTextView.Text = item.Ticket;

            var itemWeightTextView = convertView.FindViewById<TextView>(Resource.Id.DisposalWeightTextView);
            // Weight, volume and time are assigned as they are, with no number or date formatting
            // here.
            itemWeightTextView.Text = item.Weight;

            var itemVolumeTextView = convertView.FindViewById<TextView>(Resource.Id.DisposalVolumeTextView);
            itemVolumeTextView.Text = item.Volume;

            var itemTimeTextView = convertView.FindViewById<TextView>(Resource.Id.DisposalTimeTextView);
            itemTimeTextView.Text = item.Time;

            return convertView;
        }

        public void SetItems(List<Disposal> items)
        {
            // A fresh copy is built, so a list returned by an earlier call is not changed.
            this.items = new List<Disposal>();
            this.items.AddRange(items);

            NotifyDataSetChanged();
        }
        #endregion
    }
}
