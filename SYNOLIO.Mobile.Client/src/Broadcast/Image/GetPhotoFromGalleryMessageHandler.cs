/*
 * Turns a GetPhotoFromGalleryMessage into a PhotoFromGalleryRequest placed with the request
 * manager for IPhotoFromGalleryRequestAgent, and passes the broadcast controller along.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Image;

namespace SYNOLIO.Mobile.Client.Broadcast.Image
{
    public class GetPhotoFromGalleryMessageHandler : BroadcastMessageHandler<GetPhotoFromGalleryMessage>
    {
        private readonly IRequestManager requestManager;

        public GetPhotoFromGalleryMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }

        public override void HandleBroadcastMessage(GetPhotoFromGalleryMessage message)
        {
            // A set OwnerType selects the PhotoFile request with owner type and id; otherwise the
            // byte request is placed, and the other callback is not passed.
            if (message.OwnerType != null)
            {
                this.requestManager.PlaceRequest<IPhotoFromGalleryRequestAgent>(new PhotoFromGalleryRequest(this.BroadcastController, message.Owner, message.OwnerType, message.OwnerId, message.PhotoFileTaken));
            }
            else
            {
                this.requestManager.PlaceRequest<IPhotoFromGalleryRequestAgent>(new PhotoFromGalleryRequest(this.BroadcastController, message.Owner, message.PhotoBytesTaken));
                
            }
           
        }
    }
}
