/*
 * Carries a turn-by-turn navigation request for an owner controller: navigation options, an
 * optional callback that runs when the request is fulfilled, and optionally the owner's type and
 * id.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Map;

namespace SYNOLIO.Mobile.Client.Broadcast.Map
{
    public class TurnByTurnNavigationMessage : BroadcastMessage
    {
        public IController Owner { get; private set; }
        public Type OwnerType { get; private set; }
        public int OwnerId { get; private set; }
        public Action RequestFulfilled { get; private set; }


        /// <summary>
        /// This is settable after construction, so the options can change until the handler reads
        /// them.
        /// </summary>
        public NavigationRequestOptions NavigationRequestOptions { get; set; }


        public TurnByTurnNavigationMessage(IController owner, Type ownerType, int ownerId, NavigationRequestOptions navigationRequestOptions, Action requestFulfilled = null)
        {
            Owner = owner;
            OwnerType = ownerType;
            OwnerId = ownerId;
            RequestFulfilled = requestFulfilled;
            NavigationRequestOptions = navigationRequestOptions;
        }

        /// <summary>
        /// This constructor leaves OwnerType null and OwnerId zero, and unlike the longer
        /// constructor its callback argument has no default.
        /// </summary>
        public TurnByTurnNavigationMessage(IController owner, NavigationRequestOptions navigationRequestOptions, Action requestFulfilled)
        {
            Owner = owner;
            RequestFulfilled = requestFulfilled;
            NavigationRequestOptions = navigationRequestOptions;
        }
    }
}
