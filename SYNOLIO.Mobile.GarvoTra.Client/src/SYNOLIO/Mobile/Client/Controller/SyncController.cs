/*
 * Keeps the sync screen open until application data has been refreshed, then closes it; in demo
 * mode it closes at once without subscribing to refresh events.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.Client.Controller
{
    public class SyncController : Controller<ISyncView>
    {
        public SyncController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }

        public override void AttachView(ISyncView viewType)
        {
            if (!ApplicationManager.Instance.IsDemo)
            {
                ApplicationManager.Instance.AppDataRefreshed += OnAppDataRefreshed;
            }
            else
            {
                Close();
            }
        }

        private void OnAppDataRefreshed(object sender, EventArgs e)
        {
            // Unsubscribing before closing makes the handler run only once and stops the
            // application manager's event from keeping this controller referenced.
            ApplicationManager.Instance.AppDataRefreshed -= OnAppDataRefreshed;
            Close();
        }
    }
}
