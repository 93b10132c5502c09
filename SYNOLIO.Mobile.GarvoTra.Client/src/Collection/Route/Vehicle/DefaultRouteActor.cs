/*
 * A RouteActorBase that passes its start-route, complete-route and optional incomplete-items
 * callbacks unchanged to the base, adding no behaviour.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Vehicle
{
    public class DefaultRouteActor:RouteActorBase
    {
        public DefaultRouteActor(Action startRouteAction, Action completeRouteAction, Action<CompleteRouteAndIncompleteItemsRequest> completeIncompleteItemsAction = null) : base(startRouteAction, completeRouteAction, completeIncompleteItemsAction)
        {
        }
    }
}
