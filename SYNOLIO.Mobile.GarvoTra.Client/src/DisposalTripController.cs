/*
 * Narrows the shared disposal-trip logic for the IDisposalTripView by overriding a single rule:
 * when weights may be entered on site. Everything else, including how selectedSite gets set, comes
 * from the base class.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Weighing;
using GalaSoft.MvvmLight.Command;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class DisposalTripController : BaseDisposalTripController<IDisposalTripView>
    {
        /// <summary>
        /// Every service goes to the base constructor unchanged and no state is added here, so this
        /// class holds no fields of its own.
        /// </summary>
        public DisposalTripController(
            IBroadcastController broadcastController,
            IToaster toaster,
            IAsyncBroadcaster asyncBroadcaster,
            ISystemConfigurationProvider systemConfigurationProvider,
            IApplicationManager applicationManager,
            IMobileConfiguration mobileConfiguration,
            ISettingsService settingsService)
            : base(broadcastController, toaster, asyncBroadcaster, systemConfigurationProvider, applicationManager, mobileConfiguration, settingsService)
        {
        }

        /// <summary>
        /// Weights can be entered on site only when a site is selected and that site is external;
        /// with no site selected this is false.
        /// </summary>
        protected override bool CanEnterWeightsOnSite()
        {
            return selectedSite != null && selectedSite.IsExternal;
        }
    }
}
