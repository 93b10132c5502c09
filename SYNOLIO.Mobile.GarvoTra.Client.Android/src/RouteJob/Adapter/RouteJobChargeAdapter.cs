/*
 * Configures the shared item adapter for route job charges: the charge row layout, its view ids
 * and position tag, and the charge name with its actual quantity, which shows blank when unset.
 */
using Android.Content;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    public class RouteJobChargeAdapter : RouteJobItemAdapter<RouteJobCharge>
    {
        public RouteJobChargeAdapter(Context context)
            : base(context, Resource.Layout.row_routejobcharge, Resource.Id.rjChargeNameTextView, Resource.Id.rjChargeQuantityTextView, Resource.Id.btnClearRjCharges, Resource.Id.tag_array_element_position, item => item.Name, item => item.ActualQuantity?.ToString())
        {
        }
    }
}
