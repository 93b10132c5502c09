/*
 * Backs a list in a charge selection dialog with route job charges. The constructor copies the
 * caller's list into a private List, so SetItems clears and refills that copy and leaves the
 * caller's list alone. GetView inflates a row when none is recycled, shows the charge name, and
 * shows an expected or collected label chosen by IsExpected. Item ids are plain positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    using View = global::Android.Views.View;
    public class AddRouteJobChargeDialogAdapter : BaseAdapter<RouteJobCharge>
    {
        protected List<RouteJobCharge> items;
        protected Activity context;

        public AddRouteJobChargeDialogAdapter(Activity context, IList<RouteJobCharge> routeJobCharges) : base()
        {
            this.context = context;
            // ToList makes a private copy, so SetItems can Clear and AddRange without touching the
            // caller's list; a null argument throws here in LINQ.
            this.items = routeJobCharges.ToList();
        }

        /// <summary>
        /// Ids are positions, so an id names a different charge after SetItems reorders or replaces
        /// the items.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override RouteJobCharge this[int position]
        {
            get
            {
                if (items != null)
                    return items[position];
                else return null;
            }
        }

        public override int Count
        {
            get
            {
                if (items != null)
                    return items.Count;
                else
                    return 0;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.list_item_select_charge_dialog, parent, false);

            var item = items[position];

            var chargeCodeTextView = convertView.FindViewById<TextView>(Resource.Id.addchargeCodeTextView);
            chargeCodeTextView.Text = item.Name;

            var chargeExpendedTextView = convertView.FindViewById<TextView>(Resource.Id.addchargeExpendedTextView);
            // The second text view is optional; a row layout without it still shows the name.
            if (chargeExpendedTextView != null)
            {
                if (item.IsExpected)
                    chargeExpendedTextView.Text = context.Resources.GetString(Resource.String.Option_Charge_Type_Expected);
                else
                    chargeExpendedTextView.Text = context.Resources.GetString(Resource.String.Option_Charge_Type_Collected);
            }
            return convertView;
        }

        public void SetItems(List<RouteJobCharge> items)
        {
            // Clearing and refilling in place keeps the same list object, so anything holding
            // this.items sees the new contents.
            this.items.Clear();
            this.items.AddRange(items);

            NotifyDataSetChanged();
        }
    }
}
