/*
 * Exposes the app's storage paths as read-only strings: internal, backup, working, persistent,
 * file-manager, general, zip, auto-upgrade and migrated-config.
 */
namespace SYNOLIO.Mobile.Client.Persistance
{
    public interface IAppStorageAccess
    {
        string InternalStoragePath { get; }
        string BackupLocationPath { get; }
        string WorkingDirectoryPath { get; }
        string PersistentStoragePath { get; }
        string FileManagerStoragePath { get; }
        string GeneralFileDirPath { get; }
        string ZipFileDirPath { get; }
        string AutoUpgradePath { get; }
        string MigratedConfigPath { get; }
    }
}
