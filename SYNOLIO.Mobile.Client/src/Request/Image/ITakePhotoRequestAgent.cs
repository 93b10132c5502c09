/*
 * Captures a photo into a required PhotoFile, with optional text overlays and a capture quality;
 * the PhotoFile passed to the callback may be null.
 */
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.Client.Request.Image
{
    public interface ITakePhotoRequestAgent : IRequestAgent<TakePhotoRequest>
    {
        void TakePhoto(object sender, PhotoFile saveToFile, IList<string>? textOverlays, Action<PhotoFile?> callback, TakePhotoRequest.CameraCaptureQuality cameraCaptureQuality);
    }
}
