/*
 * Asks the platform agent to start turn-by-turn navigation to a destination. The destination, map
 * provider and vehicle are described by NavigationRequestOptions, which is also defined here. The
 * caller's callback goes both to the agent and to CompleteRequest. This class does not raise
 * RequestExecuted itself.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.Client.Request.Map
{
    public class NavigationRequest : Request<ITurnByTurnNavigationRequestAgent>
    {
        private readonly Action callback;
        private readonly NavigationRequestOptions options;

        public NavigationRequest(IBroadcastController broadcastController, NavigationRequestOptions options, IController owner, Action callback) : base(broadcastController, owner)
        {
            this.callback = callback;
            this.options = options;
        }

        public override void ExecuteRequest(ITurnByTurnNavigationRequestAgent agent)
        {
            try
            {
                agent.RequestNavigation(this.OwningView, options, this.callback);
            }
            catch (MapsException ex)
            {
                // Keeps maps-specific failures distinguishable by type. Any other exception is
                // wrapped in a generic one with the original as inner exception.
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not execute turn by turn navigation.", ex);
            }
        }

        public override void CompleteRequest()
        {
            callback?.Invoke();
        }
    }

    /// <summary>
    /// A plain settings bag with no validation. The destination can be given as coordinates, whose
    /// nullable parts may each be absent, or as an address and postcode, and any combination may
    /// reach the agent.
    /// </summary>
    public class NavigationRequestOptions
    {
        public double? DestinationLatitude { get; set; }

        public double? DestinationLongitude { get; set; }

        public string DestinationAddress { get; set; }

        public string DestinationPostcode { get; set; }

        /// <summary>
        /// Which navigation provider the agent should use.
        /// </summary>
        public TurnByTurnMapProvider MapProvider { get; set; }

        public SYNOLIO.Mobile.Entity.BaseVehicleEntity Vehicle { get; set; }
    }
}
