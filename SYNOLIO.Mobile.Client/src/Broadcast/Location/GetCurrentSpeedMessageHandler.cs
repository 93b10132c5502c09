/*
 * Places a GetCurrentSpeedRequest with the request manager under the speed agent interface. The
 * request is built from the message's owner, ValidLocationAge and SpeedDetermined callback, plus
 * the BroadcastController.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class GetCurrentSpeedMessageHandler : BroadcastMessageHandler<GetCurrentSpeedMessage>
    {
        private readonly IRequestManager requestManager;

        public GetCurrentSpeedMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }


        public override void HandleBroadcastMessage(GetCurrentSpeedMessage message)
        {
            requestManager.PlaceRequest<IGetCurrentSpeedRequestAgent>(new GetCurrentSpeedRequest(BroadcastController, message.Owner, message.ValidLocationAge, message.SpeedDetermined));
        }
    }
}
