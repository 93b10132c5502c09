/*
 * Displays a single image; AttachView subscribes to no view events, so this controller handles no
 * user actions.
 */
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.Client.Controller
{
    public class ImageViewerController : Controller<IImageViewerView>
    {
        public ImageViewerController(SYNOLIO.Broadcast.IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        public override void AttachView(IImageViewerView viewType)
        {
        }
    }
}
