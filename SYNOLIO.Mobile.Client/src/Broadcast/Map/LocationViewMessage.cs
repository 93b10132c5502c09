/*
 * Carries a request to show a location view for an owner controller, with navigation options and a
 * callback that runs when the request is fulfilled.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Map;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Map
{
    public class LocationViewMessage : BroadcastMessage
    {
        public IController Owner { get; private set; }
        public Type OwnerType { get; private set; }
        public int OwnerId { get; private set; }
        public Action RequestFulfilled { get; private set; }

        /// <summary>
        /// This is publicly settable, so the options can be replaced after construction and before
        /// the message is handled.
        /// </summary>
        public NavigationRequestOptions NavigationRequestOptions { get; set; }


        public LocationViewMessage(IController owner, Type ownerType, int ownerId, NavigationRequestOptions navigationRequestOptions, Action requestFulfilled)
        {
            Owner = owner;
            OwnerType = ownerType;
            OwnerId = ownerId;
            RequestFulfilled = requestFulfilled;
            NavigationRequestOptions = navigationRequestOptions;
        }

        /// <summary>
        /// This constructor leaves OwnerType null and OwnerId zero; the handler branches on whether
        /// OwnerType is null.
        /// </summary>
        public LocationViewMessage(IController owner, NavigationRequestOptions navigationRequestOptions, Action requestFulfilled)
        {
            Owner = owner;
            RequestFulfilled = requestFulfilled;
            NavigationRequestOptions = navigationRequestOptions;
        }
    }
}
