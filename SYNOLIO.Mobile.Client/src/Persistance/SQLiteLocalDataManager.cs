using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Persistance
{
    public class SQLiteLocalDataManager : Broadcaster, ISQLiteLocalDataManager, ILocalDataManager
    {
        private const string EncryptedTableSuffix = "_encrypted";
        private const string RawTableSuffix = "_raw";
        private readonly ISQLiteStorage storage;
        private const string DatabaseName = "SYNOLIO.db";
        private string userId;
        private string appVersion;
        private static string[] listIdentifiers = new[] { "ibq", "obq" };
        private ISensitiveDataStringEncryptor stringEncryptor;

        /// <summary>
        /// Injection of string encryptor (current user, current user table and current db storage file)
        /// </summary>
        public ISensitiveDataStringEncryptor StringEncryptor
        {
            get
            {
                return this.stringEncryptor;
            }

            set
            {
                // The encryptor must be stored first, because CurrentUserFullTableName reads it to
                // choose the suffix. Pointing the storage at the table before this would target
                // the wrong or suffix-less name.
                this.stringEncryptor = value;
                // The table name is set before the encryptor and before table init, so the init
                // below works on the table that matches the new encryptor's key state.
                this.storage.CurrentTableName = this.CurrentUserFullTableName;
                this.storage.StringEncryptor = this.StringEncryptor;
                // Runs on every assignment, so swapping the encryptor to one with a different key
                // state also prepares the matching "_raw" or "_encrypted" table.
                this.AssureCurrentUserTableInit(this.SanitizedUserId);
            }
        }

        #region Name of tables
        /// <summary>
        /// Sanitized user id
        /// </summary>
        private string SanitizedUserId
        {
            get
            {
                // Dashes are removed so the id can be part of a table name. For example "ab-cd"
                // becomes "abcd". DropAndInitDatabase does the same removal by hand and must stay
                // in step with this.
                return this.userId.Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Name of the current user table
        /// </summary>
        private string CurrentUserTableNameWithoutEncryptionInformation
        {
            get
            {
                // The version is part of the name, so each app version gets its own table. For
                // example user "ab-cd" and version "1.2.3" give "abcd123".
                return this.SanitizedUserId + this.appVersion.Replace(".", string.Empty);
            }
        }

        /// <summary>
        /// Suffix of current user table, informs used encryption
        /// </summary>
        private string CurrentEncryptionSuffix
        {
            get
            {
                // if null not injected yet
                if (this.stringEncryptor != null)
                {
                    // The suffix follows only whether a key is present. A table created without a
                    // key stays "_raw", and one created with a key becomes "_encrypted".
                    if (!this.stringEncryptor.HasEncryptionKey)
                    {
                        return SQLiteLocalDataManager.RawTableSuffix;
                    }
                    else
                    {
                        return SQLiteLocalDataManager.EncryptedTableSuffix;
                    }
                }
                else
                {
                    // Null here makes CurrentUserFullTableName the bare base name, since
                    // concatenating null adds nothing.
                    return null;
                }
            }
        }

        /// <summary>
        /// Name of the currently logged user table as it is in the database, including encryption information
        /// </summary>
        private string CurrentUserFullTableName
        {
            get
            {
                // Example: "abcd123" plus "_encrypted" gives "abcd123_encrypted".
                return this.CurrentUserTableNameWithoutEncryptionInformation + this.CurrentEncryptionSuffix;
            }
        }
        #endregion

        /// <summary>
        /// Sqllite manager
        /// </summary>
        /// <param name="broadcastController">Broadcast controller</param>
        /// <param name="dbStorage">Storage of sqlite database</param>
        /// <param name="username">Current user</param>
        /// <param name="applicationVersion">Current version of the application</param>
        public SQLiteLocalDataManager(IBroadcastController broadcastController, ISQLiteStorage dbStorage, string username, string applicationVersion) : base(broadcastController)
        {
            this.userId = username;
            this.appVersion = applicationVersion;
            this.storage = dbStorage;

            // inject to storage if not null
            if (this.stringEncryptor != null)
            {
                this.storage.CurrentTableName = this.CurrentUserFullTableName;
            }
        }

        #region Table init resolving for user
        /// <summary>
        /// Current user table encryption state
        /// </summary>
        public TableEncryptionStateEnum CurrentUserTableEncryptionState
        {
            get
            {
                return this.GetCurrentUserTableEncryptionState();
            }
        }

        /// <summary>
        /// Gets current user encryption state
        /// </summary>
        /// <returns></returns>
        private TableEncryptionStateEnum GetCurrentUserTableEncryptionState()
        {
            using (var conn = this.storage.GetDbAccess())
            {
                // Both suffixed names are checked directly, so the result does not depend on
                // whether an encryptor has been injected yet.
                var encryptedTableExists = conn.CheckIfTableExists(this.CurrentUserTableNameWithoutEncryptionInformation + SQLiteLocalDataManager.EncryptedTableSuffix);
                var unEncryptedTableExists = conn.CheckIfTableExists(this.CurrentUserTableNameWithoutEncryptionInformation + SQLiteLocalDataManager.RawTableSuffix);

                if (encryptedTableExists && !unEncryptedTableExists)
                {
                    return TableEncryptionStateEnum.Encrypted;
                }
                else if (!encryptedTableExists && unEncryptedTableExists)
                {
                    return TableEncryptionStateEnum.Raw;
                }
                else if (!encryptedTableExists && !unEncryptedTableExists)
                {
                    return TableEncryptionStateEnum.NonExisting;
                }
                else
                {
                    // Both tables exist together. Callers get a distinct state rather than a guess
                    // about which table holds the data.
                    return TableEncryptionStateEnum.BothVersionsExistsError;
                }
            }
        }

        /// <summary>
        /// Assures table of the current user is initialized
        /// </summary>
        /// <param name="userId"></param>
        public void AssureCurrentUserTableInit(string userId)
        {
            using (var conn = this.storage.GetDbAccess())
            {
                conn.AssureCurrentUserTableInit(userId);
                conn.Commit();
            }
        }


        /// <summary>
        /// Drops tables and initialize database for the current user
        /// </summary>
        /// <param name="currentUser">Current user</param>
        public void DropAndInitDatabase(string currentUser)
        {
            this.storage.DropTables();
            // The same dash removal as SanitizedUserId, applied to the passed user rather than the
            // stored one.
            this.AssureCurrentUserTableInit(currentUser.Replace("-", string.Empty));
        }
        #endregion

        #region Configuration record init
        /// <summary>
        /// Updates user configuration record (last logged in date)
        /// </summary>
        /// <param name="username">User name</param>
        public void UpdateUserConfigurationRecord(string username)
        {
            using (var conn = this.storage.GetDbAccess())
            {
                conn.UpdateUserLastLoggedIn(username);
                conn.Commit();
            }
        }
        #endregion

        #region save delete and get one item methods
        /// <summary>
        /// Deletes old records (config records stay). Used before full sync in order not to have the same records in the database in case that record has to be unencrypted
        /// </summary>
        /// <param name="listId">List identification</param>
        public void DeleteOldRecords(string listId)
        {
            using (var conn = this.storage.GetDbAccess())
            {
                conn.DeleteOldRecords(listId);
                conn.Commit();
            }
        }

        /// <summary>
        /// Gets all the items within a list using the specially provided type of items' entity
        /// </summary>
        /// <typeparam name="T">Item type - parameter must be there due to the generic service method calling - can not be replaced by the current method where list includes items of some base type, but it's different type of item in each http sync command as an example</typeparam>
        /// <param name="listId">List identification</param>
        /// <param name="entityType">Type of the item entities</param>
        /// <returns>All the items in the list with the limit connected to the limit for sync / load list</returns>
        public IList<T> GetList<T>(string listId, Type entityType)
        {
            var loadedEntities = new List<T>();
            using (var conn = this.storage.GetDbAccess())
            {
                // Results are copied into a new List, so callers get a list they own, filled while
                // the connection is open.
                loadedEntities.AddRange(conn.GetList<T>(listId, entityType));
                // Committed even though this is a read, following the same open, act, commit
                // pattern as every other call here.
                conn.Commit();
            }
            return loadedEntities;
        }

        /// <summary>
        /// Gets all the items within a list
        /// </summary>
        /// <typeparam name="T">Item type</typeparam>
        /// <param name="listId">List identification</param>
        /// <returns>All the items in the list with the limit connected to the limit for sync / load list</returns>
        public IList<T> GetList<T>(string listId)
        {
            return this.GetList<T>(listId, typeof(T));
        }

        /// <summary>
        /// Refreshes whole list with items data specially provided
        /// </summary>
        /// <param name="listId">List identification</param>
        /// <param name="fileTypeName">Type of the item entities</param>
        /// <param name="newItems">New items list data</param>
        public void RefreshList(string listId, string fileTypeName, IEnumerable newItems)
        {
            // The delete and the save each open and commit their own connection. If saving fails,
            // the list stays deleted.
            DeleteList(listId, fileTypeName);
            // OfType silently drops items that are not MobileEntity, including nulls, so they are
            // neither saved nor reported.
            this.SaveItems(listId, fileTypeName, newItems.OfType<MobileEntity>().ToList());
        }

        /// <summary>
        /// Refreshes just one entity
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="listId">List identification</param>
        /// <param name="item">Entity selected to refresh</param>
        public void RefreshItem<T>(string listId, T item) where T : MobileEntity
        {
            this.SaveItem(listId, item);
        }

        /// <summary>
        /// Saves the item
        /// </summary>
        /// <typeparam name="T">Item type</typeparam>
        /// <param name="listId">List identification</param>
        /// <param name="item">Entity to save</param>
        public void SaveItem<T>(string listId, T item) where T : MobileEntity
        {
            this.SaveItem(listId, typeof(T).Name, item.GetId(), item);
        }

        /// <summary>
        /// Saves an item
        /// </summary>
        /// <param name="listId">List identification</param>
        /// <param name="fileTypeName">Type of the item entity</param>
        /// <param name="fileNumber">Identification number of the item in the database</param>
        /// <param name="item">Item</param>
        public void SaveItem(string listId, string fileTypeName, int fileNumber, object item)
        {
            using (var conn = this.storage.GetDbAccess())
            {
                conn.SaveItem(listId, fileTypeName, fileNumber, item);
                conn.Commit();
            }
        }

        /// <summary>
        /// Saves items to the list
        /// </summary>
        /// <param name="listId">List identification</param>
        /// <param name="fileTypeName">File type name</param>
        /// <param name="items">List of items with identification numbers</param>
        public void SaveItems(string listId, string fileTypeName, IList<MobileEntity> items)
        {
            using (var conn = this.storage.GetDbAccess())
            {
                // Each entity is paired with its own GetId value, which becomes the record number
                // in the database.
                conn.SaveItems(listId, fileTypeName, items.Select(p => new Tuple<int, object>(p.GetId(), p)).ToList());
                conn.Commit();
            }
        }

        /// <summary>
        /// Saves tuple items to the database in one transaction
        /// </summary>
        /// <typeparam name="T">Specific type of items list</typeparam>
        /// <param name="listId">List identification</param>
        /// <param name="items">List of items</param>
        public void SaveItems<T>(string listId, IList<T> items) where T : MobileEntity
        {
            using (var conn = this.storage.GetDbAccess())
            {
                // The stored type name is typeof(T).Name. Items saved through the non-generic
                // overload must use the same name string to be found again.
                conn.SaveItems(listId, typeof(T).Name, items.Select(p => new Tuple<int, object>(p.GetId(), p)).ToList());
                conn.Commit();
            }
        }

        /// <summary>
        /// Deletes item
        /// </summary>
        /// <typeparam name="T">Item type</typeparam>
        /// <param name="listId">List identification</param>
        /// <param name="item">Item</param>
        public void DeleteItem<T>(string listId, T item) where T : MobileEntity
        {
            // Records are keyed by list, type name and id, so this removes only the record saved
            // under the same T.
            this.DeleteItem(listId, typeof(T).Name, item.GetId());
        }

        /// <summary>
        /// Deletes item
        /// </summary>
        /// <param name="listId">List identification</param>
        /// <param name="fileTypeName">File type name</param>
        /// <param name="fileNumber">File number</param>
        private void DeleteItem(string listId, string fileTypeName, int fileNumber)
        {
            using (var conn = this.storage.GetDbAccess())
            {
                conn.DeleteItem(listId, fileTypeName, fileNumber);
                conn.Commit();
            }
        }
        #endregion

        #region delete and get list methods
        /// <summary>
        /// Deletes list of specific type of entity
        /// </summary>
        /// <typeparam name="T">Entity item type</typeparam>
        /// <param name="listId">List identification</param>
        public void DeleteList<T>(string listId)
        {
            this.DeleteList(listId, typeof(T).Name);
        }

        /// <summary>
        /// Deletes whole list with items
        /// </summary>
        /// <param name="listId">List identification</param>
        /// <param name="filenameType">File name type</param>
        public void DeleteList(string listId, string filenameType)
        {
            using (var conn = this.storage.GetDbAccess())
            {
                conn.DeleteList(listId, filenameType);
                conn.Commit();
            }
        }

        /// <summary>
        /// Gets next possible id of specific type of entity that is represented by the list in parameter
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="listId">List identification</param>
        /// <returns>Next possible id of the specific entity - starts with 1</returns>
        public int GetNextId<T>(string listId) where T : MobileEntity
        {
            // This 0 is returned only if no value is assigned. The documented ids start at 1.
            int nextId = 0;
            using (var conn = this.storage.GetDbAccess())
            {
                nextId = conn.GetNextId(listId, typeof(T).Name);
                conn.Commit();
            }

            return nextId;
        }

        /// <summary>
        /// Deletes items
        /// </summary>
        /// <typeparam name="T">Items type</typeparam>
        /// <param name="listId">List identification</param>
        /// <param name="items">Items to delete</param>
        public void DeleteItems<T>(string listId, IList<T> items) where T : MobileEntity
        {
            using (var conn = this.storage.GetDbAccess())
            {
                // All ids are removed through one connection and one commit. An empty list deletes
                // nothing.
                conn.DeleteItems(listId, typeof(T).Name, items.Select(p => p.GetId()).ToArray());
                conn.Commit();
            }
        }
        #endregion

        #region ReEncrypt method

        /// <summary>
        /// ReEncrypts sensitive data
        /// </summary>
        /// <typeparam name="T">List of encryptable items with sensitive data. Unse base type</typeparam>
        /// <param name="oldEncryptor">Already initialized encryptor with old key and salt to decrypt</param>
        public void ReEncrypt<T>(ISensitiveDataStringEncryptor oldEncryptor) where T : IEncryptable
        {
            // The whole re-encryption shares one connection and one commit, so every re-saved item
            // becomes visible together.
            using (var conn = this.storage.GetDbAccess())
            {
                // save list of encryptable share; decrypt encrypted with old encryptor and save encrypted with new encryptor
                foreach (string listIdentificator in SQLiteLocalDataManager.listIdentifiers)
                {
                    foreach (var item in conn.GetList<T>(listIdentificator, typeof(T)))
                    {
                        // Items must be decrypted with the old key before being encrypted with the
                        // new one. In the reverse order, the new key would wrap data that is still
                        // old ciphertext.
                        item.Decrypt(oldEncryptor);
                        // Uses the current encryptor, so StringEncryptor must already hold the new
                        // key before this is called.
                        item.Encrypt(this.stringEncryptor);
                        // Saved under the same list, type name and id, so each item overwrites its
                        // previous record rather than adding a copy.
                        conn.SaveItem(listIdentificator, typeof(T).Name, item.GetId(), item);
                    }
                }

                conn.Commit();
            }
        }
        #endregion
    }
}
