/*
 * Runs sync cycles against an in-process LogServerListener and checks what reaches it, the
 * observer's event sequence, the logger calls and the stats. ServiceWithRecords gives a new
 * database with records m1, m2 and so on, with networking and observer pointed at the shared
 * Recorder, BatchSize 2 and no interval. Cycles therefore run only through TriggerImmediateSync on
 * the test thread.
 */
namespace PriteTra.Cli.Tests {
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using LogServer;
    using Xunit;


    /// <summary>
    /// Uploads through PriteTraServiceCli's sync to the LogServer stand-in on a free loopback port.
    /// </summary>
    public class SyncTests {
        private readonly Recorder recorder = new Recorder();

        private static string FreeAddress() {
            // Port 0 lets the system pick a free port, and the probe is stopped again so the port
            // can be reused.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        private PriteTraServiceCli ServiceWithRecords(int count, string baseUrl) {
            PriteTraServiceCli service = StoreTests.NewService();
            List<LogRecordCli> records = Enumerable.Range(1, count)
                .Select(i => StoreTests.Record("2026-01-01T10:00:0" + i, "INFO", "net", "app", "s1", "m" + i)).ToList();
            service.LogMessages(records, (success, error) => Assert.True(success, error));
            service.ConfigureNetworking(recorder, baseUrl);
            service.ConfigureSyncManager(new SyncConfigCli { ClientRole = ClientRoleCli.CWAAndroid, BatchSize = 2 });
            service.SetSyncObserver(recorder);
            service.SetSyncEnabled(true);
            return service;
        }

        [Fact]
        public void SyncUploadsEveryPendingRecordOnceInBatches() {
            string address = FreeAddress();
            List<string> batches = new List<string>();
            using (LogServerListener server = new LogServerListener(address)) {
                server.BatchReceived += (role, messages) => {
                    lock (batches) {
                        batches.Add(role + ":" + string.Join(",", messages.Select(m => m.GetProperty("message").GetString())));
                    }
                };
                // Passed without its trailing slash; Upload appends /logs in either case.
                PriteTraServiceCli service = ServiceWithRecords(5, address.TrimEnd('/'));
                service.TriggerImmediateSync();
                lock (batches) {
                    // The listener handles each batch before answering, so when the cycle returns
                    // all three are here. Five records at BatchSize 2 arrive as 2, 2 and 1 in id
                    // order, tagged with the role's enum name.
                    Assert.Equal(new[] { "CWAAndroid:m1,m2", "CWAAndroid:m3,m4", "CWAAndroid:m5" }, batches);
                }
                Assert.Equal(new[] {
                    "CycleStarted 0", "BatchStarted 2", "BatchCompleted 2", "BatchStarted 2", "BatchCompleted 2",
                    "BatchStarted 1", "BatchCompleted 1", "CycleCompleted 5",
                }, recorder.Events);
                SyncStatsCli stats = service.GetSyncStats();
                Assert.Equal((5UL, 0UL, 0UL), (stats.SyncedMessageCount, stats.PendingMessageCount, stats.FailedSyncCount));
                Assert.NotEmpty(stats.LastSyncTime);

                recorder.Events.Clear();
                service.TriggerImmediateSync();
                // Nothing is pending, so the second cycle posts nothing and completes with count
                // 0.
                Assert.Equal(3, batches.Count);
                Assert.Equal(new[] { "CycleStarted 0", "CycleCompleted 0" }, recorder.Events);
            }
        }

        [Fact]
        public void FailedCyclesLeaveRecordsPending() {
            // Nothing listens on this address, but the disabled flag stops the cycle before any
            // request is made.
            PriteTraServiceCli offline = ServiceWithRecords(2, FreeAddress());
            offline.setNetworkAccessEnabled(false);
            offline.TriggerImmediateSync();
            Assert.Equal(new[] { "CycleStarted 0", "CycleError 0" }, recorder.Events);
            SyncStatsCli stats = offline.GetSyncStats();
            Assert.Equal((0UL, 2UL, 1UL), (stats.SyncedMessageCount, stats.PendingMessageCount, stats.FailedSyncCount));

            recorder.Events.Clear();
            PriteTraServiceCli unreachable = ServiceWithRecords(2, FreeAddress());
            unreachable.TriggerImmediateSync();
            // This time the request is sent and cannot connect, so the batch starts and errors; no
            // record was uploaded, so CycleError carries 0.
            Assert.Equal(new[] { "CycleStarted 0", "BatchStarted 2", "BatchError 2", "CycleError 0" }, recorder.Events);
            // Only Upload's error report reached the logger.
            Assert.StartsWith("Error ", Assert.Single(recorder.Calls));
            stats = unreachable.GetSyncStats();
            Assert.Equal((0UL, 2UL, 1UL), (stats.SyncedMessageCount, stats.PendingMessageCount, stats.FailedSyncCount));
        }

        [Fact]
        public void NoCycleRunsWhileSyncIsOffAndNoEventArrivesAfterTheObserverIsRemoved() {
            // With a null base URL, any cycle that runs fails.
            PriteTraServiceCli service = ServiceWithRecords(1, null);
            service.SetSyncEnabled(false);
            service.TriggerImmediateSync();
            Assert.Empty(recorder.Events);

            service.SetSyncEnabled(true);
            service.RemoveSyncObserver();
            service.TriggerImmediateSync();
            Assert.Empty(recorder.Events);
            // The cycle still ran and failed on the missing URL; only its events were dropped.
            Assert.Equal(1UL, service.GetSyncStats().FailedSyncCount);
        }
    }
}
