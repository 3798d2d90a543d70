// Stand-in for SQL Server's client: a SQLite connection whose commands turn the T-SQL forms that the
// project's queries use (TOP 1, and SELECT CAST(SCOPE_IDENTITY() AS INT) after an INSERT) into SQLite's.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnection : SqliteConnection
    {
        public SqlConnection(string connection_string) : base(connection_string)
        {
        }

        public override SqliteCommand CreateCommand()
        {
            using var command = base.CreateCommand();
            return new TSqlCommand { Connection = this, Transaction = command.Transaction, CommandTimeout = command.CommandTimeout };
        }

        private sealed class TSqlCommand : SqliteCommand
        {
            public override string CommandText
            {
                get => base.CommandText;
                set => base.CommandText = ToSqlite(value);
            }

            private static string ToSqlite(string text)
            {
                text = Regex.Replace(text, @"SELECT\s+CAST\(SCOPE_IDENTITY\(\)\s+AS\s+INT\)", "; SELECT last_insert_rowid()", RegexOptions.IgnoreCase);

                if (Regex.IsMatch(text, @"\bTOP\s+1\b", RegexOptions.IgnoreCase))
                {
                    text = Regex.Replace(text, @"\bTOP\s+1\b", "", RegexOptions.IgnoreCase).Trim().TrimEnd(';') + " LIMIT 1;";
                }

                return text;
            }
        }
    }
}
