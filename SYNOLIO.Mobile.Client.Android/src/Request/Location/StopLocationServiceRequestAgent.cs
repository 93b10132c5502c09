/*
 * Stops location tracking through the LocationService singleton. The callback gets false at once
 * when the service is not running. Otherwise it gets true or false after the provider removal
 * finishes, and the stop also clears queued location requests.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Android.Request.Location
{
    public class StopLocationServiceRequestAgent : RequestAgent<StopLocationServiceRequest>, IStopLocationServiceRequestAgent
    {
        public StopLocationServiceRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void StopLocationService(object owner, Action<bool> locationServiceStoppedCallback)
        {
            LocationService.Instance.StopLocationService(owner, locationServiceStoppedCallback);
        }
    }
}
