/*
 * View contract for a gallery of image thumbnails, whose callbacks name the ImageFile to enlarge
 * or delete.
 */
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.Client.View
{
    public interface IImageGalleryView : IView
    {
        Action<ImageFile> EnlargeImage { get; set; }
        Action<ImageFile> DeleteImage { get; set; }
        void SetImageThumbnails(IList<ImageFile> thumbnails);
    }
}
