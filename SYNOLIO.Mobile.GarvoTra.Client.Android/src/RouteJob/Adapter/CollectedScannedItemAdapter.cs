/*
 * Shows collected scanned items as rows with description, weight, quantity and an edit button. The
 * list starts empty and is replaced as a whole by SetItems, which then asks the list view to
 * redraw. Each edit button is tagged with its item's GUID string and uses the context as its click
 * listener, so the context must implement View.IOnClickListener and can read the tag to find the
 * item. IsReadOnly disables every edit button the next time rows are drawn.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    using View = global::Android.Views.View;
    public class CollectedScannedItemAdapter : BaseAdapter<ExpectedScannedItem>
    {
        #region Initializing Objects

        /// <summary>
        /// Starts as an empty list, so Count is 0 and the indexer has nothing to return until
        /// SetItems is called.
        /// </summary>
        private List<ExpectedScannedItem> items = new List<ExpectedScannedItem>();
        protected Context context;

        /// <summary>
        /// Read in GetView only, so a change takes effect on rows drawn after it, for example after
        /// NotifyDataSetChanged.
        /// </summary>
        public bool IsReadOnly { get; set; }
        #endregion

        #region Constructor
        public CollectedScannedItemAdapter(Context context) : base()
        {
            this.context = context;
        }
        #endregion

        #region Overrides
        public override ExpectedScannedItem this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override long GetItemId(int position)
        {
            // Uses the item's own Id, so the id stays with the item when positions shift.
            return items[position].Id;
        }

        /// <summary>
        /// Returns -1 when the item is not in the current list; matching uses the item type's
        /// Equals.
        /// </summary>
        public int GetItemPosition(ExpectedScannedItem item)
        {
            return items.IndexOf(item);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                // Inflates with no parent, so the row gets default layout parameters instead of
                // the list's.
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.list_item_collected_scanneditem, null);
            }

            var item = items[position];

            var itemDescriptionTextView = convertView.FindViewById<TextView>(Resource.Id.collectedscanneditemDescriptionTextView);
            itemDescriptionTextView.Text = item.Description;

            var itemWeightTextView = convertView.FindViewById<TextView>(Resource.Id.collectedscanneditemWeightTextView);
            // One decimal place: a weight of 12 shows as "12.0" and 3.46 shows as "3.5".
            itemWeightTextView.Text = item.Weight.ToString("0.0");

            var itemQuantityTextView = convertView.FindViewById<TextView>(Resource.Id.collectedscanneditemQuantityTextView);
            itemQuantityTextView.Text = item.Quantity.ToString();

            var editButton = convertView.FindViewById<Button>(Resource.Id.collectedscanneditemEditButton);
            if (editButton != null)
            {
                // Set on every bind, because a recycled row may keep the Enabled state from an
                // earlier call.
                editButton.Enabled = !IsReadOnly;

                // The click handler gets the button, not the item, so it reads this tag under the
                // Key_GUID resource id to find the row's item.
                editButton.SetTag(Resource.String.Key_GUID, item.GUID.ToString());
                // The cast throws InvalidCastException when the context does not implement
                // View.IOnClickListener.
                editButton.SetOnClickListener((View.IOnClickListener)context);
            }

            return convertView;
        }

        public void SetItems(List<ExpectedScannedItem> items)
        {
            // A new list replaces the old one, so a list object from an earlier call is neither
            // cleared nor changed.
            this.items = new List<ExpectedScannedItem>();
            this.items.AddRange(items);

            NotifyDataSetChanged();
        }
        #endregion
    }
}
