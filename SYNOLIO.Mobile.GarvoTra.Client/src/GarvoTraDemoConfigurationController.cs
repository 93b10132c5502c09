using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Demo configuration specialised for this client. It only changes which controller follows the
    /// demo setup.
    /// </summary>
    public class GarvoTraDemoConfigurationController : DemoConfigurationController
    {
        public GarvoTraDemoConfigurationController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        /// <summary>
        /// Returns a type, not an instance, and names GarvoTraLoginController as the controller
        /// loaded on finish.
        /// </summary>
        public override Type GetControllerTypeToLoadOnFinish()
        {
            return typeof(GarvoTraLoginController);
        }
    }
}
