using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    using View = global::Android.Views.View;
    /// <summary>
    /// Lists the job's recorded charges with their actual quantity; each clear button carries its row
    /// position and sends its clicks to the hosting context.
    /// </summary>
    public class RouteJobChargeAdapter : BaseAdapter<RouteJobCharge>
    {
        private List<RouteJobCharge> items = new List<RouteJobCharge>();

        protected Context context;

        public bool IsReadOnly { get; set; }

        public RouteJobChargeAdapter(Context context) : base()
        {
            this.context = context;
        }

        public override RouteJobCharge this[int position] => items[position];

        public override int Count => items.Count;

        public override long GetItemId(int position) => items[position].GetId();

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.row_routejobcharge, null);
            }

            var item = items[position];
            convertView.FindViewById<TextView>(Resource.Id.rjChargeNameTextView).Text = item.Name;
            convertView.FindViewById<TextView>(Resource.Id.rjChargeQuantityTextView).Text = item.ActualQuantity?.ToString();

            var clearButton = convertView.FindViewById<Button>(Resource.Id.btnClearRjCharges);
            clearButton.Enabled = !IsReadOnly;
            clearButton.SetTag(Resource.Id.tag_array_element_position, position);
            clearButton.SetOnClickListener((View.IOnClickListener)context);

            return convertView;
        }

        public void SetItems(List<RouteJobCharge> items)
        {
            this.items = new List<RouteJobCharge>(items);
            NotifyDataSetChanged();
        }
    }
}
