/*
 * Lets the operator record weights by hand within a disposal trip. All dependencies go straight to
 * BaseDisposalTripController, and the only override narrows when on-site weight entry is allowed.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Weighing;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Describes a controller for recording manual weights.
    /// </summary>
    public class ManualWeightController : BaseDisposalTripController<IManualWeightView>
    {
        public ManualWeightController(IBroadcastController broadcastController, IToaster toaster, IAsyncBroadcaster asyncBroadcaster, ISystemConfigurationProvider systemConfigurationProvider, IApplicationManager applicationManager, IMobileConfiguration mobileConfiguration, ISettingsService settingsService)
            : base(broadcastController, toaster, asyncBroadcaster, systemConfigurationProvider, applicationManager, mobileConfiguration, settingsService)
        {
        }

        protected override bool CanEnterWeightsOnSite()
        {
            // On-site entry needs a site chosen first; selectedSite belongs to the base
            // controller.
            return selectedSite is not null;
        }
    }
}
