/*
 * Fixes the generic login controller to the ILoginView view type and adds no logic, so every
 * dependency is passed through unchanged to the generic base.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.Client.Controller;

public class LoginController : LoginController<ILoginView>
{
    /// <summary>
    /// The status file uploader is optional and defaults to null, so callers may leave it out; all
    /// arguments reach the base constructor in their declared order.
    /// </summary>
    public LoginController(IBroadcastController broadcastController, IToaster toaster, GarvoTra.Client.Services.ISettingsService settingsService, GarvoTra.Client.Services.IHereMapsInstaller hereMapsInstaller, GarvoTra.Client.Services.IUserService userService, IAsyncBroadcaster asyncBroadcaster, GarvoTra.Client.Services.ICloudBackupService cloudBackupService, IStatusFileUploader statusFileUploader = null) : base(broadcastController, toaster, settingsService, hereMapsInstaller, userService, asyncBroadcaster, cloudBackupService, statusFileUploader)
    {
    }
}
