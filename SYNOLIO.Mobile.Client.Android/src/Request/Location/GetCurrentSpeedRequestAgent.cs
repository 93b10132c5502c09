/*
 * Gets the speed of the latest fix from the LocationService singleton, using validLocationAge in
 * milliseconds as the maximum age. Any exception is broadcast and then thrown back to the caller.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Android.Request.Location
{
    public class GetCurrentSpeedRequestAgent : RequestAgent<GetCurrentSpeedRequest>, IGetCurrentSpeedRequestAgent
    {
        public GetCurrentSpeedRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager) { }

        public void GetCurrentSpeed(object owner, int validLocationAge, Action<double?> speedGainedCallback)
        {
            try
            {
                LocationService.Instance.GetCurrentSpeed(owner, validLocationAge, speedGainedCallback);
            }
            catch (Exception exception)
            {
                // Unlike the sibling agents, this sends a single notification that carries both
                // the text and the exception.
                this.BroadcastController.BroadcastMessage(new NotificationMessage("Android GetCurrentSpeedRequestAgent failed to obtain a speed, exception to follow.", exception));
                throw exception;
            }
        }
    }
}
