/*
 * Contract that sets an ImageView's icon and builds a content description string for a route item.
 */
using Android.Widget;

using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.Providers;

public interface IRouteItemResourceProvider
{
    void SetWorkItemIcon(ImageView imageView, IRouteItemEntity routeItem);
    string GetContentDescription(IRouteItemEntity routeItem);
}
