/*
 * Binds route items to rows of a reject list, showing each item's position number and customer
 * site name. Route visits also show a quantity and an address. Row ids come from the items'
 * RouteItemId rather than their position.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	public class RouteItemsRejectListAdapter : BaseAdapter<IRouteItemEntity>
    {
        private IList<IRouteItemEntity> items;
        protected Context context;

        public RouteItemsRejectListAdapter(Context context, IList<IRouteItemEntity> items)
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// Empties the current list before adopting refreshedItems, so a caller still holding the
        /// old list sees it cleared. The view is not notified here.
        /// </summary>
        public void SetItems(IList<IRouteItemEntity> refreshedItems)
        {
            items.Clear();
            items = refreshedItems;
        }

        public override long GetItemId(int position)
        {
            return items[position].RouteItemId;
        }

        /// <summary>
        /// Returns -1 when the item is absent.
        /// </summary>
        public int GetItemPosition(IRouteItemEntity item)
        {
            return items.IndexOf(item);
        }

        public override IRouteItemEntity this[int position] { get { return items[position]; } }
        public override int Count => items.Count;

        public override global::Android.Views.View GetView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = global::Android.Views.LayoutInflater.From(this.context).Inflate(Resource.Layout.ItemRouteVisitsReject, parent, false);
            }

            // Past the end, the row is returned as it is without being rebound.
            if (this.items.Count <= position)
            {
                return convertView;
            }

            var item = this.items[position];
            var textView = convertView.FindViewById<global::Android.Widget.TextView>(Resource.Id.IRejecttvPosition);
            // A Position of 4 shows as "#4".
            textView.Text = "#" + item.Position;

			var otherView = convertView.FindViewById<global::Android.Widget.TextView>(Resource.Id.IRejecttxCustomerSiteName);
			otherView.Text = item.CustomerSiteName;

            // Only route visits fill the quantity and address fields; for other item types a
            // recycled row has them cleared.
            if (item.WorkItemType == WorkItemType.RouteVisit)
            {
				// Relies on every RouteVisit item being a RouteVisitEntity; the as-cast gives null
				// otherwise.
				var routeView = item as RouteVisitEntity;

				var visitView = convertView.FindViewById<global::Android.Widget.TextView>(Resource.Id.IRejecttvQuantity);
				// Example: a planned quantity of 2 with container description C and material M
				// reads "2 * C (M)".
				visitView.Text = string.Format("{0} * {1} ({2})", routeView.PlannedQuantity, routeView.ContainerTypeDescription, routeView.MaterialDescription);

				var tvAddress = convertView.FindViewById<global::Android.Widget.TextView>(Resource.Id.IRejecttvAddressBlockLines);
				tvAddress.Text = routeView.AddressBlockOne;
			}
			else
			{
				convertView.FindViewById<global::Android.Widget.TextView>(Resource.Id.IRejecttvQuantity).Text = string.Empty;
				convertView.FindViewById<global::Android.Widget.TextView>(Resource.Id.IRejecttvAddressBlockLines).Text = string.Empty;
			}

            return convertView;
        }
    }
}
