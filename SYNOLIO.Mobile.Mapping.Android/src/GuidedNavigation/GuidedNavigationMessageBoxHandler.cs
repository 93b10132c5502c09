using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;

namespace SYNOLIO.Mobile.Mapping.Android.GuidedNavigation
{
    /// <summary>
    /// Handles JavaScript alerts, confirms and prompts by broadcasting their messages as notifications.
    /// </summary>
    public class GuidedNavigationMessageBoxHandler : WebPortalComponent.IAlertHandler, WebPortalComponent.IConfirmHandler, WebPortalComponent.IPromptHandler
    {
        public GuidedNavigationMessageBoxHandler(IBroadcastController broadcastController)
        {
            BroadcastController = broadcastController;
        }

        public IBroadcastController BroadcastController { get; set; }

        /// <summary>
        /// Called when a JavaScript alert executes.
        /// </summary>
        /// <param name="url">The URL of the page that triggered the event.</param>
        /// <param name="message">The message of the alert.</param>
        /// <returns>
        /// Return <code>true</code> to indicate the alert is handled by this handler, otherwise <code>false</code>.
        /// </returns>
        public bool OnAlert(string url, string message)
        {
            BroadcastController.BroadcastMessage(new NotificationMessage(message));
            return true;
        }

        /// <summary>
        /// Confirms are always answered as accepted, so the page continues as if the user pressed
        /// OK.
        /// </summary>
        public WebPortalComponent.MessageBoxHandler.ConfirmResult OnConfirm(string url, string message)
        {
            BroadcastController.BroadcastMessage(new NotificationMessage(message));
            return new WebPortalComponent.MessageBoxHandler.ConfirmResult { Confirmed = true, Handled = true };
        }

        /// <summary>
        /// No prompt text is set in the result, so defaultMessage is ignored.
        /// </summary>
        public WebPortalComponent.MessageBoxHandler.PromptResult OnPrompt(string url, string message, string defaultMessage)
        {
            BroadcastController.BroadcastMessage(new NotificationMessage(message));
            return new WebPortalComponent.MessageBoxHandler.PromptResult { Handled = true };
        }
    }
}
