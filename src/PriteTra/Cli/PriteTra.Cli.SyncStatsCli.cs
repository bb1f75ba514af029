namespace PriteTra.Cli {
    using System.Collections.Concurrent;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Versioning;
    using System.Security;


    /// <summary>
    /// Sync counters. LastSyncTime is empty before the first completed cycle.
    /// </summary>
    [ComVisible(false)]
    public struct SyncStatsCli {
        public ulong SyncedMessageCount;

        public ulong PendingMessageCount;

        public ulong FailedSyncCount;

        public string LastSyncTime;
    }
}
