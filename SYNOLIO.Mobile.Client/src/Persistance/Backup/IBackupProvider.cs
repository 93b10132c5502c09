/*
 * Backup contract with an async run and a blocking run, both reporting success as a bool, plus a
 * separate cleanup call.
 */
namespace SYNOLIO.Mobile.Client.Persistance.Backup
{
    public interface IBackupProvider
    {
        Task<bool> PerformBackup();
        bool PerformBackupSync();
        void PerformCleanup();
        IAppStorageAccess InternalAppStorage { get;}
    }
}
