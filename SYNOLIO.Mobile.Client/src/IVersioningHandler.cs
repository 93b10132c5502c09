/*
 * Moves the working directory and stored data from the last-run version to the current version,
 * with both given as System.Version values.
 */
using System;

namespace SYNOLIO.Mobile.Client
{
    public interface IVersioningHandler
    {
        void UpdateWorkingDirectory(string workingDirectoryPath, Version lastRunVersion, Version currentVersion);
        void UpdateData(string workingDirectoryPath, string lastRunVersionPersistentStoragePath, string currentVersionPersistentStoragePath, Version lastRunVersion, Version currentVersion);
    }
}
