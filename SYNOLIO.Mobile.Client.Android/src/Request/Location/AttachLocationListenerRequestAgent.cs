/*
 * Passes a listener registration from the shared request layer to the process-wide LocationService
 * singleton. The callback object is the key for later detaching and replacing. A failure is
 * reported on the broadcast channel and then handed back to the caller.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Android.Request.Location
{
    public class AttachLocationListenerRequestAgent : RequestAgent<AttachLocationListenerRequest>, IAttachLocationListenerRequestAgent
    {
        public AttachLocationListenerRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager) { }

        public void AttachLocationListener(object owner, bool onlyValidLocations, Action<SYNOLIO.Mobile.Client.Request.Location.Location> onLocationChangedCallback, Action onAttachedCallback)
        {
            try
            {
                // A null onLocationChangedCallback makes the service's dictionary lookup throw
                // ArgumentNullException, which ends up in the catch below. If the service was
                // never started, the call returns without registering anything.
                LocationService.Instance.AttachLocationListener(owner, onlyValidLocations, onLocationChangedCallback, onAttachedCallback);
            }
            catch (Exception exception)
            {
                // Two notifications go out before the exception reaches the caller: a text line
                // first, then one carrying the exception and the method name.
                this.BroadcastController.BroadcastMessage(new NotificationMessage("Android AttachLocationListenerRequestAgent failed to attach a location listener, exception to follow."));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(exception, nameof(AttachLocationListener)));
                throw exception;
            }
        }
    }
}
