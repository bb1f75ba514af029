/*
 * Stores log records in a SQLite table, reads them back through filtered, paged queries and
 * counts, and uploads the unsynced ones in batches by POST to the server's /logs path. Each
 * operation opens its own connection through Open, and Where and Select build the SQL that
 * queries, counts and sync cycles share. RunCycle runs either from TriggerImmediateSync on the
 * caller's thread or from a periodic Timer, and it reads baseUrl, networkAccessEnabled, config and
 * observer, which the Configure and Set methods replace. A record gets synced = 1 only after the
 * server accepts its batch, so a failed cycle leaves it pending for the next one.
 */
namespace PriteTra.Cli {
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.Json;
    using System.Threading;
    using CrtImplementationDetails;
    using Microsoft.Data.Sqlite;


    /// <summary>
    /// Keeps log records in a SQLite file, answers queries and counts over them, and uploads the
    /// pending ones to a log server in batches. Every callback runs on the caller's thread before
    /// the method returns; sync events come from the thread that runs the cycle.
    /// </summary>
    [ComVisible(true)]
    public class PriteTraServiceCli : IPriteTraMessageSinkCli, IPriteTraMessageSourceCli,
        IGalretiaLogNetworkingConfigurableCli, IGalretiaLogSyncConfigurableCli {
        /// <summary>
        /// The autoincrement id fixes insertion order for queries and batches, and synced starts at
        /// 0 and becomes 1 after upload. timestamp, level and message are NOT NULL, so a record
        /// with any of them null is refused.
        /// </summary>
        private const string Schema = "CREATE TABLE IF NOT EXISTS log_records (id INTEGER PRIMARY KEY AUTOINCREMENT, "
            + "timestamp TEXT NOT NULL, level TEXT NOT NULL, module TEXT, process_name TEXT, session_id TEXT, "
            + "message TEXT NOT NULL, synced INTEGER NOT NULL DEFAULT 0)";

        /// <summary>
        /// The order here must match the values bound in LogMessages and the indices 0 to 5 read in
        /// Select, which appends id as column 6.
        /// </summary>
        private const string Columns = "timestamp, level, module, process_name, session_id, message";

        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// IncludeFields makes the public fields of LogRecordCli serialize, and the camel-case
        /// policy names them timestamp, level, module, processName, sessionId and message in the
        /// request body.
        /// </summary>
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions {
            IncludeFields = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        };

        private readonly string connectionString;

        /// <summary>
        /// Held for a whole cycle, so a timer tick and TriggerImmediateSync run one after the other
        /// and never upload the same pending rows at once.
        /// </summary>
        private readonly object cycleLock = new object();

        /// <summary>
        /// Guards config, syncEnabled and the timer while the timer is replaced; StopTimer takes it
        /// again, which Monitor allows on the same thread.
        /// </summary>
        private readonly object timerLock = new object();

        private IGalretiaUtilsLoggerDelegateCli logger;

        private string baseUrl;

        private bool networkAccessEnabled = true;

        private SyncConfigCli config;

        private bool syncEnabled;

        private Timer timer;

        private SyncEventCallbackCli observer;

        /// <summary>
        /// Kept only in memory, so it starts at 0 for each instance.
        /// </summary>
        private ulong failedSyncCount;

        /// <summary>
        /// Round-trip UTC time of the last cycle that ended without error.
        /// </summary>
        private string lastSyncTime = "";

        public PriteTraServiceCli(string databasePath) {
            connectionString = new SqliteConnectionStringBuilder { DataSource = databasePath }.ToString();
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = connection.CreateCommand()) {
                command.CommandText = Schema;
                command.ExecuteNonQuery();
            }
            // Registers a handler that disposes any periodic timer through StopTimer.
            ModuleUninitializer._ModuleUninitializer.AddHandler((sender, arguments) => StopTimer());
        }

        public void LogMessage(LogRecordCli @record, LogMessageCallbackCli callback) {
            // A single record uses the same transaction path as a batch; the lambda adapts the
            // batch callback type to the single-record one.
            LogMessages(new List<LogRecordCli> { @record }, (success, errorMessage) => callback(success, errorMessage));
        }

        public void LogMessages(List<LogRecordCli> records, BatchLogMessageCallbackCli callback) {
            string error = null;
            try {
                // All inserts share one transaction. If any record fails, for example one with a
                // null Message against the NOT NULL column, the transaction is disposed without
                // Commit, so none of the batch is stored and the callback gets false with the
                // exception message. An empty list commits nothing and reports success.
                using (SqliteConnection connection = Open())
                using (SqliteTransaction transaction = connection.BeginTransaction())
                using (SqliteCommand command = connection.CreateCommand()) {
                    command.Transaction = transaction;
                    command.CommandText = "INSERT INTO log_records (" + Columns + ") VALUES ($p0, $p1, $p2, $p3, $p4, $p5)";
                    foreach (LogRecordCli @record in records) {
                        string[] values = { @record.Timestamp, @record.Level, @record.Module, @record.ProcessName, @record.SessionId, @record.Message };
                        // The same command text is reused, with its parameters rebound for each
                        // record.
                        command.Parameters.Clear();
                        for (int i = 0; i < values.Length; i++) {
                            // A null field is bound as SQL NULL, which the schema accepts only for
                            // module, process_name and session_id.
                            command.Parameters.AddWithValue("$p" + i, (object)values[i] ?? DBNull.Value);
                        }
                        command.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
            } catch (Exception e) {
                error = e.Message;
            }
            // Runs after the connection is closed, on the calling thread, whether the insert
            // worked or not.
            callback(error == null, error);
        }

        public void QueryAllMessages(QueryMessagesCallbackCli callback) {
            // A new filter has no field set, so Where adds no condition and all records match.
            QueryMessages(new LogMessageQueryFilterCli(), callback);
        }

        public void QueryMessagesByLevel(string level, QueryMessagesCallbackCli callback) {
            QueryMessages(new LogMessageQueryFilterCli { Level = level }, callback);
        }

        public void QueryMessagesByModuleName(string moduleName, QueryMessagesCallbackCli callback) {
            QueryMessages(new LogMessageQueryFilterCli { Module = moduleName }, callback);
        }

        public void QueryMessagesByTimeRange(string timeFrom, string timeTo, QueryMessagesCallbackCli callback) {
            // Both bounds are inclusive and compared as text, so they fit ISO 8601 timestamps
            // written in the same form.
            QueryMessages(new LogMessageQueryFilterCli { TimeFrom = timeFrom, TimeTo = timeTo }, callback);
        }

        public void QueryMessages(LogMessageQueryFilterCli filter, QueryMessagesCallbackCli callback) {
            List<LogRecordCli> records;
            try {
                // The lambda lets Where add its parameters to the command that Select creates
                // while the SQL text is built.
                records = Select(command => Where(command, filter), filter.Limit, filter.Offset, null);
            } catch (Exception e) {
                // On failure the callback still gets a list, an empty one.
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
                    // Only the field conditions apply; Limit and Offset are not used here, so a
                    // page filter counts every match.
                    command.CommandText = "SELECT COUNT(*) FROM log_records" + Where(command, filter);
                    count = Convert.ToUInt64(command.ExecuteScalar());
                }
            } catch (Exception e) {
                callback(0, false, e.Message);
                return;
            }
            callback(count, true, null);
        }

        /// <summary>
        /// Only stores the values; each cycle reads baseUrl when it starts, so a change applies
        /// from the next cycle.
        /// </summary>
        public void ConfigureNetworking(IGalretiaUtilsLoggerDelegateCli loggerDelegate, string baseUrl) {
            logger = loggerDelegate;
            this.baseUrl = baseUrl;
        }

        /// <summary>
        /// With no base URL, later cycles end in CycleError without contacting the server.
        /// </summary>
        public void ClearNetworkingConfiguration() {
            logger = null;
            baseUrl = null;
        }

        /// <summary>
        /// Checked at the start of each cycle; false makes cycles fail before any request.
        /// </summary>
        public void setNetworkAccessEnabled(bool enabled) {
            networkAccessEnabled = enabled;
        }

        public bool isNetworkAccessEnabled() {
            return networkAccessEnabled;
        }

        public void ConfigureSyncManager(SyncConfigCli config) {
            // With sync on, a new config restarts the timer at its SyncIntervalSeconds; otherwise
            // the config waits until sync is turned on. Every later cycle reads BatchSize and
            // ClientRole from it.
            lock (timerLock) {
                this.config = config;
                if (syncEnabled) {
                    StartTimer();
                }
            }
        }

        public bool IsSyncEnabled() {
            return syncEnabled;
        }

        public void SetSyncEnabled(bool enabled) {
            lock (timerLock) {
                syncEnabled = enabled;
                // Called for both values: StartTimer first stops any timer and starts a new one
                // only when sync is enabled, so false leaves no timer.
                StartTimer();
            }
        }

        public void TriggerImmediateSync() {
            // Runs one whole cycle on the calling thread and returns when it ends, first waiting
            // for any cycle already running on a timer thread.
            if (syncEnabled) {
                RunCycle();
            }
        }

        public void SetSyncObserver(IGalretiaLogSyncObserverCli observer) {
            // Stores the observer's method as the callback, replacing any callback set before.
            this.observer = observer.OnSyncEvent;
        }

        public void SetSyncObserver(SyncEventCallbackCli callback) {
            observer = callback;
        }

        public void RemoveSyncObserver() {
            // Cycles still run and update the counters, but raise no events.
            observer = null;
        }

        public SyncStatsCli GetSyncStats() {
            ulong synced, pending;
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = connection.CreateCommand()) {
                // synced is the sum of the 0/1 flags, and pending is the rest of the rows. With 5
                // records of which 3 are uploaded, SUM gives 3 and COUNT gives 5, so pending is 2.
                // IFNULL turns the NULL that SUM returns on an empty table into 0.
                command.CommandText = "SELECT IFNULL(SUM(synced), 0), COUNT(*) FROM log_records";
                using (SqliteDataReader reader = command.ExecuteReader()) {
                    reader.Read();
                    synced = (ulong)reader.GetInt64(0);
                    pending = (ulong)reader.GetInt64(1) - synced;
                }
            }
            // failedSyncCount and lastSyncTime come from memory, not from the file.
            return new SyncStatsCli {
                SyncedMessageCount = synced, PendingMessageCount = pending,
                FailedSyncCount = failedSyncCount, LastSyncTime = lastSyncTime,
            };
        }

        // Replaces the timer by one for the current interval while sync is on.
        private void StartTimer() {
            StopTimer();
            // An interval of 0 leaves no timer, so cycles then run only through
            // TriggerImmediateSync.
            if (syncEnabled && config.SyncIntervalSeconds > 0) {
                TimeSpan period = TimeSpan.FromSeconds(config.SyncIntervalSeconds);
                // The due time equals the period, so the first tick comes one full interval after
                // start; ticks call RunCycle on thread-pool threads.
                timer = new Timer(state => RunCycle(), null, period, period);
            }
        }

        private void StopTimer() {
            lock (timerLock) {
                // Dispose stops further ticks; a tick already running still finishes its cycle.
                timer?.Dispose();
                timer = null;
            }
        }

        // Uploads the pending records batch by batch until none is left or an upload fails.
        private void RunCycle() {
            // Serializes cycles, so a second caller waits for the running one to end.
            lock (cycleLock) {
                Raise(SyncEventTypeCli.CycleStarted, 0, null);
                // Read once, so every batch in this cycle goes to the same server.
                string url = baseUrl;
                // A disabled network or a missing URL sets error up front, which skips the loop.
                // The cycle then raises CycleStarted and CycleError with count 0 and counts as
                // failed.
                string error = !networkAccessEnabled ? "Network access is disabled."
                    : string.IsNullOrEmpty(url) ? "No base URL is configured." : null;
                ulong total = 0;
                try {
                    while (error == null) {
                        List<long> ids = new List<long>();
                        // Reads from offset 0 each time, because uploaded rows are marked before
                        // the next read. BatchSize 0 reads all pending rows at once. Example: 5
                        // pending rows at BatchSize 2 give batches of 2, 2 and 1, then an empty
                        // read ends the loop.
                        List<LogRecordCli> batch = Select(command => " WHERE synced = 0", config.BatchSize, 0, ids);
                        if (batch.Count == 0) {
                            break;
                        }
                        ulong count = (ulong)batch.Count;
                        Raise(SyncEventTypeCli.BatchStarted, count, null);
                        error = Upload(url, batch);
                        // The failed batch stays unsynced and the loop stops; batches uploaded
                        // earlier in this cycle stay synced.
                        if (error != null) {
                            Raise(SyncEventTypeCli.BatchError, count, error);
                            break;
                        }
                        using (SqliteConnection connection = Open())
                        using (SqliteCommand command = connection.CreateCommand()) {
                            // The batch holds the lowest unsynced ids in order, so every unsynced
                            // id between its first and last belongs to it, and the range marks
                            // exactly those rows.
                            command.CommandText = "UPDATE log_records SET synced = 1 WHERE id BETWEEN $first AND $last AND synced = 0";
                            command.Parameters.AddWithValue("$first", ids[0]);
                            command.Parameters.AddWithValue("$last", ids[ids.Count - 1]);
                            command.ExecuteNonQuery();
                        }
                        total += count;
                        Raise(SyncEventTypeCli.BatchCompleted, count, null);
                    }
                } catch (Exception e) {
                    // A database error while reading or marking also ends the cycle as failed.
                    error = e.Message;
                }
                if (error != null) {
                    // CycleError reports how many records were uploaded before the failure, and
                    // lastSyncTime keeps its earlier value.
                    failedSyncCount++;
                    Raise(SyncEventTypeCli.CycleError, total, error);
                } else {
                    // Set only when nothing failed, including a cycle that found no pending
                    // record.
                    lastSyncTime = DateTime.UtcNow.ToString("o");
                    Raise(SyncEventTypeCli.CycleCompleted, total, null);
                }
            }
        }

        // Posts one batch; returns null when the server took it, else the error.
        private string Upload(string url, List<LogRecordCli> batch) {
            try {
                // The body is {clientRole, messages}: the role as its enum name, such as
                // CWAAndroid, and the records with camel-case field names.
                string body = JsonSerializer.Serialize(new { clientRole = config.ClientRole.ToString(), messages = batch }, Json);
                using (StringContent content = new StringContent(body, Encoding.UTF8, "application/json"))
                using (HttpResponseMessage response = Http.PostAsync(url.TrimEnd('/') + "/logs", content).GetAwaiter().GetResult()) {
                    // A non-success status throws here and reaches the catch the same way a
                    // connection failure does.
                    response.EnsureSuccessStatusCode();
                }
            } catch (Exception e) {
                // Goes to the networking delegate, if one is set, with the method name and line
                // filled in from this call site.
                LogError("Uploading " + batch.Count + " records failed: " + e.Message);
                return e.Message;
            }
            LogInfo("Uploaded " + batch.Count + " records.");
            return null;
        }

        private void Raise(SyncEventTypeCli eventType, ulong messageCount, string errorMessage) {
            // observer is read once; with none set, the event is dropped.
            observer?.Invoke(new SyncEventInfoCli { EventType = eventType, MessageCount = messageCount, ErrorMessage = errorMessage });
        }

        /// <summary>
        /// The compiler fills file, member name and line from the call site; with no logger set,
        /// nothing is written.
        /// </summary>
        private void LogInfo(string message, [CallerFilePath] string file = "", [CallerMemberName] string function = "", [CallerLineNumber] int line = 0) {
            logger?.LogInfo(file, function, message, (uint)line);
        }

        private void LogError(string message, [CallerFilePath] string file = "", [CallerMemberName] string function = "", [CallerLineNumber] int line = 0) {
            logger?.LogError(file, function, message, (uint)line);
        }

        private SqliteConnection Open() {
            // Each call returns a new open connection that the caller disposes, so no connection
            // is kept between operations.
            SqliteConnection connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }

        // Each non-empty field of the filter adds a condition and binds its value as a parameter.
        private static string Where(SqliteCommand command, LogMessageQueryFilterCli filter) {
            List<string> conditions = new List<string>();
            // Each row pairs a SQL test with a filter value, and the row index names the parameter
            // $f0 to $f5, so names never clash. Example: Level INFO and TimeTo T give " WHERE
            // level = $f0 AND timestamp <= $f5".
            string[,] tests = {
                { "level =", filter.Level }, { "module =", filter.Module }, { "process_name =", filter.ProcessName },
                { "session_id =", filter.SessionId }, { "timestamp >=", filter.TimeFrom }, { "timestamp <=", filter.TimeTo },
            };
            for (int i = 0; i < tests.GetLength(0); i++) {
                // Null and empty both leave that field unfiltered.
                if (!string.IsNullOrEmpty(tests[i, 1])) {
                    conditions.Add(tests[i, 0] + " $f" + i);
                    command.Parameters.AddWithValue("$f" + i, tests[i, 1]);
                }
            }
            // The leading space lets the result be appended directly after the table name.
            return conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions);
        }

        // Reads the records that the condition picks in insertion order, skipping offset and taking
        // at most limit (0: all); their ids go to the given list when there is one.
        private List<LogRecordCli> Select(Func<SqliteCommand, string> condition, ulong limit, ulong offset, List<long> ids) {
            List<LogRecordCli> records = new List<LogRecordCli>();
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = connection.CreateCommand()) {
                // condition runs while the text is built and adds its parameters to this same
                // command.
                command.CommandText = "SELECT " + Columns + ", id FROM log_records" + condition(command) + " ORDER BY id LIMIT $limit OFFSET $offset";
                // SQLite takes a negative LIMIT as no limit, which is how a limit of 0 returns all
                // rows.
                command.Parameters.AddWithValue("$limit", limit == 0 ? -1 : (long)limit);
                command.Parameters.AddWithValue("$offset", (long)offset);
                using (SqliteDataReader reader = command.ExecuteReader()) {
                    while (reader.Read()) {
                        string[] values = new string[6];
                        for (int i = 0; i < values.Length; i++) {
                            // Null columns come back as null, so Module, ProcessName and SessionId
                            // can be null after the round trip.
                            values[i] = reader.IsDBNull(i) ? null : reader.GetString(i);
                        }
                        // id is column 6, after the six Columns.
                        ids?.Add(reader.GetInt64(6));
                        records.Add(new LogRecordCli {
                            Timestamp = values[0], Level = values[1], Module = values[2],
                            ProcessName = values[3], SessionId = values[4], Message = values[5],
                        });
                    }
                }
            }
            return records;
        }
    }
}
