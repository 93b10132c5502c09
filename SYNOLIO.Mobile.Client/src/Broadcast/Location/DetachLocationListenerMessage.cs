/*
 * Carries the owner, the location-changed callback to remove, and a callback that runs once
 * detaching completes.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class DetachLocationListenerMessage : BroadcastMessage
    {
        public IController Owner { get; private set; }
        public bool OnlyCallbackValidLocations { get; private set; }
        public Action<SYNOLIO.Mobile.Client.Request.Location.Location> OnLocationChanged { get; private set; }
        public Action OnDetached { get; private set; }


        /// <summary>
        /// The handler forwards Owner, OnLocationChanged and OnDetached to the detach request.
        /// </summary>
        public DetachLocationListenerMessage(IController owner, Action<SYNOLIO.Mobile.Client.Request.Location.Location> onLocationChanged, Action onDetached)
        {
            Owner = owner;
            OnLocationChanged = onLocationChanged;
            OnDetached = onDetached;
        }
    }
}
