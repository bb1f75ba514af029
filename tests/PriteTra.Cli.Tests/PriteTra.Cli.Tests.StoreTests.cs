/*
 * Checks that PriteTraServiceCli returns stored records unchanged and in insertion order, that
 * each filter field, the time range and paging narrow queries as expected, and that a batch
 * containing one invalid record is not stored at all. NewService gives each test its own empty
 * database in a new temporary folder. Query and Count unwrap the callbacks, which run before the
 * service methods return.
 */
namespace PriteTra.Cli.Tests {
    using System.Collections.Generic;
    using System.IO;
    using Xunit;


    /// <summary>
    /// Writing, querying and counting records through PriteTraServiceCli, each test on a new database file.
    /// </summary>
    public class StoreTests {
        internal static PriteTraServiceCli NewService() {
            // CreateTempSubdirectory makes a uniquely named folder, so tests never share records.
            string folder = Directory.CreateTempSubdirectory("pritetra").FullName;
            return new PriteTraServiceCli(Path.Combine(folder, "logs.db"));
        }

        internal static LogRecordCli Record(string timestamp, string level, string module, string process, string session, string message) {
            return new LogRecordCli { Timestamp = timestamp, Level = level, Module = module, ProcessName = process, SessionId = session, Message = message };
        }

        private static List<LogRecordCli> Query(PriteTraServiceCli service, LogMessageQueryFilterCli filter) {
            List<LogRecordCli> result = null;
            // Assigning result inside the callback works because QueryMessages calls it before
            // returning.
            service.QueryMessages(filter, (messages, success, error) => { Assert.True(success, error); result = messages; });
            return result;
        }

        private static ulong Count(PriteTraServiceCli service, LogMessageQueryFilterCli filter) {
            ulong result = 0;
            service.GetMessageCount(filter, (count, success, error) => { Assert.True(success, error); result = count; });
            return result;
        }

        [Fact]
        public void LoggedRecordsComeBackInOrderWithEveryField() {
            PriteTraServiceCli service = NewService();
            LogRecordCli[] records = {
                Record("2026-01-01T10:00:00", "INFO", "net", "app", "s1", "first"),
                Record("2026-01-01T10:00:01", "ERROR", "db", "svc", "s2", "second"),
                Record("2026-01-01T10:00:02", "DEBUG", null, null, null, "third"),
            };
            bool logged = false, batched = false;
            service.LogMessage(records[0], (success, error) => logged = success);
            service.LogMessages(new List<LogRecordCli> { records[1], records[2] }, (success, error) => batched = success);
            Assert.True(logged && batched);

            List<LogRecordCli> all = null;
            service.QueryAllMessages((messages, success, error) => all = messages);
            // Struct equality compares every field, including the nulls in the third record.
            Assert.Equal(records, all);
            ulong total = 0;
            service.GetMessageCount((count, success, error) => total = count);
            Assert.Equal(3UL, total);
        }

        [Fact]
        public void FiltersNarrowAndPage() {
            PriteTraServiceCli service = NewService();
            List<LogRecordCli> records = new List<LogRecordCli> {
                Record("2026-01-01T10:00:00", "INFO", "net", "app", "s1", "a"),
                Record("2026-01-01T10:00:01", "ERROR", "net", "svc", "s1", "b"),
                Record("2026-01-01T10:00:02", "INFO", "db", "app", "s2", "c"),
                Record("2026-01-01T10:00:03", "INFO", "db", "svc", "s2", "d"),
            };
            service.LogMessages(records, (success, error) => Assert.True(success, error));
            string Messages(LogMessageQueryFilterCli filter) => string.Concat(Query(service, filter).ConvertAll(r => r.Message));

            // Levels are INFO, ERROR, INFO and INFO for a to d, so INFO gives a, c and d in id
            // order.
            Assert.Equal("acd", Messages(new LogMessageQueryFilterCli { Level = "INFO" }));
            Assert.Equal("cd", Messages(new LogMessageQueryFilterCli { Module = "db" }));
            Assert.Equal("bd", Messages(new LogMessageQueryFilterCli { ProcessName = "svc" }));
            Assert.Equal("ab", Messages(new LogMessageQueryFilterCli { SessionId = "s1" }));
            LogMessageQueryFilterCli range = new LogMessageQueryFilterCli { TimeFrom = "2026-01-01T10:00:01", TimeTo = "2026-01-01T10:00:02" };
            // Both bounds are inclusive: 10:00:01 and 10:00:02 select b and c.
            Assert.Equal("bc", Messages(range));

            LogMessageQueryFilterCli page = new LogMessageQueryFilterCli { Level = "INFO", Limit = 1, Offset = 1 };
            // INFO matches a, c and d; Offset 1 skips a and Limit 1 keeps c.
            Assert.Equal("c", Messages(page));
            // The count ignores Limit and Offset, so all three INFO records count.
            Assert.Equal(3UL, Count(service, page));

            List<LogRecordCli> shortcut = null;
            service.QueryMessagesByLevel("INFO", (messages, success, error) => shortcut = messages);
            Assert.Equal(Query(service, new LogMessageQueryFilterCli { Level = "INFO" }), shortcut);
            service.QueryMessagesByModuleName("db", (messages, success, error) => shortcut = messages);
            Assert.Equal(Query(service, new LogMessageQueryFilterCli { Module = "db" }), shortcut);
            service.QueryMessagesByTimeRange(range.TimeFrom, range.TimeTo, (messages, success, error) => shortcut = messages);
            Assert.Equal(Query(service, range), shortcut);
        }

        [Fact]
        public void RecordWithoutMessageIsRefusedAndItsBatchIsNotStored() {
            PriteTraServiceCli service = NewService();
            // Message is null, which the NOT NULL message column refuses.
            LogRecordCli broken = Record("2026-01-01T10:00:00", "INFO", "net", "app", "s1", null);
            string singleError = null, batchError = null;
            service.LogMessage(broken, (success, error) => singleError = success ? null : error);
            LogRecordCli valid = Record("2026-01-01T10:00:01", "INFO", "net", "app", "s1", "fine");
            // The valid record comes first and is inserted, but the transaction is never
            // committed, so it is not kept.
            service.LogMessages(new List<LogRecordCli> { valid, broken }, (success, error) => batchError = success ? null : error);

            Assert.False(string.IsNullOrEmpty(singleError));
            Assert.False(string.IsNullOrEmpty(batchError));
            // Zero: neither the single record nor the valid record of the failed batch was stored.
            Assert.Equal(0UL, Count(service, new LogMessageQueryFilterCli()));
        }
    }
}
