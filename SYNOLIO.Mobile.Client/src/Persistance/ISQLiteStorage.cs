/*
 * Provides database access, a settable encryptor and current table name, and calls to open the
 * connection or drop tables.
 */
using SYNOLIO.Mobile.Client.Persistance.Encryption;

namespace SYNOLIO.Mobile.Client.Persistance
{
    public interface ISQLiteStorage
    {
        ISQLiteDbAccess GetDbAccess();
        ISensitiveDataStringEncryptor StringEncryptor { get; set; }
        string CurrentTableName { get; set; }
        void OpenConnection();
        void DropTables();
    }
}
