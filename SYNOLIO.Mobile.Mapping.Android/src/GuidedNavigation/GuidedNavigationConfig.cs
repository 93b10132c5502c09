/*
 * Builds the web portal component configuration for guided navigation. The broadcast controller
 * goes to both the log and the portal settings, and only the portal settings receive the location
 * override.
 */
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Mapping.Android.GuidedNavigation
{
    public class GuidedNavigationConfig : WebPortalComponent.Config
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GuidedNavigationConfig"/> class.
        /// </summary>
        public GuidedNavigationConfig(IBroadcastController broadcastController, WebPortalComponent.ILocationOverride locationOverride)
        {
            Log = new GuidedNavigationLog(broadcastController);
            WebPortalConfig = new GuidedNavigationWebPortalConfig(broadcastController, locationOverride);
        }
    }
}
