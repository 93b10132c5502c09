/*
 * Builds the SQL text used by SQLiteStorage: schema for the item, user and sequence tables,
 * per-item reads and writes on the item table, and sqlite_master queries for cleanup. Most scripts
 * put the table name inside double quotes. Row keys are passed as the @list_id, @fileTypeName_id,
 * @fileNumber_id and @content_blob parameters, while usernames and list ids written directly into
 * the text go through EscapeQuotes. PrepareCommand binds a script and its parameters to a command.
 */
using Microsoft.Data.Sqlite;

namespace SYNOLIO.Mobile.Client.Persistance
{
    public static class SQLiteUtils
    {
        public const string SYNOLIODatabaseName = "SYNOLIO.db";

        /// <summary>
        /// Each row is keyed by list, type and number. SQLiteDbAccess reads columns by position, so
        /// fileNumber_id must stay third and content_blob fourth.
        /// </summary>
        public static string CreateTableScript(string tableName)
        {
            return $"create table if not exists \"{tableName}\" " +
                   $"(list_id integer not null, fileTypeName_id integer not null, fileNumber_id integer not null, content_blob text not null, date_created text not null, " +
                   $"primary key (list_id, fileTypeName_id, fileNumber_id) )";
        }

        public static string DropTableScript(string tablename)
        {
            return $"drop table if exists \"{tablename}\" ";
        }

        public static string GetAllTableNames()
        {
            return "SELECT name FROM sqlite_schema WHERE type = 'table' AND name NOT LIKE 'sqlite_%'";
        }

        /// <summary>
        /// Yields the text 'True' or 'False', which CheckIfTableExists parses with bool.TryParse.
        /// </summary>
        public static string CheckIfTableExistScript(string tableName)
        {
            return $"select " +
                $"case when count(*)=1 " +
                $"then 'True' " +
                $"else 'False' end " +
                $"from (select name from sqlite_master where type='table' and name = \"{tableName}\") ";
        }

        public static string CheckIfPrimaryKeyExistScript(string tableName)
        {
            return $"select exists(select 1 from \"{tableName}\" where list_id = @list_id and fileTypeName_id = @fileTypeName_id and fileNumber_id = @fileNumber_id collate nocase) limit 1";
        }

        /// <summary>
        /// Insert or replace overwrites a row with the same key, and that row's date_created is
        /// reset to now.
        /// </summary>
        public static string InsertItemIntoTableScript(string tableName)
        {
            return $"insert or replace into \"{tableName}\" (list_id, fileTypeName_id, fileNumber_id, content_blob, date_created) " +
                   $"values (@list_id, @fileTypeName_id, @fileNumber_id, @content_blob, datetime('now'))";
        }

        public static string UpdateItemIntoTableScript(string tableName)
        {
            return $@"update {tableName}
                set content_blob = @content_blob
                where list_id = @list_id and 
                      fileTypeName_id = @fileTypeName_id and 
                      fileNumber_id = @fileNumber_id";
        }

        public static string DeleteItemFromTableScript(string tableName)
        {
            return $"delete from \"{tableName}\" where list_id = @list_id and fileTypeName_id = @fileTypeName_id and fileNumber_id = @fileNumber_id";
        }

        public static string SelectItemsIds(string tableName, string fileNumber_ids)
        {
            return $"select fileNumber_id from \"{tableName}\" where list_id = @list_id and fileTypeName_id = @fileTypeName_id and fileNumber_id in ({fileNumber_ids})";
        }

        public static string DeleteItemsFromTableScript(string tableName, string fileNumber_ids)
        {
            return $"delete from \"{tableName}\" where list_id = @list_id and fileTypeName_id = @fileTypeName_id and fileNumber_id in ({fileNumber_ids})";
        }

        public static string DeleteListFromTableScript(string tableName)
        {
            return $"delete from \"{tableName}\" where list_id = @list_id and fileTypeName_id = @fileTypeName_id";
        }

        public static string GetItemFromTableScript(string tableName)
        {
            return $"select * from \"{tableName}\" where list_id = @list_id and fileTypeName_id = @fileTypeName_id and fileNumber_id = @fileNumber_id";
        }

        public static string CountForDataTypeScript(string tableName)
        {
            return $"select count(*) from \"{tableName}\" where list_id = @list_id and fileTypeName_id = @fileTypeName_id";
        }

        /// <summary>
        /// Writes max(next_id) + 1 for the name, starting at 1 when no row exists. table_name is
        /// the primary key, so the replace keeps one row per name. Example: next_id 5 becomes 6.
        /// </summary>
        public static string CreateNextTableId()
        {
            return "INSERT OR REPLACE INTO SEQUENCE_TABLE(next_id, table_name) values((select IFNULL((select max(next_id) from SEQUENCE_TABLE where table_name = @fileTypeName_id), 0) + 1), @fileTypeName_id)";
        }

        public static string SelectNextTableId(string tableName)
        {
            return "select max(next_id) from SEQUENCE_TABLE where table_name = @fileTypeName_id";
        }

        public static string GetListScript(string tableName)
        {
            return $@"select * from ""{tableName}"" where list_id = @list_id and fileTypeName_id = @fileTypeName_id";
        }

        public static string CreateUserTable()
        {
            return $@"
        CREATE TABLE IF NOT EXISTS UserConfiguration
          (username text not null, last_logged_in text not null, primary key (username))";
        }

        public static string CreateSequenceTable()
        {
            return $@"
        CREATE TABLE IF NOT EXISTS SEQUENCE_TABLE
          (next_id integer not null, table_name text primary key)";
        }

        public static string UpdateUserTable(string username)
        {
            return $@"INSERT OR REPLACE INTO UserConfiguration (username, last_logged_in) VALUES (""{EscapeQuotes(username)}"", datetime('now'))";
        }

        /// <summary>
        /// Compares stored text timestamps with a cutoff, which works because datetime output sorts
        /// as text. Example: days 30 selects users last seen 30 or more days ago, excluding the
        /// current user case-insensitively.
        /// </summary>
        public static string GetUsersLastLoggedIn(int days, string currentUser)
        {
            return $@"SELECT username FROM UserConfiguration WHERE LOWER(username) != LOWER(""{EscapeQuotes(currentUser)}"") AND last_logged_in <= datetime(""now"", ""-{days} day"")";
        }

        public static string GetAllUserTables()
        {
            // "_" and "%" inside @username are passed escaped with "\", so they match only themselves.
            return @"SELECT name FROM sqlite_master WHERE type=""table"" AND name LIKE ""user"" || @username || ""%"" ESCAPE ""\""";
        }

        /// <summary>
        /// listId is written into the text after EscapeQuotes; days sets the age cutoff on
        /// date_created.
        /// </summary>
        public static string DeleteOldRecords(string tableName, string listId, int days)
        {
            return $@"DELETE FROM ""{tableName}"" WHERE list_id = ""{EscapeQuotes(listId)}"" AND date_created <= datetime(""now"", ""-{days} day"")";
        }

        /// <summary>
        /// Example: 12, Note and L1 give 12_Note_L1.
        /// </summary>
        public static string GetPrimaryKey(string fileId, string fileTypeName, string listId)
        {
            return fileId + "_" + fileTypeName + "_" + listId;
        }

        /// <summary>
        /// Appends the parameters to the command in the given order, so positions in Parameters
        /// follow the array order, which BulkExecuteNonQuery relies on.
        /// </summary>
        public static void PrepareCommand(this SqliteCommand command, string commandText, params SqliteParameter[] parameters)
        {
            command.CommandText = commandText;
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    command.Parameters.Add(parameter);
                }
            }
        }

        /// <summary>
        /// Removes the dots from the version and appends _encrypted, then selects tables ending in
        /// _encrypted but not in that suffix. Example: 2.3.1 gives 231_encrypted.
        /// </summary>
        public static string GetOldTablesQuery(string appVersion)
        {
            string rootDataPath = appVersion.Replace(".", string.Empty) + "_encrypted";

            return $@"
             SELECT name FROM sqlite_master
             WHERE type = 'table' 
             AND name NOT LIKE '%{rootDataPath}'
             AND NAME LIKE '%_encrypted'
             ";
        }

        /// <summary>
        /// Doubles each double quote so the value stays inside the double-quoted token it is placed
        /// in; null stays null.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            return value?.Replace("\"", "\"\"");
        }
    }
}
