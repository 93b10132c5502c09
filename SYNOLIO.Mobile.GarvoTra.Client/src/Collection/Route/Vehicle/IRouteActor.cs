/*
 * Contract for starting a route and for completing it, either alone or together with its
 * incomplete items.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Vehicle
{
    public interface IRouteActor
    {
        void StartRoute();
        void CompleteRoute();
        void CompleteRouteAndIncompleteItems(CompleteRouteAndIncompleteItemsRequest request);
    }
}
