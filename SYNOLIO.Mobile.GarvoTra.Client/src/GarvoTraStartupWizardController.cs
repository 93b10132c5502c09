/*
 * Startup wizard controller for this app that keeps the base wizard behaviour and changes one
 * thing: GarvoTraDemoConfigurationController is shown when the wizard is not required.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class GarvoTraStartupWizardController : StartupWizardController<IStartupWizardView>
    {
        /// <summary>
        /// Forwards to the three-argument constructor with a null configuration helper.
        /// </summary>
        public GarvoTraStartupWizardController(IBroadcastController broadcastController, IToaster toaster)
            : this(broadcastController, toaster, null)
        {
        }

        public GarvoTraStartupWizardController(IBroadcastController broadcastController, IToaster toaster, IConfigurationHelper<GroupedConfigurationSetting> configurationHelper)
            : base(broadcastController, toaster, configurationHelper)
        {
        }

        protected override Type GetControllerShownIfWizardNotRequired()
        {
            return typeof(GarvoTraDemoConfigurationController);
        }
    }

}
