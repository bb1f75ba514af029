/*
 * Plain struct of criteria passed to the message source's filtered query and count methods.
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
    public struct LogMessageQueryFilterCli {
        /// <summary>
        /// A default instance leaves all six string fields null.
        /// </summary>
        public string Level;

        public string Module;

        public string ProcessName;

        public string SessionId;

        public string TimeFrom;

        public string TimeTo;

        /// <summary>
        /// Limit and Offset are unsigned, so neither can be negative, and both default to zero.
        /// </summary>
        public ulong Limit;

        public ulong Offset;
    }
}
