/*
 * Gives the transfer screen a RouteJobController bound to the transfer view and adds no members of
 * its own, so everything it does beyond construction is inherited from that base class.
 */
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob
{
    /// <summary>
    /// Transfer screen; all behaviour comes from the RouteJobController base with the transfer
    /// view.
    /// </summary>
    public class RouteJobTransferController : RouteJobController<IRouteJobTransferView>
    {
        /// <summary>
        /// Only forwards its nine dependencies to the base in the same order; if the base
        /// constructor's signature changes, this call and the matching ones in the removal, repair
        /// and scan controllers must change with it.
        /// </summary>
        public RouteJobTransferController(
            SYNOLIO.Broadcast.IBroadcastController broadcastController,
            SYNOLIO.Mobile.Client.IApplicationManager applicationManager,
            Services.IMobileConfiguration mobileConfiguration,
            Services.IBluetoothConfiguration bluetoothConfiguration,
            Client.Util.ITagReadHelper tagReadHelper,
            SYNOLIO.Mobile.Client.Broadcast.IAsyncBroadcaster asyncBroadcaster,
            Settings.ISystemConfigurationProvider systemConfigurationProvider,
            SYNOLIO.Mobile.Client.IToaster toaster,
            Services.ISettingsService settingsService
        ) : base(broadcastController, applicationManager, mobileConfiguration, bluetoothConfiguration, tagReadHelper, asyncBroadcaster, systemConfigurationProvider, toaster, settingsService)
        {

        }
    }
}
