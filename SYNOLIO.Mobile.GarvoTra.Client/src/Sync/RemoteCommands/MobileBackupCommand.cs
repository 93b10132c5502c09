/*
 * Runs a cloud backup when the remote command is executed. All the work is passed to the injected
 * backup service, and the execute parameter is ignored.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.Client.Sync;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync.RemoteCommands
{
    public class MobileBackupCommand : IRemoteCommand
    {
        private readonly ICloudBackupService cloudBackupService;
        public MobileBackupCommand(ICloudBackupService cloudBackupService)
        {
            this.cloudBackupService = cloudBackupService;
        }
        public void Execute(object parameter)
        {
            cloudBackupService.Backup();
        }
    }
}
