// Stand-in for the Solrovan host's services: its database (a SQLite file named by the SOLROVAN_DB setting,
// made from schema.sql when missing), its category browser and its debug log; with the host's enums.
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using Solrovan.Sys;

namespace Solrovan
{
    public enum MediaType
    {
        Commercial = 1,
        Jingle,
        Music,
        Program,
        News
    }

    public static class SolrovanEnvironment
    {
        public static class MdbEngineImpl
        {
            public const string DB_PATH_SETTING = "SOLROVAN_DB";
            private const string CATEGORY_ATTRIBUTE_ID = "1";

            /// <summary>
            /// The connection string of the host's database, created from schema.sql when missing.
            /// </summary>
            public static string GetDbConnectionString(DB_STR_TYPE type)
            {
                var path = Environment.GetEnvironmentVariable(DB_PATH_SETTING);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(AppContext.BaseDirectory, "solrovan.db");
                }

                var connection_string = new SqliteConnectionStringBuilder { DataSource = path }.ToString();
                if (!File.Exists(path))
                {
                    using var schema = new StreamReader(typeof(MdbEngineImpl).Assembly.GetManifestResourceStream("schema.sql"));
                    using var connection = new SqliteConnection(connection_string);
                    connection.Open();
                    using var command = connection.CreateCommand();
                    command.CommandText = schema.ReadToEnd();
                    command.ExecuteNonQuery();
                }

                return connection_string;
            }

            /// <summary>
            /// The host's category browser: picks the categories (attribute 1) of the asked type and gives their names.
            /// </summary>
            public static bool BrowseForDbCategories(int parent_window, MediaType type, ref MediaType selected_type, ref string[] names)
            {
                using var connection = new SqliteConnection(GetDbConnectionString(DB_STR_TYPE.SYS));
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = $"SELECT Name FROM ATTRIB_VALS WHERE attr_id = {CATEGORY_ATTRIBUTE_ID} AND Type = $type ORDER BY id;";
                command.Parameters.AddWithValue("$type", (int)type);

                var found = new List<string>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read()) found.Add(reader.GetString(0));
                }

                if (found.Count == 0) return false;

                selected_type = type;
                names = found.ToArray();
                return true;
            }
        }
    }

    public static class D23Environment
    {
        public static class DebugLogImpl
        {
            /// <summary>
            /// The host's debug log: a line on standard error.
            /// </summary>
            public static void DoDbgLog(string module, string component, string message, EVT_LOG_TYPE log_type)
            {
                Console.Error.WriteLine($"{DateTime.Now:O} {log_type} {module}/{component}: {message}");
            }
        }
    }
}

namespace Solrovan.Sys
{
    public enum EVT_LOG_TYPE
    {
        Error
    }

    public enum DB_STR_TYPE
    {
        SYS
    }
}

namespace D3API.ClientObjects.Playbacks
{
    public enum MediaTypes
    {
        None = 0,
        Commercials,
        News,
        Playlist,
        Music,
        DayPartObject
    }
}
