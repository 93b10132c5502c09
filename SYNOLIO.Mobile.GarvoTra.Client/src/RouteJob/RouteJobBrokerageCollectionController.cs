/*
 * Specializes the generic route job controller for the brokerage collection view and adds no
 * fields or methods of its own. All nine injected services go unchanged to the base constructor.
 */
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob
{
    public class RouteJobBrokerageCollectionController : RouteJobController<IRouteJobBrokerageCollectionView>
    {
        /// <summary>
        /// Arguments are forwarded positionally in the base constructor's order, so any change to
        /// the base signature has to be mirrored here.
        /// </summary>
        public RouteJobBrokerageCollectionController(IBroadcastController broadcastController, IApplicationManager applicationManager, IMobileConfiguration mobileConfiguration,
            IBluetoothConfiguration bluetoothConfiguration, ITagReadHelper tagReadHelper, IAsyncBroadcaster asyncBroadcaster, ISystemConfigurationProvider systemConfigurationProvider, IToaster toaster, 
            ISettingsService settingsService)
            : base(broadcastController, applicationManager, mobileConfiguration, bluetoothConfiguration, tagReadHelper, asyncBroadcaster, systemConfigurationProvider, toaster, settingsService)
        {
        }
    }
}
