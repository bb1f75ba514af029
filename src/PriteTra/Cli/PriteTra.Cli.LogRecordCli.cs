namespace PriteTra.Cli {
    using System.Collections.Concurrent;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Versioning;
    using System.Security;


    /// <summary>
    /// One stored log record. Timestamp, Level, Module, ProcessName and SessionId are what
    /// LogMessageQueryFilterCli filters on.
    /// </summary>
    [ComVisible(false)]
    public struct LogRecordCli {
        public string Timestamp;

        public string Level;

        public string Module;

        public string ProcessName;

        public string SessionId;

        public string Message;
    }
}
