/*
 * Android route-job view for brokerage collection jobs: it keeps all RouteJobView behaviour and
 * only supplies a RouteJobBrokerageCollectionFragment as its details fragment.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob
{
    public class RouteJobBrokerageCollectionView : RouteJobView, IRouteJobBrokerageCollectionView
    {
        protected override RouteJobDetailsFragment CreateRouteJobDetailsFragment()
        {
            return new RouteJobBrokerageCollectionFragment();
        }
    }
}
