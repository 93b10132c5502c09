/*
 * Input for filtering collection route work items: the items, the route and the active route
 * group.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route
{
    public class CollectionRouteFilterRequest
    {
        public IEnumerable<IWorkItemEntity> WorkItems { get; set; }

        public CollectionRouteEntity Route { get; set; }

        public RouteGroupEntity ActiveRouteGroup { get; set; }
    }
}
