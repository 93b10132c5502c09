/*
 * Route actors wrap three callbacks behind IRouteActor, and subclasses only choose which actions
 * route start and completion map to. The delegates are fixed in the constructor and never
 * replaced.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Vehicle
{
    /// <summary>
    /// Start and complete just invoke the supplied actions; a null action throws when called.
    /// </summary>
    public abstract class RouteActorBase : IRouteActor
    {
        private readonly Action startRouteAction;
        private readonly Action completeRouteAction;
        /// <summary>
        /// Optional, and only CompleteRouteAndIncompleteItems uses it.
        /// </summary>
        private readonly Action<CompleteRouteAndIncompleteItemsRequest> completeIncompleteItemsAction;
        protected RouteActorBase(Action startRouteAction, Action completeRouteAction, Action<CompleteRouteAndIncompleteItemsRequest> completeIncompleteItemsAction = null)
        {
            this.startRouteAction = startRouteAction;
            this.completeRouteAction = completeRouteAction;
            this.completeIncompleteItemsAction = completeIncompleteItemsAction;
        }

        public void StartRoute()
        {
            startRouteAction.Invoke();
        }

        public void CompleteRoute()
        {
            completeRouteAction.Invoke();
        }

        public void CompleteRouteAndIncompleteItems(CompleteRouteAndIncompleteItemsRequest request)
        {
            // Incomplete items are handled before the route is closed, and closing reuses the same
            // action as CompleteRoute. If no incomplete-items action was given, the call fails
            // before that completion step.
            completeIncompleteItemsAction.Invoke(request);
            completeRouteAction.Invoke();
        }
    }
}
