using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Binds the generic reason selector to IReasonSelectorView. It adds no behaviour of its own.
    /// </summary>
    public class ReasonSelectorController : ReasonSelectorController<IReasonSelectorView>
    {
        public ReasonSelectorController(IBroadcastController broadcastController, IToaster toaster)
           : base(broadcastController, toaster)
        {
        }
    }
}
