/*
 * Binds the generic job editor base to IJobEditorView, giving derived editors a non-generic base
 * that only forwards the broadcast controller and toaster.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public abstract class JobEditorController : JobEditorController<IJobEditorView>
    {
        protected JobEditorController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }
    }
}
