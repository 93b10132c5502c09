/*
 * Contract that turns incoming route items into work items, optionally attaching a signature to
 * the route visit.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Items
{
    public interface IIncomingRouteItemsProcessor
    {
        IList<IWorkItemEntity> Process(ProcessIncomingRouteItemsRequest request, bool attachSignatureToRouteVisit = false);
    }
}
