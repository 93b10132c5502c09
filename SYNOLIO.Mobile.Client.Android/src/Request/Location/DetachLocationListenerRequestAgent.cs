/*
 * Removes a listener registration from the LocationService singleton. The listener is matched by
 * the same callback delegate that was attached. A failure is reported through the broadcast
 * controller and then passed on to the caller.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Android.Request.Location
{
    public class DetachLocationListenerRequestAgent : RequestAgent<DetachLocationListenerRequest>, IDetachLocationListenerRequestAgent
    {
        public DetachLocationListenerRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager) { }

        public void DetachLocationListener(object owner, Action<SYNOLIO.Mobile.Client.Request.Location.Location> onLocationChangedCallback, Action onDetachedCallback)
        {
            try
            {
                // Detaching a callback that was never attached, or detaching while the service is
                // not started, leaves the service unchanged and raises nothing.
                LocationService.Instance.DetachLocationListener(owner, onLocationChangedCallback, onDetachedCallback);
            }
            catch (Exception exception)
            {
                // The text notification comes first and the exception notification second, so the
                // two read in order. Then the exception propagates.
                this.BroadcastController.BroadcastMessage(new NotificationMessage("Android DetachLocationListenerRequestAgent failed to detach a location listener, exception to follow."));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(exception, "DetachLocationListener"));
                throw exception;
            }
        }
    }
}
