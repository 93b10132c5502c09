/*
 * Configures the web portal for guided navigation. It keeps the broadcast controller and location
 * override, turns debugging on, and makes an invalid root URL broadcast a notification message.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;

namespace SYNOLIO.Mobile.Mapping.Android.GuidedNavigation
{
    public class GuidedNavigationWebPortalConfig : WebPortalComponent.WebPortalConfig 
    {
        public GuidedNavigationWebPortalConfig(IBroadcastController broadcastController, WebPortalComponent.ILocationOverride locationOverride)
        {
            BroadcastController = broadcastController;
            LocationOverride = locationOverride;
            EnableDebugging = true;
            // The lambda reads BroadcastController when it runs, so reassigning the property later
            // redirects the message, and a null controller at that point throws.
            RootUrlInvalid = (() => PostMessage("Invalid Url"));
        }

        public IBroadcastController BroadcastController { get; set; }

        private void PostMessage(string message)
        {
            BroadcastController.BroadcastMessage(new NotificationMessage(message));
        }
    }
}
