namespace PriteTra.Cli {
    using System.Collections.Concurrent;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Versioning;
    using System.Security;


    /// <summary>
    /// One sync event. MessageCount counts the batch's records, or the whole cycle's; ErrorMessage
    /// is set on the error events.
    /// </summary>
    [ComVisible(false)]
    public struct SyncEventInfoCli {
        public SyncEventTypeCli EventType;

        public ulong MessageCount;

        public string ErrorMessage;
    }
}
