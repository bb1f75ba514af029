/*
 * Delegate that reports whether a batch of log records was handled, with an error message.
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
    public delegate void BatchLogMessageCallbackCli([MarshalAs(UnmanagedType.U1)] bool success, string errorMessage);
}
