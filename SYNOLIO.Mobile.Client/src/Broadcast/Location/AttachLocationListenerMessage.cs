/*
 * Carries what is needed to attach a location listener: the owning controller, a location-changed
 * callback, a callback for when attaching completes, and whether only valid locations should be
 * passed on.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class AttachLocationListenerMessage : BroadcastMessage
    {
        public IController Owner { get; private set; }
        /// <summary>
        /// The handler forwards this flag unchanged to the attach request; neither this message nor
        /// its handler applies the filtering.
        /// </summary>
        public bool OnlyCallbackValidLocations { get; private set; }
        public Action<SYNOLIO.Mobile.Client.Request.Location.Location> OnLocationChanged { get; private set; }
        public Action OnAttached { get; private set; }


        /// <summary>
        /// This shorter form sets OnlyCallbackValidLocations to true.
        /// </summary>
        public AttachLocationListenerMessage(IController owner, Action<SYNOLIO.Mobile.Client.Request.Location.Location> onLocationChanged, Action onAttached) : this(owner, true, onLocationChanged, onAttached)
        {
        }

        public AttachLocationListenerMessage(IController owner, bool onlyCallbackValidLocations, Action<SYNOLIO.Mobile.Client.Request.Location.Location> onLocationChanged, Action onAttached)
        {
            Owner = owner;
            OnlyCallbackValidLocations = onlyCallbackValidLocations;
            OnLocationChanged = onLocationChanged;
            OnAttached = onAttached;
        }
    }
}
