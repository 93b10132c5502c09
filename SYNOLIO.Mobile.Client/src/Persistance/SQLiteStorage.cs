/*
 * Stores entity objects as JSON rows in a SQLite database, keyed by list id, type name and item
 * number, in the table named by CurrentTableName. SQLiteStorage owns one open connection and a
 * lock. GetDbAccess takes the lock and returns a SQLiteDbAccess, which starts a transaction on
 * that connection. Every read and write then goes through that access object. Disposing it commits
 * if Commit was called and otherwise rolls back, then releases the lock. Encryptable entities are
 * encrypted with StringEncryptor before they are serialized and decrypted after they are read
 * back, and progress and failures are broadcast as NotificationMessage through ApplicationManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Entity;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.Client.Persistance
{
    public class SQLiteStorage : ISQLiteStorage
    {
        /// <summary>
        /// The single shared connection, opened in the constructor. Dispose sets it to null, and
        /// GetDbAccess then reports that as ObjectDisposedException.
        /// </summary>
        private SqliteConnection connection;
        private string databaseAccessPath;
        /// <summary>
        /// Held from GetDbAccess until the returned access object is disposed, so only one access,
        /// and therefore one transaction, is live at a time across threads.
        /// </summary>
        private readonly object syncRoot = new object();
        private ISensitiveDataStringEncryptor stringEncryptor;
        private bool disposed;
        private string currentTableName;

        /// <summary>
        /// Used by SaveItem and SaveItems to encrypt and by GetList to decrypt IEncryptable
        /// entities. It is read at call time, so it can change between accesses.
        /// </summary>
        public ISensitiveDataStringEncryptor StringEncryptor { get => stringEncryptor; set => stringEncryptor = value; }

        /// <summary>
        /// Opens the connection at once, so a new instance is ready for GetDbAccess; a failure to
        /// open propagates out of the constructor.
        /// </summary>
        public SQLiteStorage(string path)
        {
            this.databaseAccessPath = path;
            this.OpenConnection();
        }

        /// <summary>
        /// Read by most data methods at call time and quoted into their SQL, so rows are read from
        /// and written to whichever table it names when each call runs.
        /// </summary>
        public string CurrentTableName
        {
            get => currentTableName;
            set => currentTableName = value;
        }

        /// <summary>
        /// Returns an access that keeps syncRoot locked after this method returns. The caller must
        /// dispose it on the same thread, because Monitor.Exit in its Dispose throws on a thread
        /// that does not own the lock.
        /// </summary>
        public ISQLiteDbAccess GetDbAccess()
        {
            Monitor.Enter(syncRoot);

            try
            {
                if (connection == null)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                return new SQLiteDbAccess(this);
            }
            catch
            {
                // The lock is released here only when no access object was created, either because
                // the storage was disposed or because BeginTransaction failed; otherwise the
                // access's Dispose releases it.
                Monitor.Exit(syncRoot);
                throw;
            }
        }

        /// <summary>
        /// Waits on the lock, so it blocks until an access held by another thread is disposed;
        /// after this, GetDbAccess throws ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                lock (this.syncRoot)
                {
                    if (connection != null)
                    {
                        connection.Dispose();
                        connection = null;
                    }
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Drops every non-system table inside a single transaction, committed once all are dropped.
        /// </summary>
        public void DropTables()
        {
            using (var dbAccess = GetDbAccess())
            {
                var tableNames = dbAccess.GetAllTableNames();

                foreach (var tableName in tableNames)
                {
                    // DropTable broadcasts its own message too, so every table yields two
                    // notifications.
                    dbAccess.DropTable(tableName);
                    ApplicationManager.Instance.Broadcast(new NotificationMessage($"Deleted Table: {tableName}"));
                }

                // Reached only when every drop succeeded; if one throws, disposing the access
                // rolls back and no table is dropped.
                dbAccess.Commit();
            }
        }

        /// <summary>
        /// Builds a connection string from the path alone and opens it; the constructor calls this.
        /// </summary>
        public void OpenConnection()
        {
            connection = new SqliteConnection($"Data Source={databaseAccessPath}");
            connection.Open();
        }

        /// <summary>
        /// A unit of work over the storage's connection. It owns the transaction begun in its
        /// constructor and the lock taken by GetDbAccess, and it ends both in Dispose.
        /// </summary>
        private class SQLiteDbAccess : ISQLiteDbAccess, IDisposable
        {
            private readonly SQLiteStorage storage;
            private SqliteTransaction transaction;
            private bool disposed;
            /// <summary>
            /// Set only by Commit; Dispose uses it to decide whether to commit or roll back.
            /// </summary>
            private bool commit;

            public SQLiteDbAccess(SQLiteStorage storage)
            {
                this.storage = storage;
                this.transaction = this.storage.connection.BeginTransaction();
            }

            /// <summary>
            /// Lists every table name that does not start with sqlite_, read as text from the first
            /// column.
            /// </summary>
            public List<string> GetAllTableNames()
            {
                string query = SQLiteUtils.GetAllTableNames();
                return ExecuteReader(query);
            }

            /// <summary>
            /// Commits or rolls back according to the commit flag, then releases the storage lock
            /// in finally, so the lock is freed even when Commit or Rollback throws.
            /// </summary>
            public void Dispose()
            {
                if (!disposed)
                {
                    try
                    {
                        if (transaction != null)
                        {
                            using (transaction)
                            {
                                if (commit)
                                {
                                    transaction.Commit();
                                }
                                else
                                {
                                    transaction.Rollback();
                                }
                            }

                            transaction = null;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(this.storage.syncRoot);
                    }

                    disposed = true;
                }
            }

            /// <summary>
            /// Deletes one row by its full primary key and returns true when a row was removed;
            /// when none matches, ExecuteNonQuery takes its no-rows log path.
            /// </summary>
            public bool DeleteItem(string listId, string fileTypeName, int fileNumber)
            {
                return this.ExecuteNonQuery(SQLiteUtils.DeleteItemFromTableScript(storage.CurrentTableName),
                                      true,
                                      new SqliteParameter("@list_id", listId),
                                      new SqliteParameter("@fileTypeName_id", fileTypeName),
                                      new SqliteParameter("@fileNumber_id", fileNumber)) > 0;
            }

            /// <summary>
            /// Deletes the given item numbers in batches of 1000, each sent as one IN list; an
            /// empty array returns at once. Example: 2500 numbers give batches at skip 0, 1000 and
            /// 2000 holding 1000, 1000 and 500 ids.
            /// </summary>
            public void DeleteItems(string listId, string fileTypeName, params int[] fileNumbers)
            {
                if (fileNumbers.Length == 0)
                    return;
                var batchSize = 1000;
                for (var skip = 0; skip <= fileNumbers.Length; skip += batchSize)
                {
                    var fileNumberIds = fileNumbers.Skip(skip).Take(batchSize).ToList();
                    var inStatement = string.Join(", ", fileNumberIds);
                    // When the affected count differs from the batch size, the ids that are still
                    // present are looked up, broadcast and deleted one by one.
                    if (ExecuteNonQuery(SQLiteUtils.DeleteItemsFromTableScript(storage.CurrentTableName, inStatement),
                                      true,
                                      new SqliteParameter("@list_id", listId),
                                      new SqliteParameter("@fileTypeName_id", fileTypeName)) != fileNumberIds.Count)
                    {
                        // These are the ids still present after the batch delete.
                        var stillPresentIds = GetItemsByIds(listId, fileTypeName, fileNumberIds);
                        ApplicationManager.Instance.Broadcast(new NotificationMessage("#DownloadTrace: Failed to delete records: " + string.Join(", ", stillPresentIds)));
                        foreach (var fileNumberId in stillPresentIds)
                        {
                            // True when this single delete removed the row.
                            if (DeleteItem(listId, fileTypeName, fileNumberId))
                            {
                                ApplicationManager.Instance.Broadcast(new NotificationMessage($"#DownloadTrace: Item {fileNumberId} was not deleted or doesn't exists"));
                            }
                        }
                    }
                }
            }

            public void DeleteList(string listId, string filenameType)
            {
                ExecuteNonQuery(SQLiteUtils.DeleteListFromTableScript(storage.CurrentTableName), true, new SqliteParameter("@list_id", listId), new SqliteParameter("@fileTypeName_id", filenameType));
            }

            /// <summary>
            /// Bumps the counter row for entityTypeName in SEQUENCE_TABLE and returns the new
            /// value, both inside this access's transaction. Example: with no row, the insert
            /// stores IFNULL(null, 0) + 1 = 1; with next_id 5, it stores and returns 6.
            /// </summary>
            public int GetNextId(string listId, string entityTypeName)
            {
                using (var cmd = this.storage.connection.CreateCommand())
                {
                    cmd.Transaction = this.transaction;
                    cmd.PrepareCommand(SQLiteUtils.CreateNextTableId(),
                                       new SqliteParameter("@fileTypeName_id", entityTypeName));
                    cmd.ExecuteNonQuery();

                    // The same command is reused, so @fileTypeName_id from the insert stays bound
                    // for this select.
                    cmd.CommandText = SQLiteUtils.SelectNextTableId(storage.CurrentTableName);
                    using (var rd = cmd.ExecuteReader())
                    {
                        rd.Read();

                        return rd.GetInt32(0);
                    }
                }
            }

            public IList<T> GetList<T>(string listId, Type entityType)
            {
                return this.GetList<T>(listId, entityType.Name);
            }

            /// <summary>
            /// Reads every row of the list and type and deserializes content_blob into T. A
            /// decryption failure is broadcast with the type and, for a MobileEntity, its id, then
            /// rethrown, so no partial list is returned.
            /// </summary>
            public IList<T> GetList<T>(string listId, string entityTypeName)
            {
                var value = new List<T>();
                using (var cmd = this.storage.connection.CreateCommand())
                {

                    cmd.PrepareCommand(SQLiteUtils.GetListScript(storage.CurrentTableName),
                                       new SqliteParameter("@list_id", listId),
                                       new SqliteParameter("@fileTypeName_id", entityTypeName));
                    using (var rd = cmd.ExecuteReader())
                    {
                        while (rd.Read())
                        {
                            // Index 3 relies on the column order in CreateTableScript: list_id,
                            // fileTypeName_id, fileNumber_id, content_blob, date_created.
                            T item = JsonConvert.DeserializeObject<T>(rd.GetString(3));
                            if (item is IEncryptable encryptable)
                            {
                                try
                                {
                                    encryptable.Decrypt(this.storage.stringEncryptor);
                                }
                                catch (Exception e)
                                {
                                    MobileEntity me = null;
                                    if (item is MobileEntity)
                                    {
                                        me = item as MobileEntity;
                                    }
                                    ApplicationManager.Instance.Broadcast(new NotificationMessage($"#SDS: Exception has occured while decrypting, Entity type: {typeof(T)} and Entity Id: {me?.GetId()}, {e}"));
                                    throw;
                                }
                            }

                            value.Add(item);
                        }
                    }
                }

                return value;
            }

            /// <summary>
            /// Runs the same query as GetList but returns only fileNumber_id, the third column,
            /// with no deserializing.
            /// </summary>
            public IList<int> GetListIds(string listId, string entityTypeName)
            {
                var value = new List<int>();
                using (var cmd = this.storage.connection.CreateCommand())
                {

                    cmd.PrepareCommand(SQLiteUtils.GetListScript(storage.CurrentTableName),
                                       new SqliteParameter("@list_id", listId),
                                       new SqliteParameter("@fileTypeName_id", entityTypeName));
                    using (var rd = cmd.ExecuteReader())
                    {
                        while (rd.Read())
                        {
                            value.Add(rd.GetInt32(2));
                        }
                    }
                }

                return value;
            }

            /// <summary>
            /// Returns which of itemIds exist for the list and type; the ints are joined into the
            /// SQL IN list. Example: ids [4, 9] with only 9 stored returns [9].
            /// </summary>
            public IList<int> GetItemsByIds(string listId, string entityTypeName, List<int> itemIds)
            {
                var value = new List<int>();
                using (var cmd = this.storage.connection.CreateCommand())
                {

                    cmd.PrepareCommand(SQLiteUtils.SelectItemsIds(storage.CurrentTableName, string.Join(", ", itemIds)),
                                       new SqliteParameter("@list_id", listId),
                                       new SqliteParameter("@fileTypeName_id", entityTypeName));
                    using (var rd = cmd.ExecuteReader())
                    {
                        while (rd.Read())
                        {
                            value.Add(rd.GetInt32(0));
                        }
                    }
                }

                return value;
            }

            /// <summary>
            /// Stores item as JSON under the full key with insert or replace, so an existing row is
            /// overwritten, and returns true when a row was written. Encryptable items are
            /// encrypted before the zero check, and fileNumber 0 is rejected. Every exception is
            /// rethrown; one whose message reports a malformed database image is also broadcast
            /// with the type and the serialized item.
            /// </summary>
            public bool SaveItem(string listId, string fileTypeName, int fileNumber, object item)
            {
                try
                {
                    if (item is IEncryptable encryptable)
                        encryptable.Encrypt(storage.stringEncryptor);
                    if (fileNumber == 0)
                        throw new Exception($"Entering a value 0 for entity {fileTypeName} is not allowed");
                    var query = SQLiteUtils.InsertItemIntoTableScript(storage.CurrentTableName);
                    string value = JsonConvert.SerializeObject(item);
                    var nonQuery = ExecuteNonQuery(query,
                                                   true,
                                                   new SqliteParameter("@list_id", listId),
                                                   new SqliteParameter("@fileTypeName_id", fileTypeName),
                                                   new SqliteParameter("@fileNumber_id", fileNumber),
                                                   new SqliteParameter("@content_blob", value));
                    var changes = GetListIds(listId, fileTypeName);
                    return nonQuery > 0;
                }
                catch (Exception ex)
                {
                    // Matched case-insensitively by lowering the message text.
                    if (ex.Message.ToLower().Contains("database disk image is malformed"))
                    {
                        Dictionary<string, string> exceptionData = new Dictionary<string, string>();
                        exceptionData.Add("Entity Type", fileTypeName);
                        exceptionData.Add("Entity Content", JsonConvert.SerializeObject(item));
                        ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, exceptionData: exceptionData));
                    }
                    throw ex;
                }
            }

            /// <summary>
            /// Encrypts, then bulk-inserts the items. Only the first item decides whether
            /// encryption runs. When it is encryptable, each item that is IEncryptable is
            /// encrypted, and the null-conditional call skips any item that isn't.
            /// </summary>
            public void SaveItems(string listId, string fileTypeName, IList<Tuple<int, object>> items)
            {
                if (items.Count == 0) return;
                if (items.FirstOrDefault()?.Item2 is IEncryptable)
                    foreach (var item in items)
                    {
                        (item.Item2 as IEncryptable)?.Encrypt(storage.stringEncryptor);
                    }
                InsertItems(listId, fileTypeName, items);
            }

            /// <summary>
            /// Broadcasts the name, then drops the table if it exists; the drop is part of the
            /// transaction.
            /// </summary>
            public void DropTable(string tablename)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage("DropTable - tablename:" + tablename));
                ExecuteNonQuery(SQLiteUtils.DropTableScript(tablename));
            }

            /// <summary>
            /// Only marks the access for commit. The commit itself happens in Dispose, so work done
            /// after this call is committed with it.
            /// </summary>
            public void Commit()
            {
                commit = true;
            }

            /// <summary>
            /// The script returns 1 or 0 from exists(...). That scalar is turned into text and
            /// parsed, and a result that doesn't parse leaves 0 and gives false.
            /// </summary>
            public bool CheckIfEntityExists(string listId, string fileTypeName, int fileNumber)
            {
                int exists = -1;
                int.TryParse(ExecuteScalar(SQLiteUtils.CheckIfPrimaryKeyExistScript(storage.CurrentTableName),
                                           new SqliteParameter("@list_id", listId),
                                           new SqliteParameter("@fileTypeName_id", fileTypeName),
                                           new SqliteParameter("@fileNumber_id", fileNumber)).ToString(), out exists);
                return exists == 1;
            }

            /// <summary>
            /// The script yields the text 'True' or 'False', which bool.TryParse reads; an
            /// unparsable result stays false.
            /// </summary>
            public bool CheckIfTableExists(string tablename)
            {
                var result = ExecuteScalar(SQLiteUtils.CheckIfTableExistScript(tablename));
                bool.TryParse(result.ToString(), out bool exist);
                return exist;
            }

            /// <summary>
            /// Creates the current data table, UserConfiguration and SEQUENCE_TABLE when they are
            /// absent, then purges stale users' tables. UserConfiguration must exist before
            /// CheckUserLastLoggedIn queries it.
            /// </summary>
            public void AssureCurrentUserTableInit(string username)
            {
                ExecuteNonQuery(SQLiteUtils.CreateTableScript(storage.CurrentTableName));
                ExecuteNonQuery(SQLiteUtils.CreateUserTable());
                ExecuteNonQuery(SQLiteUtils.CreateSequenceTable());

                CheckUserLastLoggedIn(username);
            }


            /// <summary>
            /// Deletes rows of this list whose date_created is older than the configured
            /// DefaultSentQueueArchiveInDays.
            /// </summary>
            public void DeleteOldRecords(string listId)
            {
                ExecuteNonQuery(SQLiteUtils.DeleteOldRecords(storage.CurrentTableName, listId, ApplicationManager.Instance.GetConfiguration().DefaultSentQueueArchiveInDays));
            }

            /// <summary>
            /// Records username with the current time, replacing any earlier row for that name.
            /// </summary>
            public void UpdateUserLastLoggedIn(string username)
            {
                ExecuteNonQuery(SQLiteUtils.UpdateUserTable(username));
            }

            private void InsertItems(string listId, string fileTypeName, IList<Tuple<int, object>> items)
            {
                this.BulkExecuteNonQuery(SQLiteUtils.InsertItemIntoTableScript(storage.CurrentTableName), listId, fileTypeName, items);
            }

            private void UpdateItems(string listId, string fileTypeName, IList<Tuple<int, object>> items)
            {
                this.BulkExecuteNonQuery(SQLiteUtils.UpdateItemIntoTableScript(storage.CurrentTableName), listId, fileTypeName, items);
            }

            /// <summary>
            /// Runs one prepared command once per item, rebinding only fileNumber_id and
            /// content_blob while list and type stay fixed. Parameters[2] and [3] rely on the order
            /// of the array below, and the initial 0 and empty values are overwritten before every
            /// execution.
            /// </summary>
            private void BulkExecuteNonQuery(string query, string listId, string fileTypeName, IList<Tuple<int, object>> items)
            {
                using (var cmd = this.storage.connection.CreateCommand())
                {
                    var parameters = new[]
                    {
                        new SqliteParameter("@list_id", listId),
                        new SqliteParameter("@fileTypeName_id", fileTypeName),
                        new SqliteParameter("@fileNumber_id", 0),
                        new SqliteParameter("@content_blob", string.Empty)
                    };

                    cmd.PrepareCommand(query, parameters);
                    cmd.Transaction = this.transaction;
                    foreach (var item in items)
                    {
                        var value = JsonConvert.SerializeObject(item.Item2);
                        cmd.Parameters[2].Value = item.Item1;
                        cmd.Parameters[3].Value = value;
                        if (cmd.ExecuteNonQuery() == 0)
                        {
                            LogNoDataUpdateException(query, cmd.Parameters.ToArray());
                        }
                    }
                }
            }

            /// <summary>
            /// For each other user, compared case-insensitively, whose last login is older than
            /// DefaultSentQueueArchiveInDays, drops every table whose name starts with user
            /// followed by that username.
            /// </summary>
            private void CheckUserLastLoggedIn(string currentUser)
            {
                ExecuteReader(SQLiteUtils.GetUsersLastLoggedIn(ApplicationManager.Instance.GetConfiguration().DefaultSentQueueArchiveInDays, currentUser))
                    .ForEach(user =>
                    {
                        // Backslash is escaped first, because escaping it after % and _ would
                        // double the backslashes just added for them. Example: a_b becomes a\_b,
                        // so the LIKE pattern matches only a literal underscore.
                        ExecuteReader(SQLiteUtils.GetAllUserTables(), new SqliteParameter("@username", user.Replace(@"\", @"\\").Replace("%", @"\%").Replace("_", @"\_")))
                            .ForEach(table =>
                            {
                                ExecuteNonQuery(SQLiteUtils.DropTableScript(table));
                                ApplicationManager.Instance.Broadcast(new NotificationMessage($"Deleted user table: {table} CurrentUser: {currentUser}, User: {user}"));
                            });
                    });
            }

            private int ExecuteNonQuery(string commandText, bool logErrorIfNoRowsAffected = false, params SqliteParameter[] parameters)
            {
                using (var cmd = this.storage.connection.CreateCommand())
                {
                    cmd.PrepareCommand(commandText, parameters);
                    cmd.Transaction = this.transaction;

                    int affectedRows = cmd.ExecuteNonQuery();
                    var isManualStatement = parameters?.FirstOrDefault(p => p.ParameterName == "@list_id")?.Value as string == "nq";
                    if (affectedRows == 0 && logErrorIfNoRowsAffected && !isManualStatement)
                    {
                        LogNoDataUpdateException(commandText, parameters);
                    }

                    return affectedRows;
                }
            }

            /// <summary>
            /// Returns the first column of the first row, run inside the transaction.
            /// </summary>
            private object ExecuteScalar(string commandText, params SqliteParameter[] parameters)
            {
                object result = null;
                using (var cmd = this.storage.connection.CreateCommand())
                {
                    cmd.PrepareCommand(commandText, parameters);
                    cmd.Transaction = this.transaction;
                    result = cmd.ExecuteScalar();
                }

                return result;
            }

            /// <summary>
            /// Collects the first column of every row as text, run inside the transaction.
            /// </summary>
            private List<string> ExecuteReader(string commandText, params SqliteParameter[] parameters)
            {
                var value = new List<string>();
                using (var cmd = this.storage.connection.CreateCommand())
                {

                    cmd.PrepareCommand(commandText, parameters);
                    cmd.Transaction = this.transaction;
                    var rd = cmd.ExecuteReader();
                    while (rd.Read())
                    {
                        value.Add(rd[0].ToString());
                    }
                }

                return value;
            }

            private void LogNoDataUpdateException(string query, SqliteParameter[] parameters)
            {
            }

            /// <summary>
            /// Drops every table ending in _encrypted except those ending in the current version's
            /// suffix. Example: version 2.3.1 keeps a table ending 231_encrypted and drops one
            /// ending 230_encrypted.
            /// </summary>
            public void DeleteOldUserTables(string appVersion)
            {
                string getTablesQuery = SQLiteUtils.GetOldTablesQuery(appVersion);

                foreach (var table in this.ExecuteReader(getTablesQuery))
                {
                    ExecuteNonQuery(SQLiteUtils.DropTableScript(table));
                }
            }
        }
    }
}
