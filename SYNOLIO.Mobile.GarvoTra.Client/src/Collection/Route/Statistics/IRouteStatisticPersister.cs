/*
 * Contract for loading and saving route statistics as a single object.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Statistics
{
    public interface IRouteStatisticPersister
    {
        RouteStatistics LoadStatistics();
        void SaveStatistics(RouteStatistics stats);
    }
}
