/*
 * Forwards the hardware check to the LocationService singleton, which grades the device's location
 * settings. The owner must be an Android Activity for that check to run. The callback receives a
 * TestResultEnum and a newline-separated detail text.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;
using SYNOLIO.Mobile.Entity;


namespace SYNOLIO.Mobile.Client.Android.Request.Location
{
    public class LocationAvailableRequestAgent : RequestAgent<LocationAvailableRequest>, ILocationAvailableRequestAgent
    {
        public LocationAvailableRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager) { }

        public void IsLocationAvailable(object owner, Action<TestResultEnum, string> callback)
        {
            LocationService.Instance.IsLocationHardwareEnabled(owner, callback);
        }
    }
}
