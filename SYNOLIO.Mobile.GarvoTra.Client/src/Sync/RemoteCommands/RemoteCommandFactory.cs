/*
 * Turns a received remote command record into a command that can be executed, by switching on the
 * record's type. Backup commands get the injected backup service, and resend commands get the
 * application's entity manager together with the record.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Sync.RequestProcessors;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;
using CoreEntity = SYNOLIO.Mobile.Entity;
namespace SYNOLIO.Mobile.GarvoTra.Client.Sync.RemoteCommands
{
    public class RemoteCommandFactory : IRemoteCommandFactory
    {
        private readonly ICloudBackupService cloudBackupService;
        public RemoteCommandFactory(ICloudBackupService cloudBackupService)
        {
            this.cloudBackupService = cloudBackupService;
        }
        public IRemoteCommand CreateCommand(CoreEntity.RemoteCommand data)
        {
            // Any type other than Resend or CloudBackup leaves this null, so callers get null back
            // and must check it before executing.
            IRemoteCommand remoteCommand = null;
            switch (data.Type)
            {
                case CoreEntity.RemoteCommandType.Resend:
                    remoteCommand = new ResendRequestCommand(ApplicationManager.Instance.EntityManager, data);
                    break;
                case CoreEntity.RemoteCommandType.CloudBackup:
                    remoteCommand = new MobileBackupCommand(cloudBackupService);
                    break;
            }
            return remoteCommand;
        }
    }
}
