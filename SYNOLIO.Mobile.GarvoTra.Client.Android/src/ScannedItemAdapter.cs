/*
 * List adapter over its own copy of scanned items. Each row uses the platform two-line layout,
 * with the barcode above and the weight below. SetItems replaces the copy and tells the list to
 * redraw, and an item's position doubles as its id.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Lists scanned items by barcode with their weight.
    /// </summary>
    public class ScannedItemAdapter : BaseAdapter<ScannedItem>
    {
        private List<ScannedItem> items = new List<ScannedItem>();
        protected Context context;

        /// <summary>
        /// A null list gives an empty adapter, because SetItems skips the copy.
        /// </summary>
        public ScannedItemAdapter(Context context, List<ScannedItem> items)
        {
            this.context = context;
            SetItems(items);
        }

        public override ScannedItem this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Ids are positions, so an item's id changes when SetItems reorders or removes items.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public int GetItemPosition(ScannedItem item)
        {
            // -1 when the item is not in the list.
            return items.IndexOf(item);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                // A row is inflated only when the list has none to recycle; both texts of a
                // recycled row are overwritten below.
                convertView = LayoutInflater.From(context).Inflate(global::Android.Resource.Layout.SimpleListItem2, null);
            }

            var item = items[position];
            convertView.FindViewById<TextView>(global::Android.Resource.Id.Text1).Text = item.Barcode;
            // The "0.0" format shows one decimal place, e.g. a weight of 12.34 shows as 12.3.
            convertView.FindViewById<TextView>(global::Android.Resource.Id.Text2).Text = item.Weight.ToString("0.0");

            return convertView;
        }

        public void SetItems(List<ScannedItem> items)
        {
            // A copy is kept, so later changes to the caller's list show only after SetItems.
            this.items = new List<ScannedItem>();
            if (items != null)
            {
                this.items.AddRange(items);
            }

            NotifyDataSetChanged();
        }
    }
}
