/*
 * Activity for material sale route jobs, differing from its base only in the details fragment it
 * creates.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob
{
    public class RouteJobMaterialSaleView : RouteJobView, IRouteJobMaterialSaleView
    {        
        protected override RouteJobDetailsFragment CreateRouteJobDetailsFragment()
        {
            return new RouteJobMaterialSaleFragment();
        }
    }
}
