/*
 * A RouteActorBase whose start and end callbacks are vehicle-check actions, passed unchanged to
 * the base with the optional incomplete-items callback.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Vehicle
{
    public class VehicleChecksRouteActor:RouteActorBase
    {
        public VehicleChecksRouteActor(Action startVehicleCheck,Action endVehicleCheck, Action<CompleteRouteAndIncompleteItemsRequest> completeIncompleteItems = null):base(startVehicleCheck,endVehicleCheck, completeIncompleteItems)
        {
        }
    }
}
