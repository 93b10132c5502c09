/*
 * Contract for a service that turns a route filter request into a filter result.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route
{
    public interface ICollectionRouteFilterService
    {
        CollectionRouteFilterResult Filter(CollectionRouteFilterRequest request);
    }
}
