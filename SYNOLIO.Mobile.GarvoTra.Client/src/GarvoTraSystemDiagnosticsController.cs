/*
 * Extends SystemDiagnosticsController unchanged, passing the injected broadcast controller and
 * toaster straight to the base constructor and adding no members.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.GarvoTra.Client;
public class GarvoTraSystemDiagnosticsController(
    IBroadcastController broadcastController,
    IToaster toaster
    ) : SystemDiagnosticsController(broadcastController, toaster)
{
}
