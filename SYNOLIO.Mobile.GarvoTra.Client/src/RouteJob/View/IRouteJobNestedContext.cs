/*
 * Combines the disposal and service contexts into one interface without adding members.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobNestedContext : IRouteJobDisposalContext, IRouteJobServiceContext
    {
    }
}
