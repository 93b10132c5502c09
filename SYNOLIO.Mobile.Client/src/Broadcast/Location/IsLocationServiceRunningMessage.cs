/*
 * Asks whether the location service is running; the answer is delivered to IsRunningDetermined for
 * the given owner controller.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class IsLocationServiceRunningMessage : BroadcastMessage
    {
        public IController Owner { get; private set; }
        public Action<bool> IsRunningDetermined { get; private set; }


        public IsLocationServiceRunningMessage(IController owner, Action<bool> isRunningDetermined)
        {
            Owner = owner;
            IsRunningDetermined = isRunningDetermined;
        }
    }
}
