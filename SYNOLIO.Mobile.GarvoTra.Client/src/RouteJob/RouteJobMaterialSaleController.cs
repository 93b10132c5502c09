/*
 * Adds no behaviour of its own: this controller relies entirely on the route job controller base
 * class, bound to the material sale view.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Request.Dialog;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob
{
	/// <summary>
	/// The type argument sets which view interface this controller attaches to.
	/// </summary>
	public class RouteJobMaterialSaleController : RouteJobController<IRouteJobMaterialSaleView>
	{
		/// <summary>
		/// Passes every dependency unchanged and in the same positional order to the base
		/// constructor, so any change to the base signature must be mirrored here.
		/// </summary>
		public RouteJobMaterialSaleController(
			IBroadcastController broadcastController,
			IApplicationManager applicationManager,
			IMobileConfiguration mobileConfiguration,
			IBluetoothConfiguration bluetoothConfiguration,
			ITagReadHelper tagReadHelper,
			IAsyncBroadcaster asyncBroadcaster,
			ISystemConfigurationProvider systemConfigurationProvider,
			IToaster toaster,
			ISettingsService settingsService)
			: base(broadcastController, applicationManager, mobileConfiguration, bluetoothConfiguration, tagReadHelper, asyncBroadcaster, systemConfigurationProvider, toaster, settingsService)
		{
		}
	}
}
