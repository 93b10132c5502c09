/*
 * Fixes the generic diagnostics controller to the ISystemDiagnosticsView interface, passing the
 * broadcast controller and toaster straight to the base and adding no behaviour of its own.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.Client.Controller
{
    /// <summary>
    /// Controller class for System Diagnostics screen
    /// </summary>
    public class SystemDiagnosticsController : SystemDiagnosticsController<ISystemDiagnosticsView>
    {
        public SystemDiagnosticsController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }
    }
}
