/*
 * Starts location tracking through the LocationService singleton with the given update interval in
 * milliseconds. The outcome is reported asynchronously through the started callback.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Android.Request.Location
{
    public class StartLocationServiceRequestAgent : RequestAgent<StartLocationServiceRequest>, IStartLocationServiceRequestAgent
    {
        public StartLocationServiceRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void StartLocationService(object owner, int checkLocationMilliseconds, Action<bool> locationServiceStartedCallback)
        {
            // Criteria and last-location age are not passed, so the service uses their null
            // defaults. For example, 1000 ms gives a 3000 ms freshness window.
            LocationService.Instance.StartLocationService(owner, checkLocationMilliseconds, locationServiceStartedCallback);
        }
    }
}
