/*
 * Activity for transfer route jobs, differing from its base only in the details fragment it
 * creates.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob
{
    public class RouteJobTransferView : RouteJobView, IRouteJobTransferView
    {               
        protected override RouteJobDetailsFragment CreateRouteJobDetailsFragment()
        {
            return new RouteJobTransferFragment();
        }
    }
}
