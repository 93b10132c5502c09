/*
 * Reuses the base gallery controller for route items and also handles the view's Done event once a
 * view is attached.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class RouteItemImageGalleryController : BaseItemImageGalleryController<IRouteItemImageGalleryView>
    {
        public RouteItemImageGalleryController(IBroadcastController broadcastController, IToaster toaster, ISystemConfigurationProvider systemConfigurationProvider) : base(broadcastController, toaster, systemConfigurationProvider)
        {
        }

        public override void AttachView(IRouteItemImageGalleryView viewType)
        {
            base.AttachView(viewType);
            // Each AttachView call adds another subscription, so attaching the same view twice
            // makes OnDone run twice for every Done event.
            viewType.Done += OnDone;
        }
    }
}
