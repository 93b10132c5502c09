using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    using View = global::Android.Views.View;
    /// <summary>
    /// Lists the job's recorded consumables with their actual quantity; each clear button carries its row
    /// position and sends its clicks to the hosting context.
    /// </summary>
    public class RouteJobConsumableAdapter : BaseAdapter<RouteJobConsumable>
    {
        private List<RouteJobConsumable> items = new List<RouteJobConsumable>();

        protected Context context;

        public bool IsReadOnly { get; set; }

        public RouteJobConsumableAdapter(Context context) : base()
        {
            this.context = context;
        }

        public override RouteJobConsumable this[int position] => items[position];

        public override int Count => items.Count;

        public override long GetItemId(int position) => items[position].GetId();

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.row_routejobconsumable, null);
            }

            var item = items[position];
            convertView.FindViewById<TextView>(Resource.Id.rjConsumableNameTextView).Text = item.Name;
            convertView.FindViewById<TextView>(Resource.Id.rjConsumableQuantityTextView).Text = item.ActualQuantity?.ToString();

            var clearButton = convertView.FindViewById<Button>(Resource.Id.btnClearConsumables);
            clearButton.Enabled = !IsReadOnly;
            clearButton.SetTag(Resource.Id.RouteJobConsumable_Key_Position, position);
            clearButton.SetOnClickListener((View.IOnClickListener)context);

            return convertView;
        }

        public void SetItems(List<RouteJobConsumable> items)
        {
            this.items = new List<RouteJobConsumable>(items);
            NotifyDataSetChanged();
        }
    }
}
