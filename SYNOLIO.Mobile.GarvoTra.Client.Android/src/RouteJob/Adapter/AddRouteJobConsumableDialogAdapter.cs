/*
 * Backs a list in a consumable selection dialog with route job consumables. Unlike the charge
 * adapter, it keeps a reference to the caller's list instead of a copy, so Count and GetView read
 * whatever that list holds at the time. Each row shows the consumable name and, when the layout
 * has the field, an expected or collected label. The label reuses the charge type strings.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.App;
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    using View = global::Android.Views.View;
    public class AddRouteJobConsumableDialogAdapter : BaseAdapter<RouteJobConsumable>
    {
        protected IList<RouteJobConsumable> items;
        protected Activity context;

        public AddRouteJobConsumableDialogAdapter(Activity context, IList<RouteJobConsumable> routeJobConsumable)
        {
            this.context = context;
            // The caller's list is stored as is; changes made to it later show up once the list
            // view redraws.
            items = routeJobConsumable;
        }

        /// <summary>
        /// Ids are positions, not entity ids.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override RouteJobConsumable this[int position]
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
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.list_item_select_consumable_dialog, parent, false);

            var item = items[position];

            var consumableCodeTextView = convertView.FindViewById<TextView>(Resource.Id.addconsumableCodeTextView);
            consumableCodeTextView.Text = item.Name;

            // The label view may be missing from the layout, so it is null-checked; the name view
            // is not.
            var consumableExpendedTextView = convertView.FindViewById<TextView>(Resource.Id.addconsumableExpendedTextView);
            if (consumableExpendedTextView != null)
            {
                if (item.IsExpected)
                    consumableExpendedTextView.Text = context.Resources.GetString(Resource.String.Option_Charge_Type_Expected);
                else
                    consumableExpendedTextView.Text = context.Resources.GetString(Resource.String.Option_Charge_Type_Collected);
            }
            return convertView;
        }
    }
}
