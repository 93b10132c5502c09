/*
 * Specializes the generic route job controller for the collection view. Apart from its name and
 * view interface it matches the brokerage collection controller, and it forwards every injected
 * service to the base constructor.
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
    public class RouteJobCollectionController : RouteJobController<IRouteJobCollectionView>
    {
        /// <summary>
        /// Arguments pass through positionally, so adding a dependency means changing this
        /// signature and the base call together.
        /// </summary>
        public RouteJobCollectionController(IBroadcastController broadcastController, IApplicationManager applicationManager, IMobileConfiguration mobileConfiguration,
            IBluetoothConfiguration bluetoothConfiguration, ITagReadHelper tagReadHelper, IAsyncBroadcaster asyncBroadcaster, ISystemConfigurationProvider systemConfigurationProvider, IToaster toaster,
            ISettingsService settingsService)
            :base(broadcastController, applicationManager, mobileConfiguration, bluetoothConfiguration, tagReadHelper, asyncBroadcaster, systemConfigurationProvider, toaster, settingsService)
        {
        }
    }
}
