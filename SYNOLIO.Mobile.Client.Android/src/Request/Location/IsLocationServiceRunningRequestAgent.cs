/*
 * Forwards the running-state query to the LocationService singleton, which answers synchronously
 * from its flag. The flag turns true only after the update registration has completed. No
 * exception handling is added here.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Android.Request.Location
{
    public class IsLocationServiceRunningRequestAgent : RequestAgent<IsLocationServiceRunningRequest>, IIsLocationServiceRunningRequestAgent
    {
        public IsLocationServiceRunningRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager) { }

        public void IsLocationServiceRunning(object owner, Action<bool> isLocationServiceRunningCallback)
        {
            LocationService.Instance.IsLocationServiceRunning(owner, isLocationServiceRunningCallback);
        }
    }
}
