/*
 * Helpers that copy a command's parameters into an array and render them as text.
 */
using System.Linq;
using Microsoft.Data.Sqlite;

namespace SYNOLIO.Mobile.Client.Persistance
{
    public static class SQLiteStorageExtensions
    {
        public static SqliteParameter[] ToArray(this SqliteParameterCollection parameters)
        {
            var value = new SqliteParameter[parameters.Count];
            for (var i = 0; i < parameters.Count; ++i)
            {
                value[i] = parameters[i];
            }

            return value;
        }

        public static string ToParametersString(this SqliteParameter[] parameters)
        {
            if (parameters == null)
                return string.Empty;

            return string.Join(", ", parameters
                .Where(p => p.Value != null)
                .Select(p => p.ParameterName + ": " + p.Value?.ToString()));
        }
    }
}
