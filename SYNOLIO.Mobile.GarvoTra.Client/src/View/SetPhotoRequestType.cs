/*
 * Tells IPhotoGalleryView.SetPhotos whether photos follow a capture, a deletion or a load.
 */
using SYNOLIO.Mobile.Client.IO;
using PhotoFile = SYNOLIO.Mobile.Client.IO.ImageFile;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public enum SetPhotoRequestType
    {
        /// <summary>
        /// Values start at 1, so a default 0 names no member.
        /// </summary>
        Capture = 1,
        Delete = 2,
        Load = 3
    }
}
