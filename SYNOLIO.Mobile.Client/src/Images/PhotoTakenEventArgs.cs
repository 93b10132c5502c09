/*
 * Declares the handler delegate for image gallery item deletion events.
 */
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.Client.Images
{
    public delegate void ImageGalleryItemDeletedEventHandler(object sender,
        ImageGalleryItemDeletedEventArgs e);
}
