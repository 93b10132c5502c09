/*
 * SQLite access where items are addressed by a list id, a file type name and a file number. It
 * saves, fetches and deletes items or whole lists, checks whether entities or tables exist, drops
 * tables, manages per-user tables and records, and commits. It is disposable.
 */
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Persistance
{
    public interface ISQLiteDbAccess : IDisposable
    {
        void Commit();
        void AssureCurrentUserTableInit(string userId);
        IList<T> GetList<T>(string listId, Type filenameType);
        int GetNextId(string listId, string entityTypeName);
        bool SaveItem(string listId, string fileTypeName, int fileNumber, object item);
        void SaveItems(string listId, string fileTypeName, IList<Tuple<int, object>> items);
        void DeleteList(string listId, string filenameType);
        bool DeleteItem(string listId, string fileTypeName, int fileNumber);
        /// <summary>
        /// Because the parameter uses params, callers can pass any number of file numbers,
        /// including none.
        /// </summary>
        void DeleteItems(string listId, string fileTypeName, params int[] fileNumbers);

        bool CheckIfEntityExists(string listId, string fileTypeName, int fileNumber);
        bool CheckIfTableExists(string tablename);
        void DropTable(string name);
        void UpdateUserLastLoggedIn(string username);
        void DeleteOldRecords(string listId);
        void DeleteOldUserTables(string appVersion);

        List<string> GetAllTableNames();
    }
}
