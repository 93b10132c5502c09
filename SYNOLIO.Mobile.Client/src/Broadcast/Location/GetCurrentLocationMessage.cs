/*
 * Asks for a single current location for an owner controller, delivered through
 * LocationDetermined, optionally waiting for a valid location.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class GetCurrentLocationMessage : BroadcastMessage
    {
        public IController Owner { get; private set; }
        /// <summary>
        /// The handler passes this straight into the GetCurrentLocationRequest.
        /// </summary>
        public bool WaitForValidLocation { get; private set; }
        public Action<SYNOLIO.Mobile.Client.Request.Location.Location> LocationDetermined { get; private set; }


        /// <summary>
        /// This constructor leaves WaitForValidLocation at its default of false.
        /// </summary>
        public GetCurrentLocationMessage(IController owner, Action<SYNOLIO.Mobile.Client.Request.Location.Location> locationDetermined)
        {
            Owner = owner;
            LocationDetermined = locationDetermined;
        }

        public GetCurrentLocationMessage(IController owner, bool waitForValidLocation, Action<SYNOLIO.Mobile.Client.Request.Location.Location> locationDetermined)
        {
            Owner = owner;
            WaitForValidLocation = waitForValidLocation;
            LocationDetermined = locationDetermined;
        }
    }
}
