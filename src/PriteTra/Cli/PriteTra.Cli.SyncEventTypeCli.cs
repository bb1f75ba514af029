/*
 * Numbers the sync events for cycles and batches, each with started, completed and error states.
 */
namespace PriteTra.Cli {
    using System.Collections.Concurrent;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Versioning;
    using System.Security;


    [ComVisible(false)]
    public enum SyncEventTypeCli : int {
        /// <summary>
        /// Values 0 to 2 are cycle events and 3 to 5 batch events.
        /// </summary>
        CycleStarted = 0,
        CycleCompleted = 1,
        CycleError = 2,
        BatchStarted = 3,
        BatchCompleted = 4,
        BatchError = 5,
    }
}
