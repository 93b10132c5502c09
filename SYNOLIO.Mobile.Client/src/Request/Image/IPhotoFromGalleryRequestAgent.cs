/*
 * Picks a gallery photo, optionally saving it into a given PhotoFile; the PhotoFile passed to the
 * callback may be null.
 */
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.Client.Request.Image
{
    public interface IPhotoFromGalleryRequestAgent : IRequestAgent<PhotoFromGalleryRequest>
    {
        void GetPhoto(object sender, PhotoFile? saveToFile, Action<PhotoFile?> callback);
    }
}
