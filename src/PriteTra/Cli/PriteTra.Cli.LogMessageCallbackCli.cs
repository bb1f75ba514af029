/*
 * Delegate that reports the outcome of writing a single log record.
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
    /// The success flag is marshalled as a single byte.
    /// </summary>
    [ComVisible(false)]
    public delegate void LogMessageCallbackCli([MarshalAs(UnmanagedType.U1)] bool success, string errorMessage);
}
