/*
 * COM-visible callback interface for receiving sync events one at a time.
 */
namespace PriteTra.Cli {
    using System;
    using System.Collections.Concurrent;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Versioning;
    using System.Security;


    [ComVisible(true)]
    [Guid("FAB6C8A0-B827-4225-930A-F325C7B53BAE")]
    public interface IGalretiaLogSyncObserverCli {
        /// <summary>
        /// Receives a SyncEventInfoCli for each reported event.
        /// </summary>
        [ComVisible(true)]
        void OnSyncEvent(SyncEventInfoCli eventInfo);
    }
}
