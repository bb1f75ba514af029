namespace PriteTra.Cli {
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Microsoft.Data.Sqlite;


    /// <summary>
    /// Keeps log records in a SQLite file and answers queries and counts over them. Every callback
    /// runs on the caller's thread before the method returns.
    /// </summary>
    [ComVisible(true)]
    public class PriteTraServiceCli : IPriteTraMessageSinkCli, IPriteTraMessageSourceCli {
        private const string Schema = "CREATE TABLE IF NOT EXISTS log_records (id INTEGER PRIMARY KEY AUTOINCREMENT, "
            + "timestamp TEXT NOT NULL, level TEXT NOT NULL, module TEXT, process_name TEXT, session_id TEXT, "
            + "message TEXT NOT NULL, synced INTEGER NOT NULL DEFAULT 0)";

        private const string Columns = "timestamp, level, module, process_name, session_id, message";

        private readonly string connectionString;

        public PriteTraServiceCli(string databasePath) {
            connectionString = new SqliteConnectionStringBuilder { DataSource = databasePath }.ToString();
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = connection.CreateCommand()) {
                command.CommandText = Schema;
                command.ExecuteNonQuery();
            }
        }

        public void LogMessage(LogRecordCli @record, LogMessageCallbackCli callback) {
            LogMessages(new List<LogRecordCli> { @record }, (success, errorMessage) => callback(success, errorMessage));
        }

        public void LogMessages(List<LogRecordCli> records, BatchLogMessageCallbackCli callback) {
            string error = null;
            try {
                using (SqliteConnection connection = Open())
                using (SqliteTransaction transaction = connection.BeginTransaction()) {
                    foreach (LogRecordCli @record in records) {
                        using (SqliteCommand command = connection.CreateCommand()) {
                            command.Transaction = transaction;
                            command.CommandText = "INSERT INTO log_records (" + Columns + ") VALUES ($p0, $p1, $p2, $p3, $p4, $p5)";
                            string[] values = { @record.Timestamp, @record.Level, @record.Module, @record.ProcessName, @record.SessionId, @record.Message };
                            for (int i = 0; i < values.Length; i++) {
                                command.Parameters.AddWithValue("$p" + i, (object)values[i] ?? DBNull.Value);
                            }
                            command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
            } catch (Exception e) {
                error = e.Message;
            }
            callback(error == null, error);
        }

        public void QueryAllMessages(QueryMessagesCallbackCli callback) {
            QueryMessages(new LogMessageQueryFilterCli(), callback);
        }

        public void QueryMessagesByLevel(string level, QueryMessagesCallbackCli callback) {
            QueryMessages(new LogMessageQueryFilterCli { Level = level }, callback);
        }

        public void QueryMessagesByModuleName(string moduleName, QueryMessagesCallbackCli callback) {
            QueryMessages(new LogMessageQueryFilterCli { Module = moduleName }, callback);
        }

        public void QueryMessagesByTimeRange(string timeFrom, string timeTo, QueryMessagesCallbackCli callback) {
            QueryMessages(new LogMessageQueryFilterCli { TimeFrom = timeFrom, TimeTo = timeTo }, callback);
        }

        public void QueryMessages(LogMessageQueryFilterCli filter, QueryMessagesCallbackCli callback) {
            List<LogRecordCli> records;
            try {
                using (SqliteConnection connection = Open())
                using (SqliteCommand command = connection.CreateCommand()) {
                    command.CommandText = "SELECT " + Columns + ", id FROM log_records" + Where(command, filter)
                        + " ORDER BY id LIMIT $limit OFFSET $offset";
                    command.Parameters.AddWithValue("$limit", filter.Limit == 0 ? -1 : (long)filter.Limit);
                    command.Parameters.AddWithValue("$offset", (long)filter.Offset);
                    records = Read(command, null);
                }
            } catch (Exception e) {
                callback(new List<LogRecordCli>(), false, e.Message);
                return;
            }
            callback(records, true, null);
        }

        public void GetMessageCount(MessageCountCallbackCli callback) {
            GetMessageCount(new LogMessageQueryFilterCli(), callback);
        }

        public void GetMessageCount(LogMessageQueryFilterCli filter, MessageCountCallbackCli callback) {
            ulong count;
            try {
                using (SqliteConnection connection = Open())
                using (SqliteCommand command = connection.CreateCommand()) {
                    command.CommandText = "SELECT COUNT(*) FROM log_records" + Where(command, filter);
                    count = Convert.ToUInt64(command.ExecuteScalar());
                }
            } catch (Exception e) {
                callback(0, false, e.Message);
                return;
            }
            callback(count, true, null);
        }

        private SqliteConnection Open() {
            SqliteConnection connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }

        // Each non-empty field of the filter adds a condition and binds its value as a parameter.
        private static string Where(SqliteCommand command, LogMessageQueryFilterCli filter) {
            List<string> conditions = new List<string>();
            string[,] tests = {
                { "level =", filter.Level }, { "module =", filter.Module }, { "process_name =", filter.ProcessName },
                { "session_id =", filter.SessionId }, { "timestamp >=", filter.TimeFrom }, { "timestamp <=", filter.TimeTo },
            };
            for (int i = 0; i < tests.GetLength(0); i++) {
                if (!string.IsNullOrEmpty(tests[i, 1])) {
                    conditions.Add(tests[i, 0] + " $f" + i);
                    command.Parameters.AddWithValue("$f" + i, tests[i, 1]);
                }
            }
            return conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions);
        }

        // Reads rows selected as Columns followed by id; the ids go to the given list when there is one.
        private static List<LogRecordCli> Read(SqliteCommand command, List<long> ids) {
            List<LogRecordCli> records = new List<LogRecordCli>();
            using (SqliteDataReader reader = command.ExecuteReader()) {
                while (reader.Read()) {
                    string[] values = new string[6];
                    for (int i = 0; i < values.Length; i++) {
                        values[i] = reader.IsDBNull(i) ? null : reader.GetString(i);
                    }
                    ids?.Add(reader.GetInt64(6));
                    records.Add(new LogRecordCli {
                        Timestamp = values[0], Level = values[1], Module = values[2],
                        ProcessName = values[3], SessionId = values[4], Message = values[5],
                    });
                }
            }
            return records;
        }
    }
}
