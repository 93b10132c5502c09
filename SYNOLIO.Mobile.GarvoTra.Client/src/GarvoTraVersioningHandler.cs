/*
 * Versioning handler for this app whose two overrides call the VersioningHandler methods with
 * unchanged arguments, so working-directory and data updates between lastRunVersion and
 * currentVersion behave as in the base; any step added after those calls would run once the base
 * update has finished.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Configuration;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class GarvoTraVersioningHandler : VersioningHandler
    {
        public GarvoTraVersioningHandler(IBroadcastController broadcastController)
            : base(broadcastController)
        {
        }

        public override void UpdateWorkingDirectory(string workingDirectoryPath, Version lastRunVersion, Version currentVersion)
        {
            base.UpdateWorkingDirectory(workingDirectoryPath, lastRunVersion, currentVersion);
        }

        public override void UpdateData(string workingDirectoryPath, string lastRunVersionPersistentStoragePath, string currentVersionPersistentStoragePath, Version lastRunVersion, Version currentVersion)
        {
            base.UpdateData(workingDirectoryPath, lastRunVersionPersistentStoragePath, currentVersionPersistentStoragePath, lastRunVersion, currentVersion);
        }
    }
}
