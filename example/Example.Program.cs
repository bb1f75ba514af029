/*
 * Runs the service end to end against a database file given as the first argument and a log server
 * base URL given as the second. It stores one record and a batch of two, prints the INFO records
 * and the stored count, then uploads the pending records in batches of two and prints the sync
 * counters. Each callback prints before its method returns, so the output follows the call order.
 */
namespace Example {
    using System;
    using System.Collections.Generic;
    using PriteTra.Cli;


    /// <summary>
    /// Usage: dotnet run --project example -- &lt;database file&gt; &lt;base URL&gt;. Logs records,
    /// queries and counts them, then uploads them to the log server at the base URL.
    /// </summary>
    public static class Program {
        public static void Main(string[] args) {
            // The constructor creates the log table if the file lacks it; records already in the
            // file are kept.
            PriteTraServiceCli service = new PriteTraServiceCli(args[0]);
            service.ConfigureNetworking(new ConsoleLogger(), args[1]);

            // Taken once, so every record built by Record shares this timestamp.
            string now = DateTime.UtcNow.ToString("o");
            LogRecordCli Record(string level, string module, string message) => new LogRecordCli {
                Timestamp = now, Level = level, Module = module, ProcessName = "example", SessionId = "s1", Message = message,
            };
            service.LogMessage(Record("INFO", "startup", "example started"), (success, error) => Console.WriteLine($"logged: {success} {error}"));
            List<LogRecordCli> batch = new List<LogRecordCli> { Record("ERROR", "net", "connection lost"), Record("INFO", "net", "reconnected") };
            service.LogMessages(batch, (success, error) => Console.WriteLine($"batch logged: {success} {error}"));

            service.QueryMessagesByLevel("INFO", (messages, success, error) => {
                foreach (LogRecordCli message in messages) {
                    Console.WriteLine($"INFO record: {message.Timestamp} {message.Module}: {message.Message}");
                }
            });
            service.GetMessageCount((count, success, error) => Console.WriteLine($"records stored: {count}"));

            // SyncIntervalSeconds stays 0, so no timer starts and the only cycle is the one
            // triggered below.
            service.ConfigureSyncManager(new SyncConfigCli { ClientRole = ClientRoleCli.CWALinux, BatchSize = 2 });
            // Set before sync is triggered so that this cycle's events are printed.
            service.SetSyncObserver(info => Console.WriteLine($"sync event: {info.EventType} {info.MessageCount} {info.ErrorMessage}"));
            service.SetSyncEnabled(true);
            // Runs one cycle on this thread; with a new database the three records go up as a
            // batch of 2 and then a batch of 1.
            service.TriggerImmediateSync();
            SyncStatsCli stats = service.GetSyncStats();
            // If an upload failed, its records stay pending and failed cycles reads 1.
            Console.WriteLine($"synced {stats.SyncedMessageCount}, pending {stats.PendingMessageCount}, failed cycles {stats.FailedSyncCount}, last sync {stats.LastSyncTime}");
        }
    }
}
