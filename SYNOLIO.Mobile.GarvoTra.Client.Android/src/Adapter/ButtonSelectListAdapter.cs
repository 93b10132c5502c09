/*
 * Shows an array of select-list items as button rows labelled with each item's name, taking each
 * row's id from the item itself rather than from its position.
 */
using Android.Widget;

using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Parcelable;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using global::Android.App;
    using global::Android.Database;
    using global::Android.Views;

    public class ButtonSelectListAdapter : BaseAdapter<string>
    {
        private SelectListItem[] items;
        private readonly Activity context;

        /// <summary>
        /// Leaves context null; GetView needs the Activity from the other constructor to inflate
        /// rows.
        /// </summary>
        public ButtonSelectListAdapter() : base()
        {
        }

        public ButtonSelectListAdapter(Activity context, SelectListItem[] items)
        {
            this.context = context;
            this.items = items;
        }

        public override int Count
        {
            get
            {
                if (this.items != null)
                    return this.items.Length;
                else
                    return 0;
            }
        }

        public override string this[int position] => this.items != null ? this.items[position].Name : string.Empty;

        public override long GetItemId(int position)
        {
            // Returns the item's own Id, not its position.
            return this.items[position].Id;
        }

        /// <summary>
        /// Replaces the array reference without notifying observers, so NotifyDataSetChanged must
        /// follow for the rows to change.
        /// </summary>
        public void Refresh(SelectListItem[] items)
        {
            this.items = new SelectListItem[0];
            this.items = items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = this.context.LayoutInflater.Inflate(Resource.Layout.row_button, null);
            }

            view.FindViewById<TextView>(Resource.Id.ListContent).Text = this.items[position].Name;

            return view;
        }

        public override void UnregisterDataSetObserver(DataSetObserver observer)
        {
            // Null observers are ignored.
            if (observer != null)
            {
                base.UnregisterDataSetObserver(observer);
            }
        }
    }
}
