/*
 * Closes itself and its parent controllers after logout sync, stopping at the login view. When
 * ImmediateClose is set before initialisation, the user is told that sync had a problem and
 * everything closes at once. Otherwise it waits for the server-synchronisation-stopped event.
 */
using SYNOLIO.Mobile.Client.View;
using System;

namespace SYNOLIO.Mobile.Client.Controller
{
    public class FinalSyncController : Controller<IFinalSyncView>
    {
        public FinalSyncController(SYNOLIO.Broadcast.IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster) {}

        public bool ImmediateClose
        {
            get;
            set;
        }

        protected override void OnInitialised(object sender, EventArgs e)
        {
            if (ImmediateClose)
            {
                Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("There was an issue while syncing during logout. Some items may not have been sent to the server"));
                CloseController(this);
            }
            else
                ApplicationManager.Instance.ServerSynchronisationStopped += OnServerSynchronisationStopped;
        }

        private void OnServerSynchronisationStopped(object sender, EventArgs e)
        {
            // Unsubscribe first so the handler runs only once.
            ApplicationManager.Instance.ServerSynchronisationStopped -= OnServerSynchronisationStopped;

            CloseController(this); 
        }
        
        /// <summary>
        /// Recurses up the parent chain before closing, so ancestors close first: for Login &gt; A
        /// &gt; B &gt; this, A, B, then this close in turn, and Login stays open.
        /// </summary>
        private void CloseController(IController controller)
        {
            if (controller.Parent != null && !typeof(SYNOLIO.Mobile.Client.View.ILoginView).IsAssignableFrom(controller.Parent.ViewType))
			{
                CloseController(controller.Parent);
			}
            controller.Close();
        }
    }
}
