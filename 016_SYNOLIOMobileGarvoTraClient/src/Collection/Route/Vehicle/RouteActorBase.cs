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
        protected RouteActorBase(Action startRouteAction, Action completeRouteAction)
        {
            this.startRouteAction = startRouteAction;
            this.completeRouteAction = completeRouteAction;
        }

        public void StartRoute()
        {
            startRouteAction.Invoke();
        }

        public void CompleteRoute()
        {
            completeRouteAction.Invoke();
        }
    }
}
