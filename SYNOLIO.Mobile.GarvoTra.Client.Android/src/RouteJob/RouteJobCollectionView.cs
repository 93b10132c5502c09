/*
 * Route-job view for plain collection jobs: it inherits everything from RouteJobView and overrides
 * only the factory, so the details area shows a RouteJobCollectionFragment.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob
{
    public class RouteJobCollectionView : RouteJobView, IRouteJobCollectionView
    {
        protected override RouteJobDetailsFragment CreateRouteJobDetailsFragment()
        {
            return new RouteJobCollectionFragment();
        }
    }
}
