/*
 * Extends ILocalDataManager with per-user SQLite setup and cleanup, the current table's encryption
 * state, and a settable string encryptor. ReEncrypt converts stored IEncryptable data of type T
 * that was written with the old encryptor.
 */
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Client.Sync.Offline;

namespace SYNOLIO.Mobile.Client.Persistance
{
    public interface ISQLiteLocalDataManager : ILocalDataManager
    {
        void DropAndInitDatabase(string username);
        void UpdateUserConfigurationRecord(string username);
        void DeleteOldRecords(string listId);
        void ReEncrypt<T>(ISensitiveDataStringEncryptor oldEncryptor) where T : IEncryptable;

        void AssureCurrentUserTableInit(string username);

        TableEncryptionStateEnum CurrentUserTableEncryptionState { get; }
        ISensitiveDataStringEncryptor StringEncryptor { get; set; }
    }
}
