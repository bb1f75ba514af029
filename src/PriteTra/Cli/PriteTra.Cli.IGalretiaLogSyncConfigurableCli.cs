/*
 * COM-visible interface for configuring a sync manager, reading its statistics, forcing a sync,
 * enabling or disabling it, and attaching one observer.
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
    [Guid("4E046765-0B3C-47EE-BFB0-A9A4E23E471F")]
    public interface IGalretiaLogSyncConfigurableCli {
        [ComVisible(true)]
        void ConfigureSyncManager(SyncConfigCli config);

        [ComVisible(true)]
        SyncStatsCli GetSyncStats();

        [ComVisible(true)]
        void TriggerImmediateSync();

        /// <summary>
        /// Both sync flags, returned here and passed to SetSyncEnabled, are marshalled as one byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        [ComVisible(true)]
        bool IsSyncEnabled();

        [ComVisible(true)]
        void SetSyncEnabled([MarshalAs(UnmanagedType.U1)] bool enabled);

        /// <summary>
        /// An observer can be given either as an interface object or, in the next overload, as a
        /// plain delegate.
        /// </summary>
        [ComVisible(true)]
        void SetSyncObserver(IGalretiaLogSyncObserverCli observer);

        [ComVisible(true)]
        void SetSyncObserver(SyncEventCallbackCli callback);

        /// <summary>
        /// Takes no argument, so it does not distinguish which overload was used to set the
        /// observer.
        /// </summary>
        [ComVisible(true)]
        void RemoveSyncObserver();
    }
}
