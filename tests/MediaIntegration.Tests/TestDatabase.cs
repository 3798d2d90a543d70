/*
 * Gives each test a throwaway database. The constructor builds a fresh temp file from the schema
 * plus the caller's rows. Execute and Scalar each open a short-lived connection for a single
 * command, and Dispose removes the file. Tests must dispose the object, for example with using, or
 * the temp files remain.
 */
using System;
using System.IO;
using Microsoft.Data.Sqlite;

namespace MediaIntegration.Tests
{
    /// <summary>
    /// A SQLite file of its own made from stubs/schema.sql and the rows a test gives.
    /// </summary>
    internal sealed class TestDatabase : IDisposable
    {
        /// <summary>
        /// Seeds one active API user, 100, linked to a covenantee, attribute values, schedules, a
        /// play block and three players. It also seeds a deleted user, 101, with nulls in its
        /// optional columns.
        /// </summary>
        public const string API_USERS = @"
            INSERT INTO NETWORKS (id, name) VALUES (1, 'North'), (2, 'South');
            INSERT INTO SCHEDULES (id, name, network_id) VALUES (10, 'Morning', 1), (11, 'Evening', 1), (20, 'Night', 2);
            INSERT INTO mp_tariff_scales (id, name, network_id) VALUES (30, 'Base', 1), (31, 'Prime', 1);
            INSERT INTO USERS (id, Login, FullName) VALUES (5, 'ivan', 'Ivan Petrov'), (6, 'olga', 'Olga Sidorova');
            INSERT INTO mp_covenantees (id, users_id, name) VALUES (40, 5, 'ExtApiUser__Radio');
            INSERT INTO ATTRIB_VALS (id, Name, Type, attr_id) VALUES (50, 'Ads', 1, 1), (51, 'Songs', 3, 1), (52, 'Ads', 1, 2);
            INSERT INTO ApiUsers (id, networkId, covenanteeId, type, name, details, apiKey, configJson, phCategoryId, deleted, canReadAnyPh)
            VALUES (100, 1, 40, 3, 'Radio', 'Site', 'key-1', '{""allowedBlocks"":1}', 50, 0, 1),
                   (101, 1, NULL, 1, 'Gone', NULL, 'key-2', NULL, NULL, 1, 0);
            INSERT INTO ApiUser_AttribVals (id, apiUserId, attribValsId) VALUES (60, 100, 50), (61, 100, 51);
            INSERT INTO ApiUser_Schedules (id, apiUserId, scheduleId, tariffScaleId) VALUES (70, 100, 10, 30), (71, 100, 11, 30);
            INSERT INTO ApiUsers_PlayBlocks (id, api_user_id, play_block_id) VALUES (80, 100, 900);
            INSERT INTO dmdb_Players (id, apiUserId, extPlayerId, name, isBase, isInternetStreamMode)
            VALUES (90, 100, 'P1', 'Stream 1', 1, 1), (91, 100, 'P2', 'Stream 2', 0, 1), (92, 100, 'P3', 'Studio', 0, 0);";

        /// <summary>
        /// A new Guid for each instance keeps parallel tests from sharing a file.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), $"mediaintegration-{Guid.NewGuid():N}.db");

        public TestDatabase(string rows)
        {
            // Pooling is off so that closing a connection releases the file, which lets Dispose
            // delete it.
            ConnectionString = new SqliteConnectionStringBuilder { DataSource = _path, Pooling = false }.ToString();
            // The schema and the rows run as one multi-statement command; schema.sql is read from
            // the test output folder.
            Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")) + rows);
        }

        public string ConnectionString { get; }

        public void Execute(string sql)
        {
            using var connection = new SqliteConnection(ConnectionString);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            command.ExecuteNonQuery();
        }

        public long Scalar(string sql)
        {
            using var connection = new SqliteConnection(ConnectionString);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            // SQLite returns integers as Int64; a NULL or non-integer result makes this cast
            // throw.
            return (long)command.ExecuteScalar();
        }

        public void Dispose() => File.Delete(_path);
    }
}
