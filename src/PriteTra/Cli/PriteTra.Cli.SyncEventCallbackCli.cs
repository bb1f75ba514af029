/*
 * Delegate form of the sync observer, taking one event at a time.
 */
namespace PriteTra.Cli {
    using System.Collections.Concurrent;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Versioning;
    using System.Security;


    /// <summary>
    /// Takes the same argument as IGalretiaLogSyncObserverCli.OnSyncEvent.
    /// </summary>
    [ComVisible(false)]
    public delegate void SyncEventCallbackCli(SyncEventInfoCli eventInfo);
}
