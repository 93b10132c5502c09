/*
 * Configures the shared item adapter for consumables with their own row layout, view ids and
 * position tag key. A consumable without an actual quantity shows an empty quantity field.
 */
using Android.Content;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    public class RouteJobConsumableAdapter : RouteJobItemAdapter<RouteJobConsumable>
    {
        public RouteJobConsumableAdapter(Context context)
            : base(context, Resource.Layout.row_routejobconsumable, Resource.Id.rjConsumableNameTextView, Resource.Id.rjConsumableQuantityTextView, Resource.Id.btnClearConsumables, Resource.Id.RouteJobConsumable_Key_Position, item => item.Name, item => item.ActualQuantity?.ToString())
        {
        }
    }
}
