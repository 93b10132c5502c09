/*
 * Request to complete a collection route and its incomplete items; the route is fixed at
 * construction, while immediate save-and-post and the reason are optional.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Vehicle
{
    public class CompleteRouteAndIncompleteItemsRequest
    {
        public CompleteRouteAndIncompleteItemsRequest(CollectionRouteEntity route)
        {
            Route = route;
        }

        public CollectionRouteEntity Route { get; private set; }

        public bool SaveAndPostImmediately { get; set; }

        public ReasonEntity ReasonSet { get; set; }
    }
}
