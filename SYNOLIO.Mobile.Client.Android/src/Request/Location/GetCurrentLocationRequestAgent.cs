/*
 * Asks the LocationService singleton for its latest fix on behalf of the shared request layer. The
 * result arrives only through locationGainedCallback, which may run later when waiting for a valid
 * fix. Failures are broadcast and then thrown back to the caller.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Android.Request.Location
{
    public class GetCurrentLocationRequestAgent : RequestAgent<GetCurrentLocationRequest>, IGetCurrentLocationRequestAgent
    {
        public GetCurrentLocationRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager) { }

        public void GetCurrentLocation(object owner, bool waitForValidLocation, Action<SYNOLIO.Mobile.Client.Request.Location.Location> locationGainedCallback)
        {
            try
            {
                // With waitForValidLocation true and no fresh fix, this returns at once and the
                // callback runs only when the next update arrives.
                LocationService.Instance.GetCurrentLocation(owner, waitForValidLocation, locationGainedCallback);
            }
            catch (Exception exception)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage("Android GetCurrentLocationRequestAgent failed to obtain a location, exception to follow."));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(exception, nameof(GetCurrentLocation)));
                throw exception;
            }
        }
    }
}
