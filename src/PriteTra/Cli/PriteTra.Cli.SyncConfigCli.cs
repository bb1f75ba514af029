namespace PriteTra.Cli {
    using System.Collections.Concurrent;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Versioning;
    using System.Security;


    /// <summary>
    /// Sync settings. SyncIntervalSeconds 0 runs no periodic sync; BatchSize 0 uploads all pending
    /// records in one batch.
    /// </summary>
    [ComVisible(false)]
    public struct SyncConfigCli {
        public ClientRoleCli ClientRole;

        public uint SyncIntervalSeconds;

        public uint BatchSize;
    }
}
