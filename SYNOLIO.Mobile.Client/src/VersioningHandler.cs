/*
 * Checks a version change between the last run and the current run before the working directory
 * and persistent data are used. Both public methods require the working directory to exist and
 * treat equal versions as nothing to do after broadcasting a notice. They refuse downgrades,
 * except a move from a major above BreakingChangeVersion back to that major. UpdateData then
 * requires the last run's per-version data directory and creates the current one if it is absent.
 */
using System.IO;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;

namespace SYNOLIO.Mobile.Client
{
    public class VersioningHandler : Broadcaster, IVersioningHandler
    {
        /// <summary>
        /// The major version that a newer major may fall back to without the downgrade error. For
        /// example, last run 10.1 to current 9.0 passes, while 9.3 to 9.1 throws.
        /// </summary>
        private const int BreakingChangeVersion = 9;

        public VersioningHandler(IBroadcastController broadcastController) : base(broadcastController)
        {
        }

        /// <summary>
        /// Performs only checks, so an upgrade or the permitted fallback returns with nothing
        /// changed.
        /// </summary>
        public virtual void UpdateWorkingDirectory(string workingDirectoryPath, Version lastRunVersion, Version currentVersion)
        {
            if (!Directory.Exists(workingDirectoryPath))
            {
                throw new InvalidOperationException($"Cannot access working directory '{workingDirectoryPath}'");
            }
            if (currentVersion == lastRunVersion)
            {
                Broadcast(new NotificationMessage($"VersioningHandler.{nameof(UpdateWorkingDirectory)}: Previously run and current version are the same. Nothing to do."));
                return;
            }
            if (lastRunVersion.Major > BreakingChangeVersion && currentVersion.Major == BreakingChangeVersion)
            {
                return;
            }
            if (currentVersion < lastRunVersion)
            {
                throw new NotImplementedException($"Downgrading data from {lastRunVersion} to {currentVersion} is not supported.");
            }
        }


        public virtual void UpdateData(string workingDirectoryPath, string lastRunVersionConfiguredPersistentStoragePath, string currentVersionConfiguredPersistentStoragePath, Version lastRunVersion, Version currentVersion)
        {
            if (!Directory.Exists(workingDirectoryPath))
            {
                throw new InvalidOperationException($"Cannot access working directory '{workingDirectoryPath}'");
            }
            if (currentVersion == lastRunVersion)
            {
                Broadcast(new NotificationMessage($"VersioningHandler.{nameof(UpdateData)}: Previously run and current version are the same. Nothing to do."));
                return;
            }
            if (lastRunVersion.Major <= BreakingChangeVersion || currentVersion.Major != BreakingChangeVersion)
            {
                if (currentVersion < lastRunVersion)
                {
                    throw new NotImplementedException($"Downgrading data from {lastRunVersion} to {currentVersion} is not supported.");
                }
            }
            // Each version's data lives in a subdirectory named from Version.ToString() under its
            // configured storage path.
            var lastRunDataPath = Path.Combine(lastRunVersionConfiguredPersistentStoragePath, lastRunVersion.ToString());
            var currentDataPath = Path.Combine(currentVersionConfiguredPersistentStoragePath, currentVersion.ToString());
            if (!Directory.Exists(lastRunDataPath))
            {
                throw new InvalidOperationException("Persistent data from previous version ran is missing");
            }
            if (!Directory.Exists(currentDataPath))
            {
                Directory.CreateDirectory(currentDataPath);
                Broadcast(new NotificationMessage($"{nameof(VersioningHandler)}.{nameof(UpdateData)}: Created Persistent Data directory '{currentDataPath}'"));
            }
        }
    }
}
