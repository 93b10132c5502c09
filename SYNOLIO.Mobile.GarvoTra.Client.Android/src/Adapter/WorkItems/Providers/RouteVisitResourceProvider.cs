/*
 * Supplies one fixed municipal icon and its content description for route visits, whatever item is
 * passed in, so no entity cast is needed.
 */
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.Providers;

public class RouteVisitResourceProvider : IRouteItemResourceProvider
{
    public string GetContentDescription(IRouteItemEntity routeItem)
    {
        return "ic_route_item_municipal";
    }

    public void SetWorkItemIcon(ImageView imageView, IRouteItemEntity routeItem)
    {
        imageView.SetImageResource(Resource.Drawable.ic_route_item_municipal);
    }
}
