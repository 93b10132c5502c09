/*
 * Turns a TakePhotoMessage into a TakePhotoRequest placed with the request manager for
 * ITakePhotoRequestAgent, passing along the broadcast controller, the overlays and the quality.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Image;

namespace SYNOLIO.Mobile.Client.Broadcast.Image
{
    public class TakePhotoMessageHandler : BroadcastMessageHandler<TakePhotoMessage>
    {
        private readonly IRequestManager requestManager;

        public TakePhotoMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }
        public override void HandleBroadcastMessage(TakePhotoMessage message)
        {
            // Writes the default back into the message, so Quality.Value below cannot throw and
            // the caller sees Normal afterwards.
            if (!message.Quality.HasValue)
                message.Quality = SYNOLIO.Mobile.Client.Request.Image.TakePhotoRequest.CameraCaptureQuality.Normal;

            // A set OwnerType selects the PhotoFile request with owner type and id; otherwise the
            // byte request is placed with PhotoBytesTaken.
            if (message.OwnerType != null)
            {
                this.requestManager.PlaceRequest<ITakePhotoRequestAgent>(new TakePhotoRequest(this.BroadcastController, message.Owner, message.OwnerType, message.OwnerId, message.TextOverlays, message.Quality.Value, message.PhotoFileTaken));
            }
            else
            {
                this.requestManager.PlaceRequest<ITakePhotoRequestAgent>(new TakePhotoRequest(this.BroadcastController, message.Owner, message.TextOverlays, message.Quality.Value, message.PhotoBytesTaken));
            }
        }
    }
}
