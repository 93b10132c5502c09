using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Lists the expected items of a scan job with the quantity scanned against the quantity expected.
    /// </summary>
    public class ExpectedScannedItemAdapter : BaseAdapter<ExpectedScannedItem>
    {
        private List<ExpectedScannedItem> items = new List<ExpectedScannedItem>();
        protected Context context;

        public ExpectedScannedItemAdapter(Context context, List<ExpectedScannedItem> items)
        {
            this.context = context;
            SetItems(items);
        }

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
            return position;
        }

        public int GetItemPosition(ExpectedScannedItem item)
        {
            // -1 when the item is not in the list.
            return items.IndexOf(item);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(global::Android.Resource.Layout.SimpleListItem2, null);
            }

            var item = items[position];
            convertView.FindViewById<TextView>(global::Android.Resource.Id.Text1).Text = item.Description;
            convertView.FindViewById<TextView>(global::Android.Resource.Id.Text2).Text = $"{item.Quantity} / {item.ExpectedQuantity}";

            return convertView;
        }

        public void SetItems(List<ExpectedScannedItem> items)
        {
            // A copy is kept, so later changes to the caller's list show only after SetItems.
            this.items = new List<ExpectedScannedItem>();
            if (items != null)
            {
                this.items.AddRange(items);
            }

            NotifyDataSetChanged();
        }
    }
}
