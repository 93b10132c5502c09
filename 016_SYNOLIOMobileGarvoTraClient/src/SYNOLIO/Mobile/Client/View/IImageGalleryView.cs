using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.View
{
    public interface IImageGalleryView : IView
    {
        Action<ImageFile> EnlargeImage { get; set; }
        Action<ImageFile> DeleteImage { get; set; }
        void SetImageThumbnails(IList<ImageFile> thumbnails);
    }
}
