/*
 * Asks for the current speed for an owner controller; the result is passed to SpeedDetermined as a
 * nullable double, and ValidLocationAge is forwarded to the speed request.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class GetCurrentSpeedMessage : BroadcastMessage
    {
        public IController Owner { get; private set; }
        public int ValidLocationAge { get; private set; }
        public Action<double?> SpeedDetermined { get; private set; }


        public GetCurrentSpeedMessage(IController owner, int validLocationAge, Action<double?> speedDetermined)
        {
            Owner = owner;
            ValidLocationAge = validLocationAge;
            SpeedDetermined = speedDetermined;
        }
    }
}
